namespace BelnoVio.Interactions
{
    /// <summary>
    /// A dialog that lists items: the dashboard, the download dialog and the versions dialog.
    /// Callers fill it with Add, empty it with Clear and show or hide it with Show.
    /// </summary>
    public interface IUIDialog
    {
        void Add(Info itemInfo);

        void Show(bool show);

        void Clear();
    }
}

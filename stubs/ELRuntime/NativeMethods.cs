// Stand-in for the EasyLanguage runtime's native functions (a native host that is not here):
// declarations only, bound to this stand-in's library name, so nothing here can run them.
using System.Runtime.InteropServices;
using elsystem.windows.forms;

namespace ELRte
{
    public static unsafe class NativeMethods
    {
        /// <summary>
        /// The library that every native declaration of 001_part's Module1 points at.
        /// </summary>
        public const string Library = "ELRuntime";

        [DllImport(Library)]
        public static extern void ResetControlState(Control* control);

        [DllImport(Library)]
        public static extern void AssignTlsString(CTlsString* target, sbyte* text);

        [DllImport(Library)]
        public static extern int AllocateColor(elsystem.drawing.Color** ppRetVal);

        [DllImport(Library)]
        public static extern Form* GetOwnerForm(Control* control);

        [DllImport(Library)]
        public static extern int NewClickHandler(OnClickEventHandler** ppRetVal);

        [DllImport(Library)]
        public static extern int NewSelectedIndexHandler(OnSelectedIndexChangedEventHandler** ppRetVal);

        [DllImport(Library)]
        public static extern int NewValueChangedHandler(OnValueChangedEventHandler** ppRetVal);

        [DllImport(Library)]
        public static extern int NewLinkClickedHandler(OnLinkClickedEventHandler** ppRetVal);

        [DllImport(Library)]
        public static extern void DisposeContainerControl(ContainerControl* container);

        [DllImport(Library)]
        public static extern void ShowForm(Form* form);

        [DllImport(Library)]
        public static extern int AllocateListViewItem(ListViewItem** ppRetVal);

        [DllImport(Library)]
        public static extern int AllocateNumericUpDown(NumericUpDown** ppRetVal);
    }
}

namespace Logging
{
    /// <summary>
    /// Passed along with a trace message so that a listener can show it in the dashboard's status
    /// bar: how it is shown (Type), a short caption (Hint), and the details and error text behind it.
    /// </summary>
    public class StatusInformation
    {
        /// <summary>
        /// The same names as the dashboard's status bar types.
        /// </summary>
        public enum StatusInformationType
        {
            Info,
            Processing,
            Alert
        }

        public StatusInformation(StatusInformationType type)
        {
            Type = type;
        }

        public StatusInformation(StatusInformationType type, string hint) : this(type)
        {
            Hint = hint;
        }

        public StatusInformationType Type { get; set; }
        public string Hint { get; set; }
        public string Content { get; set; }
        public string Error { get; set; }
    }
}

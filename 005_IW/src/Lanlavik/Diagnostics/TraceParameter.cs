namespace Lanlavik.Diagnostics
{
    /// <summary>
    /// Décrit les informations gérées par le gestionnaire de trace
    /// </summary>
    public class TraceParameter
    {
        /// <summary>
        /// Defaults to InLine, so a parameter whose Mode is never set is written as a '-' line.
        /// </summary>
        private TraceAppendLineMode mode = TraceAppendLineMode.InLine;

        public TraceAppendLineMode Mode
        {
            set { this.mode = value; }
            get { return this.mode; }
        }
        
        public string CallName { get; set; }

        public CallType CallType { get; set; }

        public string Argument { get; set; }

        public object Sender { get; set; }

        /// <summary>
        /// AppendLine writes this value after a '.', right after the owner type.
        /// </summary>
        public string SenderDescriptionSup { get; set; }

        public object Target { get; set; }

        public string Handled { get; set; }

        public string Comments { get; set; }
    }
}

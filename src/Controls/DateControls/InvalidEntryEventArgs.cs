using System.Windows;

namespace BraveRel.Controls.DateControls
{
    /// <summary>
    /// Provides the text a user typed into a DatePicker that is not a date.
    /// </summary>
    public class InvalidEntryEventArgs : RoutedEventArgs
    {
        private string _entry;

        public InvalidEntryEventArgs(RoutedEvent id, string entry) : base(id)
        {
            _entry = entry;
        }

        /// <summary>
        /// The text that could not be read as a date.
        /// </summary>
        public string Entry
        {
            get { return _entry; }
        }

        protected override void InvokeEventHandler(System.Delegate genericHandler, object genericTarget)
        {
            ((InvalidEntryEventHandler)genericHandler)(genericTarget, this);
        }
    }
}

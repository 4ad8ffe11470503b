namespace BraveRel.Controls.DateControls
{
    /// <summary>
    /// Handles the DateSelectionChanged event.
    /// </summary>
    /// <param name="sender">The object where the event handler is attached.</param>
    /// <param name="e">The event data.</param>
    public delegate void DateSelectionChangedEventHandler(object sender, DateSelectionChangedEventArgs e);
}

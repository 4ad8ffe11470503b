namespace BraveRel.Controls.DateControls
{
    /// <summary>
    /// Handles the InvalidEntry event.
    /// </summary>
    /// <param name="sender">The object where the event handler is attached.</param>
    /// <param name="e">The event data.</param>
    public delegate void InvalidEntryEventHandler(object sender, InvalidEntryEventArgs e);
    
}

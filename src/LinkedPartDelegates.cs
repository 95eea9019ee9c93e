namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LinkedPartUpdate
{
    /// <summary>
    /// Handles errors raised while querying or updating Linked Parts.
    /// </summary>
    /// <param name="sender">The object raising the error.</param>
    /// <param name="args">The details of the error.</param>
    public delegate void LinkedPartErrHandler(object sender, LinkedPartErrorEventArgs args);

    /// <summary>
    /// Handles the notification that a Linked Part icon has been refreshed.
    /// </summary>
    /// <param name="e">The details of the refreshed icon.</param>
    public delegate void LinkedPartIconRefreshedEventHandler(LinkedPartIconRfrhEvtArgs e);
}

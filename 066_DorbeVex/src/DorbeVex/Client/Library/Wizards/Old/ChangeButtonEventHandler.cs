namespace DorbeVex.Client.Library.Wizards.Old
{
    /// <summary>
    /// Raised when a wizard step changes its navigation buttons.
    /// </summary>
    public delegate void ChangeButtonEventHandler(object sender, ChangeButtonEventArgs e);
}

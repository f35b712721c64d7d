namespace CalnoNo.TreeView
{
	/// <summary>
	/// The Command event of DirsAndFilesProtect (a menu command on the listed files, with their tags).
	/// </summary>
	public delegate void CommandEventHandler(object sender, CommandEventArgs args);
}

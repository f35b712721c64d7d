namespace DorbeVex.Client.Library.UI
{
    public partial class CommandBinder
    {
        //A bound component is enabled while its command can execute
        private const string CommandProperty = "Enabled";
    }
}

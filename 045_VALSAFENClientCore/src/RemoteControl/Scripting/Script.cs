using VALSAFEN.Client.Core.AccountManagement.User;

namespace VALSAFEN.Client.Core.RemoteControl.Scripting
{
    /// <summary>
    /// A script sent by remote control for an <see cref="XmlCommandExecutors.IXmlCommandExecutor"/> to run.
    /// </summary>
    public class Script
    {
        /// <summary>
        /// The script text the hub sent (for an XML command, the serialized command).
        /// </summary>
        public string Body { get; set; }

        /// <summary>
        /// The signed-in account whose hub connection received the script; it runs as this account.
        /// </summary>
        public Account Account { get; set; }
    }
}

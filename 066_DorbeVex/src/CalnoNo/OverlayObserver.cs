/*
 * Sends overlay commands over a named pipe on the local machine (server "."), opening a fresh
 * connection for each notification. Every Notify overload funnels into Notify(OverlayCommand),
 * which connects, writes the command struct and disposes the connection. Pipe I/O errors are
 * logged at debug level and swallowed, so callers get no signal when nothing was delivered.
 */
using System;
using System.Runtime.InteropServices;

using CalnoNo;

using DorbeVex.Common;
using DorbeVex.Integration.Pipe;

namespace CalnoNo 
{
    [ComVisible(false)]
    public class OverlayObserver : IOverlayObserver
    {
        private readonly string pipeName;

        public OverlayObserver() : this("{44c656ca-0515-11e0-b88e-001d60af2322}") { }

        public OverlayObserver(string pipeName)
        {
            if (string.IsNullOrEmpty(pipeName))
                throw new ArgumentNullException("pipeName");

            this.pipeName = pipeName;
        }

        public void Notify(OverlayMessage message)
        {
            // Sends an empty path for messages that are not tied to a file.
            Notify(string.Empty, message);
        }

        public void Notify(string fileName, OverlayMessage message)
        {
            var  cmd = new OverlayCommand {path = fileName, command = (byte)message};
            Notify(cmd);
        }

        public void Notify(OverlayCommand cmd)
        {
            using (var connection = CreatePipeConnection())
                try
                {
                    connection.Connect();
                    connection.WriteStruct(cmd);
                }
                catch (NamedPipeIOException npioe)
                {
                    SysLog.Debug(npioe, npioe.Message);
                }
        }

        /// <summary>
        /// Overridable so a subclass can supply another connection.
        /// </summary>
        protected virtual IInterProcessConnection CreatePipeConnection()
        {
            return new ClientPipeConnection(pipeName, ".");
        }

        public string PipeName { get { return pipeName; } }
    }
}

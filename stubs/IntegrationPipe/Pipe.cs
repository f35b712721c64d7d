// Stands for DorbeVex.Integration.Pipe, the client's named-pipe library, and the shell-overlay
// message types beside it (IOverlayObserver, OverlayMessage, OverlayCommand), which CalnoNo's
// OverlayObserver uses to tell the Explorer overlay handler about a file; neither is in the first
// commit. The connection hands on to System.IO.Pipes; a pipe that cannot be reached throws
// NamedPipeIOException, which the observer logs.
using System;
using System.IO;
using System.IO.Pipes;
using System.Runtime.InteropServices;

namespace DorbeVex.Integration.Pipe
{
    public interface IInterProcessConnection : IDisposable
    {
        void Connect();

        void WriteStruct<T>(T value) where T : struct;
    }

    public class NamedPipeIOException : IOException
    {
        public NamedPipeIOException(string message, Exception inner) : base(message, inner) { }
    }

    public sealed class ClientPipeConnection : IInterProcessConnection
    {
        private const int ConnectTimeout = 1000;
        private readonly NamedPipeClientStream stream;
        private readonly string pipeName;

        public ClientPipeConnection(string pipeName, string serverName)
        {
            this.pipeName = pipeName;
            stream = new NamedPipeClientStream(serverName, pipeName, PipeDirection.Out);
        }

        public void Connect()
        {
            try
            {
                stream.Connect(ConnectTimeout);
            }
            catch (Exception ex)
            {
                throw new NamedPipeIOException("Cannot connect to pipe " + pipeName, ex);
            }
        }

        /// <summary>
        /// Writes the structure's marshalled bytes.
        /// </summary>
        public void WriteStruct<T>(T value) where T : struct
        {
            int size = Marshal.SizeOf(typeof(T));
            byte[] bytes = new byte[size];
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(value, buffer, false);
                Marshal.Copy(buffer, bytes, 0, size);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }

            try
            {
                stream.Write(bytes, 0, size);
                stream.Flush();
            }
            catch (IOException ex)
            {
                throw new NamedPipeIOException("Cannot write to pipe " + pipeName, ex);
            }
        }

        public void Dispose()
        {
            stream.Dispose();
        }
    }

    /// <summary>
    /// What happened to a file, as the overlay handler reads it (sent as one byte).
    /// </summary>
    public enum OverlayMessage : byte
    {
    }

    /// <summary>
    /// One message to the overlay handler: the file's path and the message byte.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct OverlayCommand
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string path;

        public byte command;
    }

    public interface IOverlayObserver
    {
        void Notify(OverlayMessage message);

        void Notify(string fileName, OverlayMessage message);
    }
}

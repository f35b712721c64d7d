/*
 * Client formatter sink that, after each synchronous remote call, rewrites a returned socket or
 * remoting exception so that its message names the calling machine and the destination machine and
 * port. It also stores those parts in the exception's Data under InfoKeys. When a trace source is
 * given and debug mode is on, it times each call and traces the client time, the server time
 * passed back through the call context, and their difference.
 */
using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;
using System.Text.RegularExpressions;
using System.Linq;
using Jalderia.Base.Tracing;

namespace Jalderia.Common.Security
{
    public class JalderiaBinaryClientFormatterSink : BinaryClientFormatterSink, IMessageSink
    {
        private readonly string sourceMachine;
        private readonly string destinationUrl;

        private readonly TraceSource traceSource;
        private readonly bool debugMode;

        public JalderiaBinaryClientFormatterSink(IClientChannelSink nextSink, string sourceMachine, string destinationUrl)
            : this(nextSink, sourceMachine, destinationUrl, null, false)
        {
        }

        public JalderiaBinaryClientFormatterSink(IClientChannelSink nextSink, string sourceMachine, string destinationUrl,
            TraceSource traceSource, bool debugMode) : base(nextSink)
        {
            this.sourceMachine = sourceMachine;
            this.destinationUrl = destinationUrl;
            this.traceSource = traceSource;
            this.debugMode = debugMode;
            // Debug mode needs a place to write, so it is switched off when no trace source is
            // given.
            if (this.traceSource == null) this.debugMode = false;
        }

        /// <summary>
        /// Null and exceptions of any other type pass through unchanged.
        /// </summary>
        public static void ExceptionWrapper(Exception e, string sourceMachine, string destinationUrl)
        {
            if (e is SocketException || e is RemotingException)
            {
                // The SourceMachine key marks an exception that has already been rewritten, so an
                // exception seen twice gets its prefix only once.
                if (!e.Data.Contains(JalderiaExceptionUpdaterSinkProvider.InfoKeys.SourceMachine))
                {
                    string prefix = "Connection failed: from machine " + sourceMachine;
                    e.Data.Add(JalderiaExceptionUpdaterSinkProvider.InfoKeys.SourceMachine, sourceMachine);
                    Match match = Regex.Match(destinationUrl,
                                              @"://(?<machine>[\w\d-]*):(?<port>\d*)"
                        );
                    if (match.Success)
                    {
                        string machineName = match.Groups["machine"].ToString();
                        string port = match.Groups["port"].ToString();
                        prefix += string.Format(" to machine {0}:{1}", // without '.' at the end!
                                                machineName,
                                                port);
                        e.Data.Add(JalderiaExceptionUpdaterSinkProvider.InfoKeys.DestinationMachine, machineName);
                        e.Data.Add(JalderiaExceptionUpdaterSinkProvider.InfoKeys.DestinationPort, port);
                    }
                    prefix += ".";
                    // The message is held in Exception's private _message field and is overwritten
                    // through reflection, giving for example "Connection failed: from machine A to
                    // machine node01:8085. Error: <old message>". If the field is not found, the
                    // message is left as it is but the Data entries remain.
                    FieldInfo fieldInfo =
                        e.GetType().GetField("_message", BindingFlags.Instance | BindingFlags.NonPublic);
                    if (fieldInfo != null)
                    {
                        object val = fieldInfo.GetValue(e);
                        prefix += string.Format(" Error: {0}", val);
                        fieldInfo.SetValue(e, prefix);
                    }
                }
            }
        }

        IMessage IMessageSink.SyncProcessMessage(IMessage msg)
        {
            IMessage retVal;
            if (debugMode)
            {
                double procDuration;
                using (var clockSpan = new Chronograph(null, null))
                {
                    retVal = SyncProcessMessage(msg);
                    procDuration = clockSpan.Duration;
                }
                double remoteDuration = 0;
                bool fine = false;
                // The server side is expected to put its duration, as a string, under
                // "DebugDuration". When that value is missing or cannot be parsed, f is false and
                // the remote time stays 0.
                object remotingDuration = CallContext.GetData("DebugDuration");
                if (remotingDuration != null && double.TryParse((string) remotingDuration, out remoteDuration))
                {
                    fine = true;
                }
                // __TypeName holds an assembly-qualified name; keeping the text before the first
                // comma drops the assembly part.
                var type = msg.Properties["__TypeName"].ToString().Split(new[] {','},
                                                                         StringSplitOptions.RemoveEmptyEntries).First();
                traceSource.TraceMessage(TraceEventType.Information,
                                         "{0} - {1} CD: {3}, RD:{4} f={5} DFull:{6}",
                                         type,
                                         msg.Properties["__MethodName"],
                                         msg.Properties["__MethodSignature"],
                                         procDuration,
                                         remoteDuration,
                                         fine,
                                         procDuration - remoteDuration);
            }
            else
            {
                retVal = SyncProcessMessage(msg);
            }
            return retVal;
        }

        /// <summary>
        /// Runs the base formatter and then rewrites any exception in the reply; the cast assumes
        /// every reply is a method return message.
        /// </summary>
        private IMessage SyncProcessMessage(IMessage msg)
        {
            var retVal = (IMethodReturnMessage) base.SyncProcessMessage(msg);
            ExceptionWrapper(retVal.Exception, sourceMachine, destinationUrl);
            return retVal;
        }
    }
}

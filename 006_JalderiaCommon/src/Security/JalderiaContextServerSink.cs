/*
 * Server sink that records the caller's IP address under "ClientMachineName" in the call context
 * before passing the request on to its base sink. The address is taken from the "__IPAddress"
 * transport header.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;

namespace Jalderia.Common.Security
{
    public class JalderiaContextServerSink : JalderiaSlimServerSink
    {
        public JalderiaContextServerSink(IServerChannelSink sink) : base(sink)
        {
        }

        public override ServerProcessing ProcessMessage(IServerChannelSinkStack sinkStack, IMessage requestMessage,
                                               ITransportHeaders requestHeaders, Stream requestStream,
                                               out IMessage responseMessage, out ITransportHeaders responseHeaders,
                                               out Stream responseStream)
        {
            if (requestHeaders != null)
            {
                foreach (DictionaryEntry entry in requestHeaders)
                {
                    // Only the first matching header is used; the loop stops after it.
                    if (entry.Key.ToString() == "__IPAddress")
                    {
                        var clientMachineName = CallContext.GetData("ClientMachineName") as string;
                        if (string.IsNullOrEmpty(clientMachineName))
                        {
                            CallContext.SetData("ClientMachineName", entry.Value.ToString());
                        }
                        else
                        {
                            if (!clientMachineName.Contains(entry.Value.ToString()))
                            {
                                CallContext.SetData("ClientMachineName",
                                                    string.Format("{0}, {1}", clientMachineName, entry.Value));
                            }
                        }
                        break;
                    }
                }
            }

            // Pushing itself onto the sink stack before the base call lets the channel call this
            // sink back when the response is handled asynchronously.
            sinkStack.Push(this, null);
            return base.ProcessMessage(sinkStack, requestMessage, requestHeaders, requestStream,
                                       out responseMessage, out responseHeaders, out responseStream);
        }
    }
}

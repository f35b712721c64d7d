/*
 * Opens recovery downloads from the cloud as HttpRangeStream objects built from the URL. Each
 * stream gets a ping connection for the URL, an optional web binding, the context's failover
 * switch and this factory's cancellation token. IsFromCache is false for every stream it makes.
 */
using System.IO;
using System.Threading;
using VALSAFEN.Client.Core.AppServices;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Internet;
using VALSAFEN.Client.Core.Web;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
    public class DownloadFromCloudStreamFactory : IDownloadStreamFactory
    {
        public IRecoveryContext Context { get; }

        public CancellationToken Cancellation { get; }

        public DownloadFromCloudStreamFactory(IRecoveryContext context, CancellationToken cancellation)
        {
            Context = context;
            Cancellation = cancellation;
        }

        public Stream GetDownloadStream(string url)
        {
            return new HttpRangeStream(
                url,
                GetPingConnection(url),
                GetWebBinding(),
                Context.TurnOffFailOverRecovery,
                Cancellation
            );
        }

        public bool IsFromCache => false;

        /// <summary>
        /// Virtual, so a subclass can replace the ping connection or binding without changing
        /// GetDownloadStream.
        /// </summary>
        protected virtual IPingConnection GetPingConnection(string url)
        {
            return new PingConnection(url);
        }

        protected virtual IWebBinding GetWebBinding()
        {
            // The binding is given only while failover recovery is on; with it turned off, the
            // stream gets null.
            return Context.TurnOffFailOverRecovery == false ? WS.Binding : null;
        }
    }
}

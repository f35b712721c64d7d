/*
 * Wraps the server calls a transfer job needs: registering files for protection, asking for an
 * upload location large enough for a package, and asking the server to delete or unpack an
 * uploaded package. Each call opens a fresh web-service channel through WS.Init, disposes it right
 * after the call, and sends the stored credentials with the request. Protect and ProtectByHash
 * make up to five attempts. GetUploadPath waits out lost connectivity and maintenance mode,
 * DeleteFile only logs failures, and ExtractFile fails at once. Changes in maintenance state are
 * reported through Info events on the shared event bus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using VALSAFEN.Contracts.BackupServer.RDSS;
using VALSAFEN.Contracts.Shared;
using VALSAFEN.SharedEverywhere;
using DorbeVex.Client.Library.Web;
using DorbeVex.Common;
using DorbeVex.Common.EventBus;
using DorbeVex.Common.Events.Notifications;
using DorbeVex.Common.Logging;
using Operations.Logger;
using DorbeVex.Common.Settings;
using DorbeVex.ObraLio.Contracts;
using DorbeVex.ObraLio.Exceptions;

namespace DorbeVex.ObraLio.Transfer
{

    
        public class CloudService
        : ICloudService
    {
        #region Class Variables

        private static readonly ILog s_log = LogManager.GetLog( System.Reflection.MethodBase.GetCurrentMethod().DeclaringType );
        private readonly Credentials m_credentials;
        private readonly IEventBus m_eventBus;
        /// <summary>
        /// Resolved once in the constructor and sent as SystemName with every protect request.
        /// </summary>
        private readonly string m_eSystemName;

        #endregion

        #region Constructors

        /// <summary>
        /// Both arguments are required and are checked before any settings are read.
        /// </summary>
        public CloudService(
            Credentials credentials,
            IEventBus eventBus
        )
        {
            if ( credentials == null )
            {
                throw new ArgumentNullException( "credentials" );
            }

            if( eventBus == null )
            {
                throw new ArgumentNullException( "eventBus" );
            }

            m_credentials = credentials;
            m_eventBus = eventBus;
            // When BuildSettings.IsPmu is set, the name comes from the settings loaded for this
            // user name; otherwise the machine name is used.
            m_eSystemName = BuildSettings.IsPmu ? PmuSettings.Load( credentials.Name, false ).SystemName : System.Environment.MachineName;
        }
        #endregion


        #region ICloudService

        public IList<ProtectFileInfoResult> Protect( IEnumerable< ProtectFileInfo > files )
        {
                const int maxAttempts = 5;
                // Counts down the remaining attempts. The first four failures are each followed by
                // a wait and a retry, and the fifth rethrows the exception to the caller.
                int failures = maxAttempts;
                // The request is built once and resent unchanged on every retry, so
                // ClientProtectDate keeps the time of the first attempt. It is local time with its
                // kind set to Unspecified, and a null files sequence fails here in ToArray.
                var request = new ProtectRequest
                {
                    UserName = m_credentials.Name,
                    Password = m_credentials.Pwd,
                    ClientProtectDate = DateTime.SpecifyKind( DateTime.Now, DateTimeKind.Unspecified ),
                    SystemName = m_eSystemName,
                    Files = files.ToArray()
                };

                ProtectResult result;
                do
                {
                    // Reset so that a failed attempt leaves null and the loop runs again.
                    result = null;
                    try
                    {
                        using ( var ws = WS.Init<IProtectSvc>() )
                        {
                            result = ws.Channel.Protect( request );
                        }
                    }
                    catch ( Exception e )
                    {
                        if ( ( --failures ) == 0 ) throw;
                        // While the connection is down, this blocks until it is reported up;
                        // otherwise it logs and pauses five seconds. Either way, the failure has
                        // used up one attempt.
                        if ( !DorbeVex.Client.Library.Tools.Internet.Internet.IsUp )
                        {
                            DorbeVex.Client.Library.Tools.Internet.Internet.Wait();
                        }
                        else
                        {
                            s_log.Warn( "Could not retrieve info from server ({0}, retry in {1} ms)", e.Message, 5000 );
                            Thread.Sleep( 5000 );
                        }
                    }
                }
                while ( result == null );

                // Only exceptions are retried; a reply with any result other than Success becomes
                // a ProtectException straight away.
                if ( result.Result != ProtectResultEnum.Success ) throw new ProtectException( string.Format( "Could not retrieve upload path (err: {0})", result.Result ) );
                return result.Files;
        }

        /// <summary>
        /// Uses the same attempt counting, waiting and result check as Protect, but sends
        /// ProtectByHashFileInfo items and rejects a null sequence up front.
        /// </summary>
        public IList<ProtectByHashFileInfoResult> ProtectByHash( IEnumerable<ProtectByHashFileInfo> infos )
        {
            if ( infos == null ) throw new ArgumentNullException( "infos" );

            const int maxAttempts = 5;
            int failures = maxAttempts;
            var request = new ProtectByHashRequest
            {
                UserName = m_credentials.Name,
                Password = m_credentials.Pwd,
                ClientProtectDate = DateTime.SpecifyKind( DateTime.Now, DateTimeKind.Unspecified ),
                SystemName = m_eSystemName,
                Files = infos.ToArray()
            };

            ProtectByHashResult result;
            do
            {
                result = null;
                try
                {
                    using ( var ws = WS.Init<IProtectSvc>() )
                    {
                        result = ws.Channel.ProtectByHash( request );
                    }
                }
                catch ( Exception e )
                {
                    if ( ( --failures ) == 0 ) throw;
                    if ( !DorbeVex.Client.Library.Tools.Internet.Internet.IsUp )
                    {
                        DorbeVex.Client.Library.Tools.Internet.Internet.Wait();
                    }
                    else
                    {
                        s_log.Warn( "Could not retrieve info from server ({0}, retry in {1} ms)", e.Message, 5000 );
                        Thread.Sleep( 5000 );
                    }
                }
            }
            while ( result == null );

            if ( result.Result != ProtectResultEnum.Success ) throw new ProtectException( string.Format( "Could not retrieve upload path (err: {0})", result.Result ) );
            return result.Files;
        }
        
        /// <summary>
        /// Asks the server for a physical path with room for size bytes, looping until a reply
        /// other than maintenance mode arrives.
        /// </summary>
        public string GetUploadPath( long size )
        {
            if ( size < 0 ) throw new ArgumentException( "size must be non-negative" );

            GetPhysicalPathResult result;
            var request = new GetPhysicalPathRequest
            {
                UserName = m_credentials.Name,
                Password = m_credentials.Pwd,
                RequiredSpace = size
            };

            // Records whether the maintenance message was raised, so it is raised only once and a
            // completion message follows when maintenance ends.
            bool notifiedMaintenance = false;

            while ( true )
            {
                if ( s_log.IsInfoEnabled ) s_log.Info( "Connecting to server in order to retrieve the upload path for {0}", size.ToSizeString() );
                try
                {
                    using ( var ws = WS.Init<IParamlist>() )
                    {
                        result = ws.Channel.GetPhysicalPath( request );
                    }
                }
                catch ( Exception )
                {
                    // While the connection is up, the exception goes to the caller. While it is
                    // down, the call waits for connectivity and retries with no attempt limit.
                    if ( DorbeVex.Client.Library.Tools.Internet.Internet.IsUp ) throw;
                    DorbeVex.Client.Library.Tools.Internet.Internet.Wait();
                    continue;
                }

                // Example: the replies Maintenance, Maintenance, Success raise
                // MaintenancePleaseWait once and sleep one minute twice. They then raise
                // MaintenanceCompleted and leave the loop holding Success.
                if ( result.Result == GetPhysicalPathResultEnum.MaintenanceMode )
                {
                    s_log.Warn( "Could not obtain the upload path ({0})", result.Result );
                    if ( !notifiedMaintenance )
                    {
                        notifiedMaintenance = true;
                        m_eventBus.Event<Info>().Raise( Resources.MaintenancePleaseWait );
                    }
                    s_log.Info( "Pausing job for 1 minute" );
                    Thread.Sleep( 1000 * 60 );
                }
                else if ( notifiedMaintenance )
                {
                    notifiedMaintenance = false;
                    m_eventBus.Event<Info>().Raise( Resources.MaintenanceCompleted );
                }

                // Leaves after any reply that is not maintenance mode; failure codes are dealt
                // with after the loop.
                if ( !notifiedMaintenance ) break;
            }

            // Any code other than Success ends as a CommunicationException, including one that
            // arrives right after maintenance.
            if ( result.Result != GetPhysicalPathResultEnum.Success )
            {
                s_log.Error( "Could not obtain the upload path ({0})", result.Result );
                throw new CommunicationException( string.Format( "Could not get the upload path ({0})", result.Result ) );
            }

            // Trailing directory separators are removed, so a returned path ending in the
            // separator comes back without it.
            string path = result.PhysicalPath.TrimEnd( System.IO.Path.DirectorySeparatorChar );
            if ( s_log.IsInfoEnabled ) s_log.Info( "The upload path is {0}", path );
            return path;
        }

        /// <summary>
        /// Only argument validation throws. A server warning, or any exception from the call, is
        /// logged as a warning, so a failed deletion does not stop the caller.
        /// </summary>
        public void DeleteFile( string filePath )
        {
            if ( string.IsNullOrEmpty( filePath ) ) throw new ArgumentNullException( "filePath" );
            if ( s_log.IsInfoEnabled ) s_log.Info( "Deleting {0} from FMS - BarracudaDrive", filePath );
            try
            {
                string warning;
                using ( var ws = WS.Init<IBulkWebMethods>() )
                {
                    ws.Channel.deletePackageFile( m_credentials.Name, m_credentials.Pwd, filePath, out warning );
                }

                if ( !string.IsNullOrEmpty( warning ) )
                {
                    s_log.Warn( "Problem while deleting the package: {0}", warning );
                }
                else
                {
                    s_log.Info( "The package was deleted succesfully" );
                }
                
            }
            catch ( Exception exc )
            {
                s_log.Warn( "Problem while contacting FMS - BarracudaDrive of the package deletion: {0}", exc.Message );
            }
        }

        /// <summary>
        /// Makes a single call with no retry. A failed result becomes a
        /// PackageExtractionFailedException carrying the server's description, while exceptions
        /// from the channel itself pass through unchanged.
        /// </summary>
        public void ExtractFile( string filePath, long fileSize ) 
        {
            if ( string.IsNullOrEmpty( filePath ) ) throw new ArgumentNullException( "filePath" );
            if ( s_log.IsInfoEnabled ) s_log.Info( "Unpacking {0} to process for protection in FMS - BarracudaDrive", filePath );
            using ( var ws = WS.Init<VALSAFEN.Contracts.BackupServer.FMS.ProtectService.IProtectService>() )
            {
                var result = ws.Channel.PreparePackagedFilesForProtection( m_credentials.Name, m_credentials.Pwd, filePath, fileSize );
                if ( result.Failed() ) throw new PackageExtractionFailedException( string.Format( "Problem while preparing the file in FMS - BarracudaDrive: {0}", result.Description() ) );
            }
            if ( s_log.IsInfoEnabled ) s_log.Info( "The file was prepared succesfully" );
        }

        #endregion
    }
}

/*
 * Holds pending backup requests in first-in, first-out order and can persist them across restarts.
 * Each Request is written to XML with DataContractSerializer and protected with ProtectString. The
 * resulting strings are saved as one XmlSerializer list at FilePath. Restore reverses this, fills
 * a new queue and deletes the file. Every mutating call goes through Changed, which keeps
 * m_NotEmpty set exactly while the queue holds items, so a consumer can block in WaitForRequests
 * and then Dequeue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Threading;
using PathEx = Alphaleonis.Win32.Filesystem.Path;
using FileEx = Alphaleonis.Win32.Filesystem.File;
using DorbeVex.ObraLio.Contracts;
using Operations;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Settings;

namespace DorbeVex.ObraLio
{
    public sealed class BackupRequestQueue
    {
        #region Fields

        public static readonly string FilePath = PathEx.Combine( ApplicationSettings.CommonApplicationDataFolder, @"BackupQueue.xml.dat" );

        /// <summary>
        /// True when Restore found the file, even if reading it then failed.
        /// </summary>
        private bool m_WasLoadedFromFile;
        private Request m_LastRequest; // last served request. May be used for information purposes.
        private readonly Queue<Request> m_RequestQueue = new Queue<Request>();
        /// <summary>
        /// Starts unset, matching the empty queue; only Changed sets or resets it.
        /// </summary>
        private readonly ManualResetEventSlim m_NotEmpty = new ManualResetEventSlim( false );

        #endregion

        #region Constructors

        public BackupRequestQueue()
        {
        }

        #endregion

        #region Properties and static

        public bool WasLoadedFromFile => m_WasLoadedFromFile;

        private void SetWasLoadedFromFile(bool value)
        {
            m_WasLoadedFromFile = value;
        }

        public Request LastRequest => m_LastRequest;

        private void SetLastRequest(Request request)
        {
            m_LastRequest = request;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Writes the current items without removing them. repeatRequest goes first, so it is
        /// served first after the next Restore. FileMode.Create replaces any earlier file.
        /// </summary>
        public void Store( Request repeatRequest = null )
        {
            // Save the list elements to the file, protected
            var requestList = m_RequestQueue.ToList();
            if( repeatRequest != null )
                requestList.Insert( 0, repeatRequest );

            // Each request string is protected on its own before the list is serialized.
            var strings = requestList.Select( r => Protect( RequestToString( r ) ) ).ToList();

            using( var fs = FileEx.Open( FilePath, FileMode.Create, FileAccess.Write ) )
            {
                XmlSerializer xs = new XmlSerializer( typeof( List<string> ) );
                xs.Serialize( fs, strings );
            }
        }

        public static void ForgetStored()
        {
            FileEx.Delete( FilePath );
        }

        private static string Protect( string str )
        {
            return ProtectString.Protect( str );
        }

        private static string Unprotect( string str )
        {
            return ProtectString.Unprotect( str );
        }

        /// <summary>
        /// Inverse of RequestToString: parses one DataContract XML string back into a Request.
        /// </summary>
        public static Request GetRequestFromString( string requestString )
        {
            using( StringReader reader = new StringReader( requestString ) )
            using( XmlTextReader xmlReader = new XmlTextReader( reader ) )
            {
                xmlReader.DtdProcessing = DtdProcessing.Prohibit; // it is more secure
                DataContractSerializer serializer = new DataContractSerializer( typeof( Request ) );
                return (Request)serializer.ReadObject( xmlReader );
            }
        }

        public static string RequestToString( Request request )
        {
            StringBuilder sb = new StringBuilder();
            using( StringWriter writer = new StringWriter( sb ) )
            using( XmlTextWriter xmlWriter = new XmlTextWriter( writer ) )
            {
                DataContractSerializer serializer = new DataContractSerializer( typeof( Request ) );
                serializer.WriteObject( xmlWriter, request );
                return sb.ToString();
            }
        }

        /// <summary>
        /// The file is deleted whether or not reading succeeded. Any exception is logged through
        /// the operation, and requests read before it stay in the returned queue.
        /// </summary>
        public static BackupRequestQueue Restore()
        {
            var queue = new BackupRequestQueue();

            using( var operation = queue.Operation( "RestoreAndDelete" ) )
            {
                if( FileEx.Exists( FilePath ) )
                {
                    queue.SetWasLoadedFromFile( true );
                    try
                    {
                        using( var fs = FileEx.OpenRead( FilePath ) )
                        {
                            var xs = new XmlSerializer( typeof( List<string> ) );
                            // Select is lazy, so unprotecting and parsing happen one item at a
                            // time inside the foreach below.
                            var strings = ( (List<string>)xs.Deserialize( fs ) ).Select( Unprotect );
                            foreach( var request in strings.Select( GetRequestFromString ) )
                                queue.Enqueue( request );
                        }

                    }
                    catch( Exception ex )
                    {
                        operation.Error( ex );
                    }
                }
                FileEx.Delete( FilePath );

                return queue;
            }
        }

        public void Enqueue( Request request )
        {
            m_RequestQueue.Enqueue( request );
            Changed();
        }

        /// <summary>
        /// Returns at once when items are present; otherwise blocks with no timeout until Enqueue
        /// adds one.
        /// </summary>
        public void WaitForRequests()
        {
            m_NotEmpty.Wait();
        }

        public bool Any()
        {
            return m_RequestQueue.Any();
        }

        /// <summary>
        /// Throws InvalidOperationException on an empty queue, as Queue does; the served request is
        /// kept as LastRequest.
        /// </summary>
        public Request Dequeue()
        {
            var request = m_RequestQueue.Dequeue();
            SetLastRequest( request );
            Changed();
            return request;
        }

        /// <summary>
        /// Does not change LastRequest or the event, and also throws when the queue is empty.
        /// </summary>
        public Request Peek()
        {
            return m_RequestQueue.Peek();
        }

        public Request[] ToArray()
        {
            return m_RequestQueue.ToArray();
        }

        /// <summary>
        /// A null or empty userName removes everything. Otherwise only requests whose Credo.Login
        /// matches exactly are removed, and the rest keep their order. Example: [A bob, B ann, C
        /// bob] with "bob" leaves [B] and logs Removed 2 items.
        /// </summary>
        public void Clear( string userName = null )
        {
            using( var operation = this.Operation($"Clear for {userName??"ANY"}") )
            {
                if( string.IsNullOrEmpty( userName ) )
                {
                    operation.Info( $"Removed {m_RequestQueue.Count} items" );
                    m_RequestQueue.Clear();
                }
                else
                {
                    List<Request> userRequests = new List<Request>();
                    int count = 0;
                    while( Any() )
                    {
                        var requestToVerify = m_RequestQueue.Dequeue();
                        // Plain string inequality, so the login comparison is ordinal and
                        // case-sensitive.
                        if( requestToVerify.Credo.Login != userName )
                        {
                            userRequests.Add( requestToVerify );
                            continue;
                        }
                        count++;
                    }

                    operation.Info( $"Removed {count} items" );

                    foreach( var request in userRequests)
                    {
                        m_RequestQueue.Enqueue( request );
                    }
                }

                // Resets the event when the queue ends up empty, so WaitForRequests blocks again.
                Changed();
            }
        }

        private void Changed()
        {
            if( m_RequestQueue.Any() )
                m_NotEmpty.Set();
			else
				m_NotEmpty.Reset();
        }

        #endregion
    }
}

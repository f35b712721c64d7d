/*
 * Exposes, as an IDictionary, a dictionary of volume lists keyed by moref id, and adds an IsDirty
 * flag. The dictionary passed in is held by reference, so the caller and this object see the same
 * entries. Writes lock on this object and set IsDirty. ContainsKey, TryGetValue, Contains, Keys,
 * Values and enumeration read without locking. Nothing in the class sets IsDirty back to false
 * after construction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Jalderia.Sdk.FileSystem;

namespace Jalderia.Sdk.Directory
{
    public class PolicyVolumeCollection : IDictionary<String, IEnumerable<VolumeInfo>>
    {
        #region Fields

        private readonly Dictionary<String, IEnumerable<VolumeInfo>> volumes = null;

        #endregion

        public PolicyVolumeCollection( Dictionary<String, IEnumerable<VolumeInfo>> volumes )
        {
            this.volumes = volumes;
            IsDirty      = false;
        }

        public bool                  IsDirty    { get; private set; }
        public bool                  IsReadOnly => false;
        public int                   Count      { get { lock ( this ) { return Volumes.Count; } } }
        public ICollection<String>   Keys       => Volumes.Keys;
        public ICollection<IEnumerable<VolumeInfo>> Values => Volumes.Values;
        internal Dictionary<String, IEnumerable<VolumeInfo>> Volumes => volumes;

        public IEnumerable<VolumeInfo> this[ String morefId ]
        {
            get { lock ( this ) { return Volumes[ morefId ]; } }

            set
            {
                // Only the indexer rejects a null list; both Add overloads store null as given.
                if ( value == null )
                {
                    throw new ArgumentNullException( nameof( value ) );
                }

                lock ( this )
                {
                    // Assigning through the indexer adds or replaces an entry, whereas Add throws
                    // when the key already exists.
                    Volumes[ morefId ] = value;
                    IsDirty            = true;
                }
            }
        }

        public void Add( KeyValuePair<String, IEnumerable<VolumeInfo>> volume )
        {
            lock ( this )
            {
                Volumes.Add( volume.Key, volume.Value );
            }

            // Set after the lock is released and only if Add did not throw, so a duplicate key
            // leaves the flag unchanged.
            IsDirty = true;
        }

        public void Add( String morefId, IEnumerable<VolumeInfo> vols )
        {
            lock ( this )
            {
                Volumes.Add( morefId, vols );
            }

            IsDirty = true;
        }

        public void Clear()
        {
            lock ( this )
            {
                Volumes.Clear();
            }

            IsDirty = true;
        }

        public bool Contains( KeyValuePair<String, IEnumerable<VolumeInfo>> volume ) => Volumes.Contains( volume );
        public bool ContainsKey( String morefId ) => Volumes.ContainsKey( morefId );

        /// <summary>
        /// The cast reaches Dictionary's explicitly implemented CopyTo for key-value pairs.
        /// </summary>
        public void CopyTo( KeyValuePair<String, IEnumerable<VolumeInfo>>[] vols, int i )
        {
            lock ( this )
            {
                ( (ICollection<KeyValuePair<String, IEnumerable<VolumeInfo>>>) Volumes ).CopyTo( vols, i );
            }
        }

        public bool Remove( KeyValuePair<String, IEnumerable<VolumeInfo>> volume )
        {
            bool result;

            lock ( this )
            {
                // Removal goes by key alone, so the pair's value is not compared, unlike Contains.
                result = Volumes.Remove( volume.Key );
            }

            // Set whether or not a key was removed.
            IsDirty = true;

            return result;
        }

        public bool Remove( String morefId )
        {
            bool result;

            lock ( this )
            {
                result = Volumes.Remove( morefId );
            }

            IsDirty = true;

            return result;
        }

        public bool TryGetValue( String morefId, out IEnumerable<VolumeInfo> vols ) => Volumes.TryGetValue( morefId, out vols );

        #region IEnumerable

        public IEnumerator<KeyValuePair<String, IEnumerable<VolumeInfo>>> GetEnumerator() => Volumes.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => Volumes.GetEnumerator();

        #endregion
    }
}

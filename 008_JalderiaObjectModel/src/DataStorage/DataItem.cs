/*
 * Serializable record for a stored data item: identity, parent and session ids, item type, name,
 * path segments, two timestamps, four state flags, size and a metadata path name. Every property
 * is a virtual pass-through to a private field, so derived types can override any accessor; no
 * setter validates or links values. Unset members keep their defaults: Guid.Empty, null strings
 * and arrays, DateTime.MinValue, false and 0.
 */
using System;

namespace Jalderia.ObjectModel.DataStorage
{
    [Serializable]
    public class DataItem
    {
        Guid id;
        Guid parentId;
        Guid sessionId;
        Base.Storage.DataItemType itemType;
        String name;
        /// <summary>
        /// Path is kept as separate segments. The setter stores the caller's array reference, so
        /// later edits to that array show through the getter.
        /// </summary>
        String[] path;
        DateTime creationTime;
        /// <summary>
        /// CompletionTime and Completed are stored independently; setting one does not change the
        /// other.
        /// </summary>
        DateTime completionTime;
        bool completed;
        bool archived;
        bool buried;
        bool full;
        /// <summary>
        /// Size is a signed long, and no unit or range is enforced here.
        /// </summary>
        long size;
        String metadataPathname;
        
        public virtual Guid Id   
        {
            get { return this.id; }
            set { this.id = value; }
        }

        public virtual Guid ParentId
        {
            get { return this.parentId; }
            set { this.parentId = value; }
        }

        public virtual Guid SessionId   
        {
            get { return this.sessionId; }
            set { this.sessionId = value; }
        }

        public virtual Base.Storage.DataItemType ItemType   
        {
            get { return this.itemType; }
            set { this.itemType = value; }
        }

        public virtual String Name   
        {
            get { return this.name; }
            set { this.name = value; }
        }
    
        public virtual String[] Path   
        {
            get { return this.path; }
            set { this.path = value; }
        }
    
        public virtual DateTime CreationTime   
        {
            get { return this.creationTime; }
            set { this.creationTime = value; }
        }
     
        public virtual DateTime CompletionTime  
        {
            get { return this.completionTime; }
            set { this.completionTime = value; }
        }

        public virtual bool Completed 
        {
            get { return this.completed; }
            set { this.completed = value; }
        }

        public virtual bool Archived    
        {
            get { return this.archived; }
            set { this.archived = value; }
        }

        public virtual bool Buried  
        {
            get { return this.buried; }
            set { this.buried = value; }
        }

        public virtual bool Full
        {
            get { return this.full; }
            set { this.full = value; }
        }

        public virtual long Size    
        {
            get { return this.size; }
            set { this.size = value; }
        }
    
        public virtual String MetadataPathname
        {
            get { return this.metadataPathname; }
            set { this.metadataPathname = value; }
        }
    
    }
}

namespace Jalderia.Sdk.Directory
{
    /// <summary>
    /// Abstract base class for all JALDERIA directory objects.
    /// </summary>
    public abstract class DirectoryObject : InfrastructureObservableObject
    {
        private bool isDirty;

        /// <summary>
        /// Overriden by derived types to write the object back to the directory
        /// </summary>
        public abstract bool Update();

        /// <summary>
        /// Overriden by derived types to add the object to the directory
        /// </summary>
        internal abstract void Add();

        /// <summary>
        /// Abstract protected constructor 
        /// </summary>
        /// <param name="infrastructure">The infrastructure object</param>
        protected DirectoryObject(Infrastructure infrastructure) : base(infrastructure) 
        {
            // New objects start with unsaved changes, since they are not yet in the directory.
            isDirty = true;
        }

        /// <summary>
        /// Gets the flag indicating the object has unsaved changes
        /// </summary>
        public virtual bool IsDirty 
        { 
            get
            {
                return isDirty;
            }
            // Only derived types can change the flag, for example after a successful write.
            protected set
            {
                isDirty = value;
            }
        }
    }
}

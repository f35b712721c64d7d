/*
 * Abstract base for objects belonging to a Catalog. It keeps that catalog and shares its
 * Infrastructure, and subclasses supply identity, timing, size and archive and completion state.
 */
using System;
using Jalderia.Common;

namespace Jalderia.Sdk.Storages
{
    public abstract class CatalogObject : InfrastructureObject
    {
        /// <summary>
        /// Catalog which the object is associated with
        /// </summary>
        protected readonly Catalog CatalogObj;

        internal CatalogObject(Catalog catalog)
            : base(catalog.Infrastructure)
        {
            this.CatalogObj = catalog;
        }

        #region Public Properties

        public Catalog Catalog
        {
            get
            {
                lock (Latch)
                {
                    return CatalogObj;
                }
            }
        }



        /// <summary>
        /// Nullable, so a subclass can return null when it has no completion time to report.
        /// </summary>
        public abstract DateTime? CompletionTime
        {
            get;
        }



        public abstract DateTime CreationTime
        {
            get;
        }



        public abstract Guid Id
        {
            get;
        }



        public abstract bool IsArchived
        {
            get;
        }



        public abstract bool IsCompleted
        {
            get;
        }



        public abstract long Size
        {
            get;
        }

        #endregion
    }
}

/*
 * Queues data units and hands them out one by one in first-in, first-out order, each wrapped alone
 * in a package built by the supplied factory.
 */
using VALSAFEN.Client.Core.Engines.Domain;
using System;
using System.Collections.Generic;

namespace VALSAFEN.Client.Core.Engines.Backup
{
    /// <summary>
    /// Builds one package for each file
    /// </summary>
    public class PerFilePackageBuilder : ICloudPackageBuilder
    {
        private readonly Queue<DataUnit> _queue = new Queue<DataUnit>();

        public void Add(DataUnit unit)
        {
            Guard.AgainstNull(unit, "unit");
            _queue.Enqueue(unit);
        }

        public ICloudPackage NextPackage(ICloudPackageFactory cloudPackageFactory)
        {
            if (_queue.Count <= 0)
            {
                return null; //no more
            }

            return cloudPackageFactory.New(new List<DataUnit> { _queue.Dequeue() });
        }

        /// <summary>
        /// Nothing is held back for a final package, so this always returns null.
        /// </summary>
        public ICloudPackage LastPackage(ICloudPackageFactory cloudPackageFactory)
        {
            return null;
        }
    }
}

/*
 * Builds one package per queued unit, in arrival order. NextPackage returns null only when the
 * queue is empty. LastPackage always returns null, since this builder never holds units back, so
 * callers must keep calling NextPackage to drain the queue.
 */
using System;
using System.Collections.Generic;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.SharedContext;

namespace DorbeVex.ObraLio.Transfer
{
    public class PerFilePackageBuilder : ICloudPackageBuilder
    {
        private readonly Queue<DataUnit> units = new Queue<DataUnit>();

        public void Add(DataUnit unit)
        {
            Guard.AgainstNull(unit, "unit");

            units.Enqueue(unit);
        }

        public ICloudPackage NextPackage(ICloudPackageFactory cloudPackageFactory)
        {
            if (units.Count <= 0)
            {
                return null;
            }

            var unit = units.Dequeue();
            var package = cloudPackageFactory.New(new List<DataUnit> { unit });
            return package;
        }

        public ICloudPackage LastPackage(ICloudPackageFactory cloudPackageFactory)
        {
            return null;
        }
    }
}

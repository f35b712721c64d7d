/*
 * Groups queued data units into packages limited by total byte size and file count. Add enqueues a
 * unit and adds its size to a running total. NextPackage returns null until either limit is
 * reached, then takes units in arrival order until the next one would break a limit. LastPackage
 * flushes whatever is still queued and resets the total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.SharedContext;

namespace DorbeVex.ObraLio.Transfer
{
    public class OnlineBackupPackageBuilder : ICloudPackageBuilder
    {
        private readonly long maxPackageSize;
        private readonly int maxPackageFilesCount;
        private long packageSize;
        private readonly Queue<DataUnit> units = new Queue<DataUnit>();

        public OnlineBackupPackageBuilder(long maxPackageSize, int maxPackageFilesCount)
        {
            this.maxPackageSize = Guard.AgainstLessOrEqualsZerro(maxPackageSize, "maxPackageSize");
            this.maxPackageFilesCount =
                Guard.AgainstLessOrEqualsZerro(maxPackageFilesCount, "maxPackageFilesCount");
        }

        public void Add(DataUnit unit)
        {
            Guard.AgainstNull(unit, "unit");
            
            units.Enqueue(unit);
            packageSize += unit.Size;
        }

        public ICloudPackage LastPackage(ICloudPackageFactory cloudPackageFactory)
        {
            if (units.Count == 0)
                return null;
            
            // ToList copies the queue before Clear, so the package keeps its units after the queue
            // is emptied.
            var package = cloudPackageFactory.New(units.ToList());
            units.Clear();
            packageSize = 0;
            return package;
        }

        public ICloudPackage NextPackage(ICloudPackageFactory cloudPackageFactory)
        {
            // Example with limits of 10 MB and 100 files: after units of 4, 4 and 3 MB the running
            // size is 11 MB, so packaging starts.
            if (packageSize < maxPackageSize && units.Count < maxPackageFilesCount)
            {
                return null;
            }

            var firstUnit = units.Dequeue();
            var toProtect = new List<DataUnit> { firstUnit };
            var temporaryPackageSize = firstUnit.Size;
            var temporaryFilesCount = toProtect.Count;
            
            while (units.Count > 0)
            {
                var unit = units.Peek();
                // let package be bigger than maxPackageSize if it contains only single unit
                temporaryPackageSize += unit.Size;
                temporaryFilesCount++;

                // Continuing the example: 4 MB is taken, adding 4 MB gives 8 MB, and adding 3 MB
                // would give 11 MB. The package therefore holds 8 MB and the 3 MB unit stays
                // queued.
                if (temporaryPackageSize > maxPackageSize || temporaryFilesCount > maxPackageFilesCount)
                {
                    break;
                }

                toProtect.Add(units.Dequeue());
            }
            
            var package = cloudPackageFactory.New(toProtect);
            // packageSize stays equal to the total of the queued units only if package.Size equals
            // the sum of the units given to the factory.
            packageSize -= package.Size;
            return package;
        }
    }
}

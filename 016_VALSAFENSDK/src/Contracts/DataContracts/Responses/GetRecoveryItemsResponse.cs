/*
 * Holds the top level of a recovery tree and lazily lists the files in it, walking directories
 * with an explicit stack instead of recursion.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Recovery;

namespace VALSAFEN.SDK.Contracts.DataContracts.Responses
{
    [DataContract]
    public class GetRecoveryItemsResponse
    {
        [DataMember] public RecoveryItemContract[] Items { get; set; }

        /// <summary>
        /// Yields top-level files first in array order, then pops directories last-in first-out.
        /// Example: Items [fileA, dirX{fileB, dirY{fileC}}, dirZ{fileD}] yields A, D, B, C. Nothing
        /// runs until enumeration starts, and a null Items throws at the first MoveNext.
        /// </summary>
        public IEnumerable<RecoveryFileContract> EnumerateFiles()
        {
            var containers = new Stack<RecoveryDirectoryContract>();

            foreach (RecoveryItemContract item in Items)
            {
                var file = item as RecoveryFileContract;
                if (file != null)
                {
                    yield return file;
                }
                else
                {
                    containers.Push(item as RecoveryDirectoryContract);
                }
            }

            while (containers.Count > 0)
            {
                RecoveryDirectoryContract folder = containers.Pop();
                // A directory with null Children counts as empty.
                foreach (RecoveryItemContract item in folder.Children ?? new RecoveryItemContract[0])
                {
                    var file = item as RecoveryFileContract;
                    if (file != null)
                    {
                        yield return file;
                    }
                    else
                    {
                        containers.Push(item as RecoveryDirectoryContract);
                    }
                }
            }
        }
    }
}

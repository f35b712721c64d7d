/*
 * Models a file include or exclude backup rule as a shared PolicyRule whose Parameters hold an
 * array of raw MetaItemSelection values. FileSelection converts between that array and typed file
 * selections, and the rule type chosen at construction fixes IsExclusion.
 */
using System.Collections.Generic;
using System.Linq;
using Jalderia.Base;
using Jalderia.Common;
using Jalderia.Sdk.Messaging;
using Jalderia.Base.Tracing;

namespace Jalderia.Sdk.Directory.Policies
{
    public sealed class FileGroup : PolicyRule
    {
        static FileGroup()
        {
            InfrastructureObservableObject.AddRaisedProperties(typeof(FileGroup));
        }

        public FileGroup(Infrastructure infrastructure, bool excludeFiles)
            : base(infrastructure, excludeFiles ? JalderiaPolicyRuleType.ExcludeFilesBackup : JalderiaPolicyRuleType.IncludeFilesBackup)
        {
            // Shared has to be set here while Id is still empty, because the Shared setter throws
            // once the rule is in the directory. A shared rule is also what lets the policy-less
            // Add() succeed.
            Shared = true;
        }

        [RaisedProperty]
        public IEnumerable<MetaItemSelection<FileMetaItemFields>> FileSelection
        {
            get
            {
                lock (SyncRoot)
                {
                    // Select is lazy, so the typed wrappers are built when the caller enumerates,
                    // after the lock is released, over the array read here.
                    return ((MetaItemSelection[])Parameters).Select(metaItem => new MetaItemSelection<FileMetaItemFields>(metaItem));
                }
            }

            set
            {
                lock (SyncRoot)
                {
                    if (value == null)
                    {
                        Parameters = null;
                    }
                    else
                    {
                        // ToArray copies the selections now, so later changes to the caller's
                        // sequence don't reach Parameters.
                        Parameters = value.Select(metaItem => metaItem.JalderiaMetaItemSelection).ToArray();
                    }
                }

                NotifyPropertyChanged("FileSelection");
            }
        }

        [RaisedProperty]
        public bool IsExclusion
        {
            get
            {
                return RuleType == JalderiaPolicyRuleType.ExcludeFilesBackup;
            }
        }
    }
}

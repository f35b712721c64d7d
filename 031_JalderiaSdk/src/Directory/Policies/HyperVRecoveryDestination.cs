/*
 * Holds where a restored virtual machine's configuration and virtual disks go, stored in a
 * JalderiaHyperVRestoreToNewLocationRule. Callers build it from two paths. Internal code wraps an
 * existing rule and gets it back through the internal property, while the public getters expose
 * the two paths read-only.
 */
using System;
using Jalderia.Common;

namespace Jalderia.Sdk.Directory.Policies
{
    /// <summary>
    /// Destinations for the virtual machine recovery operation
    /// </summary>
    public class HyperVRecoveryDestination
    {
        private JalderiaHyperVRestoreToNewLocationRule jalderiaHyperVRestoreToNewLocationRule;

        public HyperVRecoveryDestination(string configLocation, string vhdLocation)
        {
            // Both paths are required. Either one being null throws ArgumentNullException naming
            // that parameter, before anything is stored.
            if (configLocation == null)
            {
                throw new ArgumentNullException("configLocation");
            }

            if(vhdLocation == null)
            {
                throw new ArgumentNullException("vhdLocation");
            }

            jalderiaHyperVRestoreToNewLocationRule.NewConfigLocation = configLocation;
            jalderiaHyperVRestoreToNewLocationRule.NewVhdLocation = vhdLocation;
        }

        /// <summary>
        /// Wraps a rule obtained elsewhere as it is, with no null checks on its locations.
        /// </summary>
        internal HyperVRecoveryDestination(JalderiaHyperVRestoreToNewLocationRule jalderiaHyperVRestoreToNewLocationRule)
        {
            this.jalderiaHyperVRestoreToNewLocationRule = jalderiaHyperVRestoreToNewLocationRule;
        }

        /// <summary>
        /// Restores a virtual machine to the location of .xml configuration file
        /// </summary>
        public string ConfigLocation
        {
            get
            {
                return jalderiaHyperVRestoreToNewLocationRule.NewConfigLocation;
            }
        }

        /// <summary>
        /// Restores a .vhdx and .vhd files to the specified location
        /// </summary>
        public string VhdLocation
        {
            get
            {
                return jalderiaHyperVRestoreToNewLocationRule.NewVhdLocation;
            }
        }

        /// <summary>
        /// Gives internal code the wrapped rule itself rather than its two separate paths.
        /// </summary>
        internal JalderiaHyperVRestoreToNewLocationRule JalderiaHyperVRestoreToNewLocationRule
        {
            get
            {
                return jalderiaHyperVRestoreToNewLocationRule;
            }
        }
    }
}

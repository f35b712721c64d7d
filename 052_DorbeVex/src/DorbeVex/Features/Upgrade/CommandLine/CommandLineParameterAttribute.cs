using System;
using System.Diagnostics;

namespace DorbeVex.Features.Upgrade.CommandLine
{
    /// <summary>
    /// Attribute to name the command line parameter. 
    /// When no name is given no command line parameter is defined for the named property
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    public class CommandLineParameterAttribute : Attribute
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly string[] names;

        /// <summary>
        /// With params, an attribute given no names gets an empty array, not null, and so defines
        /// no command-line name. Only an explicit null array is rejected.
        /// </summary>
        public CommandLineParameterAttribute(params string[] names)
        {
            this.names = Guard.AgainstNull(names, "names");
        }

        /// <summary>
        /// Returns the stored array itself, so changes to its entries are visible to every reader.
        /// </summary>
        public string[] Names
        {
            get { return names; }
        }
    }
}

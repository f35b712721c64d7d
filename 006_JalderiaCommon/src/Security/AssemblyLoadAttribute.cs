using System;
using System.Reflection;
using System.Security.Principal;

namespace Jalderia.Common.Security
{
    /// <summary>
    /// Describes assembly to which IAuthority of particular type
    /// </summary>
    public class AssemblyLoadAttribute : Attribute
    {
        private readonly string assemblyName;
        private readonly string className;

        /// <summary>
        /// Set tupe of Authority to limite permissions
        /// </summary>
        /// <param name="assemblyName">Assembly name</param>
        /// <param name="className">Fully qualified class name</param>
        public AssemblyLoadAttribute(string assemblyName, string className)
        {
            this.assemblyName = assemblyName;
            this.className = className;
        }

        public string AssemblyName
        {
            get { return assemblyName; }
        }

        public string FullClassName
        {
            get { return className; }
        }
    }
}

/*
 * Pairs a location string with the storage it lies in, and defines a class attribute holding a
 * storage medium name together with a method name that defaults to Configure when only the name is
 * given.
 */
using System;

namespace Jalderia.Common
{
    [Serializable]
    public class StorageLocation
    {
        public String Location;
        public JalderiaStorageInfo StorageInfo;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class JalderiaStorageMediumConfigurationAttribute : Attribute
    {
        public JalderiaStorageMediumConfigurationAttribute(string name)
        {
            this.MediumName = name;
            this.MethodName = "Configure";
        }

        public JalderiaStorageMediumConfigurationAttribute(string name, string methodname)
        {
            this.MediumName = name;
            this.MethodName = methodname;
        }
        public string MediumName { get; set; }
        public string MethodName { get; set; }
    }
}

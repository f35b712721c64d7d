/*
 * Declares a remotely shared hierarchical settings store. A key is addressed by a path array of
 * parent names plus its own name, and each key holds named values typed as object.
 */
using Jalderia.Common.Security;

namespace Jalderia.Common
{
    [RemotingShareInterface]
    public interface IJalderiaSettings
    {
        [AllowedRole(Permission.BackupRestore)]
        void CreateKey(string[] path, string name);

        [AllowedRole(Permission.ReadOnly)]
        string[] EnumKeys(string[] path);

        [AllowedRole(Permission.BackupRestore)]
        void DeleteKey(string[] path, string name);

        [AllowedRole(Permission.ReadOnly)]
        bool KeyExists(string[] path, string name);


        [AllowedRole(Permission.BackupRestore)]
        void SetKeyValue(string[] path, string keyName, string valueName, object value);

        /// <summary>
        /// Returns a bool alongside the value, which is delivered through the out parameter.
        /// </summary>
        [AllowedRole(Permission.ReadOnly)]
        bool GetKeyValue(string[] path, string keyName, string valueName, out object value);

        [AllowedRole(Permission.ReadOnly)]
        string[] EnumKeyValues(string[] path, string keyName);

        /// <summary>
        /// DeleteKeyValue has no AllowedRole attribute, while every other changing member here
        /// requires BackupRestore.
        /// </summary>
        void DeleteKeyValue(string[] path, string keyName, string valueName);

        [AllowedRole(Permission.ReadOnly)]
        bool KeyValueExists(string[] path, string keyName, string valueName);
    }
}

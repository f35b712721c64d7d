/*
 * Describes an installer package and decides whether its role masks cover a requested set of role
 * names.
 */
using System;
using System.Collections.Generic;

namespace Jalderia.Common
{
    [Serializable]
    public sealed class JalderiaInstallationPackage
    {
        public Guid ProductCode { get; set; }

        public string ProductName { get; set; }

        //Номер версии для отображения
        public string ProductVersion { get; set; }

        public Jalderia.Common.JalderiaComputerRole RoleMask { get; set; }

        public string[] RoleMasks { get; set; }

        //Емкость ОС
        public int OSCapacity { get; set; }

        public int InstallationOrder { get; set; }

        //Должны ли мы устанавлимать этот пакет при установке продукта
        public bool Prerequisite { get; set; }

        public string InstallerType { get; set; }
        
        //Набор параметров для запуска инсталляции
        public string CmdLine { get; set; }


        /// <summary>
        /// Splits the request on spaces and commas, then removes each token that equals some entry
        /// of RoleMasks, ignoring case. It returns true once no tokens remain. For "server, ui"
        /// with RoleMasks ["SERVER", "Ui", "db"], both tokens are removed and the result is true.
        /// An empty request or an empty RoleMasks gives false.
        /// </summary>
        public bool HasRoleMask(string roleMask)
        {
            var _roleMasks = new List<string>(roleMask.Split(new char[]{' ', ','}, StringSplitOptions.RemoveEmptyEntries));

            if (_roleMasks.Count == 0)
                return false;

            if (RoleMasks.Length == 0)
                return false;
            
            foreach (var mask in RoleMasks)
            {
                // Walking backwards keeps the indices valid while RemoveAt shifts later items. One
                // matching mask also removes duplicate tokens.
                for (var i = _roleMasks.Count - 1; i >= 0; i--)
                {
                    if (string.Equals(mask, _roleMasks[i], StringComparison.InvariantCultureIgnoreCase))
                        _roleMasks.RemoveAt(i);
                }
                if (_roleMasks.Count == 0)
                    return true;
            }
            return false;
        }
    }
}

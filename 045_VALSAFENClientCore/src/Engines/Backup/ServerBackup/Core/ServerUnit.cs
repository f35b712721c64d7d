/*
 * Represents a server instance as a container data unit whose children are its databases;
 * Databases casts every child from Children(false) to ServerDatabase, so a child of another type
 * throws InvalidCastException when enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Core
{
    public class ServerUnit: ContainerDataUnit
    {
        public ServerUnit(string name, bool isNamed)
            : base(name)
        {
            IsNamedInstance = isNamed;
        }

        public override bool Exists()
        {
            throw new NotSupportedException();
        }

        public bool IsNamedInstance { get; private set; }

        public override string ToString()
        {
            return Name;
        }

        public IEnumerable<ServerDatabase> Databases
        {
            get { return Children(false).Cast<ServerDatabase>(); }
        }
    }
}

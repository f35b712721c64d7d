/*
 * Container node for a system that requires a non-empty name, set after the base call. Clone
 * returns a childless copy with the same name and storage, and enumeration reports the node
 * through OnSystem before its children.
 */
using System;
using DorbeVex.Client.Library.Core.FileSystem;
using DorbeVex.Common;
using DorbeVex.Library.FileSystem;

namespace DorbeVex.Library.Core
{
    public class System : ContainerNode
    {
        public System(string name, IStorage storage)
            : base(storage)
        {
            Guard.AgainstNullOrEmpty(name, "name");

            this.name = name;
        }

        public override ulong Size { get; set; }

        protected override Node Clone()
        {
            return new System(name, storage);
        }

        public override void EnumerateWith(INodeEnumerator enumerator)
        {
            enumerator.OnSystem(this);
            base.EnumerateWith(enumerator);
        }
    }
}

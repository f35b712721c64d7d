using System;
using DorbeVex.Common;
using DorbeVex.Library.Core;
using DorbeVex.Library.FileSystem;

namespace DorbeVex.Client.Library.Core.FileSystem
{
    /// <summary>
    /// A volume (drive) node of the tree: it sits below a system node and above its directories.
    /// </summary>
    public class Volume : ContainerNode
    {
        public Volume(string name, IStorage storage)
            : base(storage)
        {
            Guard.AgainstNullOrEmpty(name, "name");

            this.name = name;
        }

        protected override Node Clone()
        {
            return new Volume(name, storage);
        }

        public override void EnumerateWith(INodeEnumerator enumerator)
        {
            // The enumerator sees the volume before any of its children.
            enumerator.OnVolume(this);
            base.EnumerateWith(enumerator);
        }
    }
}

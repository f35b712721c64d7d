/*
 * Represents a system node, the container GrdStorage fills with volumes. It requires a non-empty
 * name, and its enumeration calls the visitor's OnSystem before the base container enumeration, so
 * a loader can add volumes first.
 */
using DorbeVex.Common;
using DorbeVex.Library.FileSystem;

namespace DorbeVex.Library.Core
{
    public class System: ContainerNode
    {
        public System(string name, IStorage storage)
            : base(storage)
        {
            Guard.AgainstNullOrEmpty(name, "name");
            this.name = name;
        }

        public override ulong  Size { get; set; }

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

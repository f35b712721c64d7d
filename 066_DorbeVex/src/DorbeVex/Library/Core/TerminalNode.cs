/*
 * Base for leaf nodes. It reports no children, answers every name lookup with null, and throws
 * InvalidTerminalNodeOperationException on any add or remove, so a Path lookup that passes through
 * a leaf yields null.
 */
using DorbeVex.Library.FileSystem;

namespace DorbeVex.Library.Core
{
    [System.Serializable]
    public abstract class TerminalNode : Node
    {
        protected TerminalNode(IStorage storage)
            : base(storage)
        {
        }

        /// <summary>
        /// Children returns this one shared empty array for every leaf, so no array is allocated
        /// per call.
        /// </summary>
        private static readonly Node[] Empty = new Node[0];

        public override int ChildCount
        {
            get
            {
                return 0;
            }
        }

        public override Node[] Children
        {
            get
            {
                return Empty;
            }
        }

        public override Node this[string name]
        {
            get
            {
                return null;
            }
        }

        public override bool Contains(Node child)
        {
            return false;
        }

        protected override void AddChild(Node child)
        {
            throw new InvalidTerminalNodeOperationException("Can't add child to terminal node");
        }

        protected override void RemoveChild(Node child)
        {
            throw new InvalidTerminalNodeOperationException("Can't remove child from terminal node");
        }

        public override void Refresh()
        {
        }
    }
}

/*
 * Leaf node base: it reports no children and answers every name lookup with null. It throws
 * InvalidTerminalNodeOperationException on any attempt to add or remove a child, and Node.Add
 * passes that exception on to callers.
 */
using System;

namespace CalnoNo.Domain
{
	[Serializable]
	public abstract class TerminalNode : Node
	{
		#region Children
		
		static readonly Node[] Empty = new Node[0];
		
		public override Node[] Children {
			get {
				return Empty;
			}
		}

		public override Node this[string name] {
			get {
				return null;
			}
		}
		
		public override int ChildCount {
			get {
				return 0;
			}
		}

		protected override void AddChild(Node child) {
			throw new InvalidTerminalNodeOperationException("Can't add child to terminal node");
		}

		protected override void RemoveChild(Node child) {
			throw new InvalidTerminalNodeOperationException("Can't remove child from terminal node");
		}
		
		#endregion
	}
}

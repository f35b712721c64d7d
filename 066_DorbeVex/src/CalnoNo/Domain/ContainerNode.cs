/*
 * Keeps a node's children in a dictionary keyed by name that ignores case, guarded by the
 * inherited sync lock. Because that field is not serialized, the dictionary is rebuilt when the
 * object is deserialized.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CalnoNo.Domain
{
	[Serializable]
	public abstract class ContainerNode : Node
	{
		[NonSerialized]
		protected Dictionary<string,Node> children 
			= new Dictionary<string,Node>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Field initializers do not run during deserialization, so the dictionary is recreated
		/// here before any child can be added.
		/// </summary>
		[OnDeserializing]
		private void InitChildren(StreamingContext context) {
			children = new Dictionary<string,Node>(StringComparer.OrdinalIgnoreCase);
		}

		protected ContainerNode() : base() { }
		protected ContainerNode(string name) : base (name) { }
        
		public override int ChildCount {
			get {
				return children.Count; 
			}
		}
		
		protected override void AddChild(Node child) {
			// Dictionary.Add throws ArgumentException on a duplicate key, so adding "Foo" beside
			// "foo" turns into a NameCollisionException.
			try	{	lock (sync) children.Add(child.Name, child); }
			catch (ArgumentException) {
				throw new NameCollisionException(this, child);
			}
		}
		
		protected override void RemoveChild(Node child) {
			lock (sync) children.Remove(child.Name);
		}
		
		public override Node[] Children {
			get {
				
				if (children.Count == 0) return Empty;
				
				Node[] result = null;
				
				lock (sync) {
					result = new Node[children.Count];
					children.Values.CopyTo(result, 0);	
				}
				
				return result;
			}
		}
 
		public override Node this[string name] {
			get {
				Node found;
				if (children.TryGetValue(name, out found))
					return found;
				return null;
			}
		}
		
		static readonly Node[] Empty = new Node[0];
	}
}

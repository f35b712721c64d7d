/*
 * Serves as the root of a node tree and as the IStorage its nodes call back into, passing the
 * shared NullStorage to the base since it has no storage above it. Subclasses supply loading,
 * existence, size, versions, search and the enumerator callbacks; EnumerateWith reports the
 * storage through OnStorage before walking its children.
 */
using System.Collections.Generic;
using DorbeVex.Common;
using DorbeVex.Library.FileSystem;

namespace DorbeVex.Library.Core {
	public abstract class Storage : ContainerNode, INodeEnumerator, IStorage {
		protected readonly INodeFactory factory;

		protected Storage(INodeFactory factory) : base(NullStorage) {
			Guard.AgainstNull(factory, "factory");
			
			this.factory = factory;
		}

		public override void EnumerateWith(INodeEnumerator enumerator) {
			enumerator.OnStorage(this);
			base.EnumerateWith(enumerator);
		}

		public abstract IEnumerable<Node> Get(Node parent);
		public abstract IEnumerable<Node> GetFiles(Node parent);
		public abstract IEnumerable<Node> GetDirectories(Node parent);
		
		public abstract bool Exists(Node node);
		public abstract ulong SizeOf(Node node);

		public abstract void OnDirectory(Node directory);
		public abstract void OnFile(Node file);

		public abstract void OnSystem(Node system);
		public abstract void OnVolume(Volume volume);
		public abstract void OnStorage(Node storage);

		public abstract void Refresh(Node node);

		public abstract List<NodeVersion> GetVersions(Node node);

		public abstract IList<Node> Search(SearchRequest searchRequest);
	}
}

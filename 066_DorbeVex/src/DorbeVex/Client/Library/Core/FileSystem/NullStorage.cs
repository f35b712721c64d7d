using DorbeVex.Library.Core;
using System.Collections.Generic;

namespace DorbeVex.Client.Library.Core.FileSystem
{
    public class NullStorage : IStorage
    {
        public IEnumerable<Node> Get(Node parent)
        {
            return new Node[0];
        }

        public IEnumerable<Node> GetFiles(Node parent)
        {
            return new File[0];
        }

        public IEnumerable<Node> GetDirectories(Node parent)
        {
            return new Directory[0];
        }

        public Node Search(SearchRequest searchRequest)
        {
            return null;
        }

        public bool Exists(Node node)
        {
            // Every node counts as existing here.
            return true;
        }

        public ulong SizeOf(Node node)
        {
            return 0;
        }

        public List<NodeVersion> GetVersions(Node node)
        {
            return new List<NodeVersion>();
        }
    }
}

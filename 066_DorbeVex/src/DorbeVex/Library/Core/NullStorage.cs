/*
 * Implements IStorage as a storage with no content: every listing, search and version query
 * returns an empty sequence or list and SizeOf returns 0, while Exists answers true for any node,
 * null included.
 */
using System.Collections.Generic;
using System.Linq;

namespace DorbeVex.Library.Core
{
    public class NullStorage: IStorage 
    {
        public IEnumerable<Node> Get(Node parent)
        {
            return Enumerable.Empty<Node>();
        }

        public IEnumerable<Node> GetFiles(Node parent)
        {
            return Enumerable.Empty<File>();
        }

        public IEnumerable<Node> GetDirectories(Node parent)
        {
            return Enumerable.Empty<Directory>();
        }

        public IList<Node> Search(SearchRequest searchRequest)
        {
            return Enumerable.Empty<Node>().ToList();
        }

        public bool Exists(Node node)
        {
            return true;
        }

        public ulong SizeOf(Node node)
        {
            return 0;
        }

        public List<NodeVersion> GetVersions(Node node)
        {
            return Enumerable.Empty<NodeVersion>().ToList();
        }
    }
}

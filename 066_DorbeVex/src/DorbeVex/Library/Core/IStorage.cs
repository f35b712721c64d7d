/*
 * Read access to a node tree: a parent's children (all, files only, or directories only), a node's
 * existence, size and versions, and a search returning one Node.
 */
using System;
using System.Collections.Generic;
using DorbeVex.Client.Library.Core.FileSystem;

namespace DorbeVex.Library.Core
{
    public interface IStorage
    {
        IEnumerable<Node> Get(Node parent);
        IEnumerable<Node> GetFiles(Node parent);
        IEnumerable<Node> GetDirectories(Node parent);

        Boolean Exists(Node node);
        UInt64 SizeOf(Node node);

        List<NodeVersion> GetVersions(Node node);
        Node Search(SearchRequest searchRequest);
    }
}

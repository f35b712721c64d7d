using System;
using System.Collections.Generic;
using System.Linq;
using DorbeVex.Library.Core;

namespace DorbeVex.Client.Library.Core.Recovery
{
    /// <summary>
    /// Container/Terminal child nodes separator
    /// </summary>
    class ChildrenSeparator
    {
        /// <summary>
        /// Retrieve terminal children of parent node
        /// </summary>
        /// <param name="parent">Parent node</param>
        /// <returns>Parent's terminal children nodes</returns>
        public List<Node> TerminalChildrenOf(Node parent)
        {
            return Children<TerminalNode>(parent);
        }
        /// <summary>
        /// Retrieve container children of parent node
        /// </summary>
        /// <param name="parent">Parent node</param>
        /// <returns>Parent's container children nodes</returns>
        public List<Node> ContainerChildrenOf(Node parent)
        {
            return Children<ContainerNode>(parent);
        }

        /// <summary>
        /// T selects the node kind, and results are returned as Node so both public methods share
        /// one list type.
        /// </summary>
        private List<Node> Children<T>(Node parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            // A childless parent returns a fresh empty list without touching Children; child order
            // is preserved.
            return parent.ChildCount == 0
                 ? new List<Node>()
                 : parent.Children.OfType<T>().ToList().ConvertAll(v => v as Node);
        }
    }
}

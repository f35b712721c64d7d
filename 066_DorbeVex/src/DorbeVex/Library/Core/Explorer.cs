/*
 * Tracks a browser-style position in a Storage tree: a current node plus back and forward stacks
 * of visited nodes. Explore and ExploreContainers move to a node and ask the storage to load it.
 * LevelUp, GoBack and GoForward only switch the current node without loading anything. Explore,
 * ExploreContainers and LevelUp never push the storage root onto the back stack. Refresh drops all
 * history and the current node.
 */
using System;
using System.Collections.Generic;
using DorbeVex.Common;

namespace DorbeVex.Library.Core
{
    public class Explorer
    {
        private Node currentNode;
        private readonly Storage storage;
        private Stack<Node> goBack = new Stack<Node>();
        private Stack<Node> goForward = new Stack<Node>();

        public Explorer(Storage storage)
        {
            Guard.AgainstNull(storage, "fileSystem");
            this.storage = storage;
        }

        public bool Explore(Node node)
        {
            if (node == null)
                throw new ArgumentNullException("node");
            // The storage itself is accepted as a node; any other node must report this storage as
            // its own.
            if (!ReferenceEquals(node, storage) && !ReferenceEquals(node.Storage, storage))
                throw new ArgumentException("Storage mismatch for root and node");
            // Re-exploring the current node reloads it but leaves history untouched. Example:
            // exploring A, B, C leaves back [A, B]; GoBack makes B current with forward [C];
            // exploring D then clears forward and pushes B again.
            if (!ReferenceEquals(currentNode, node))
            {
                goForward.Clear();
                if (currentNode != null && !ReferenceEquals(currentNode, storage))
                    goBack.Push(currentNode);
            }
            currentNode = node;
            storage.Get(node);
            return true;
        }

        /// <summary>
        /// Same history handling as Explore, but loads only the node's directories.
        /// </summary>
        public bool ExploreContainers(Node node)
        {
            if (node == null)
                throw new ArgumentNullException("node");
            if (!ReferenceEquals(node, storage) && !ReferenceEquals(node.Storage, storage))
                throw new ArgumentException("Storages mismatch for root and node");
            if (!ReferenceEquals(currentNode, node))
            {
                goForward.Clear();
                if (currentNode != null && !ReferenceEquals(currentNode, storage))
                    goBack.Push(currentNode);
            }
            currentNode = node;
            storage.GetDirectories(node);
            return true;
        }

        public void Refresh()
        {
            Refresh(storage);
        }

        public void Refresh(Node node)
        {
            if (ReferenceEquals(node, storage))
                storage.Refresh();
            else
                storage.Refresh(node);
            RefreshHistory();
            // Cleared along with the history, so CanLevelUp is false until the next Explore.
            currentNode = null;
        }

        public void RefreshHistory()
        {
            goBack = new Stack<Node>();
            goForward = new Stack<Node>();
        }

        public Storage Storage
        {
            get { return storage; }
        }

        public Node CurrentNode
        {
            get { return currentNode; }
        }

        /// <summary>
        /// Moves to the parent without asking the storage to load it.
        /// </summary>
        public void LevelUp()
        {
            if (!CanLevelUp)
                return;
            // Like Explore, the node being left is pushed on the back stack, unless it is the root.
            goForward.Clear();
            if (!ReferenceEquals(currentNode, storage))
                goBack.Push(currentNode);
            currentNode = currentNode.Parent;
        }

        public bool CanLevelUp
        {
            get
            {
                if (currentNode == null)
                    return false;
                return currentNode.Parent != null;
            }
        }

        public bool CanGoBack
        {
            get { return goBack.Count > 0; }
        }

        public bool CanGoForward
        {
            get { return goForward.Count > 0; }
        }

        public void GoBack()
        {
            if (!CanGoBack)
                return;
            goForward.Push(currentNode);
            currentNode = goBack.Pop();
        }

        public void GoForward()
        {
            if (!CanGoForward)
                return;
            goBack.Push(currentNode);
            currentNode = goForward.Pop();
        }
    }
}

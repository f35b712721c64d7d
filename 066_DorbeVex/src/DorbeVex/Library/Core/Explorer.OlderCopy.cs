/*
 * Browses one Storage tree with a current node and browser-style back and forward stacks. Explore
 * and ExploreContainers move to a node, push the node being left onto the back stack and clear the
 * forward stack, then have the storage load the node's children or only its directories. GoBack
 * and GoForward move the current node between the two stacks, and refreshing clears both stacks
 * and the current node.
 */
using System;
using System.Collections.Generic;
using DorbeVex.Common;

namespace DorbeVex.Library.Core {
	public class Explorer {
		private readonly Storage storage;

		private Node currentNode;
		private Stack<Node> goBack = new Stack<Node>();
		private Stack<Node> goForward = new Stack<Node>();

		public Explorer(Storage storage) {
			Guard.AgainstNull(storage, "fileSystem");

			this.storage = storage;
		}

		public bool Explore(Node node) {
			if(node == null) throw new ArgumentNullException("node");

			// The node must be the storage itself or report it as its Storage.
			if(node != storage && node.Storage != storage) {
				throw new ArgumentException("Storage mismatch for root and node");
			}

			// clear forward history
			if(currentNode != node) {
				goForward.Clear();
				// The storage root is never pushed, so history holds only nodes below it; after
				// Explore(A) then Explore(B), back holds A, and GoBack makes A current and pushes
				// B onto forward.
				if(currentNode != null && currentNode != storage) goBack.Push(currentNode);
			}
			currentNode = node;
			
			// force loading data and find all containers
			storage.Get(node);

			return true;
		}

		public bool ExploreContainers(Node node) {
			if(node == null) throw new ArgumentNullException("node");

			if(node != storage && node.Storage != storage) {
				throw new ArgumentException("Storages mismatch for root and node");
			}

			// clear forward history
			if(currentNode != node) {
				goForward.Clear();
				if(currentNode != null && currentNode != storage) goBack.Push(currentNode);
			}
			currentNode = node;

			storage.GetDirectories(node);

			return true;
		}

		public void Refresh() {
			Refresh(storage);
		}

		public void Refresh(Node node) {
			if(node == storage) {
				storage.Refresh();
			}
			else {
				storage.Refresh(node);
			}

			RefreshHistory();
			// With no current node CanLevelUp is false, and both stacks stay empty until the next
			// Explore.
			currentNode = null;
		}

		public void RefreshHistory() {
			goBack = new Stack<Node>();
			goForward = new Stack<Node>();
		}

		public Storage Storage {
			get { return storage; }
		}

		public Node CurrentNode {
			get { return currentNode; }
		}

		public void LevelUp() {
			if(!CanLevelUp) return;
			
			// Like Explore, the node being left is pushed onto the back stack, unless it is the root.
			goForward.Clear();
			if(currentNode != storage) goBack.Push(currentNode);
			currentNode = currentNode.Parent;
		}

		public bool CanLevelUp {
			get {
				if(currentNode == null) return false;
				return currentNode.Parent != null;
			}
		}

		public bool CanGoBack {
			get { return goBack.Count > 0; }
		}
		
		public bool CanGoForward {
			get { return goForward.Count > 0; }
		}

		public void GoBack() {
			if(!CanGoBack) return;
			
			goForward.Push(currentNode);
			currentNode = goBack.Pop();
		}

		public void GoForward() {
			if(!CanGoForward) return;
			
			goBack.Push(currentNode);
			currentNode = goForward.Pop();
		}
	}
}

/*
 * Defines two helper types: a read-only progress payload carrying a processed count and a total,
 * and a typed list that holds only StringCollection items. The list is built on CollectionBase,
 * whose validation hook rejects any other value before storage changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Forms;
using System.Security.AccessControl;

namespace CalnoNo.Delete {
		#region DeleteProgressEventArgs
		/// <summary>
		/// Both counts are fixed at construction, and nothing ties ItemProcessed to ItemTotal, so a
		/// handler that computes a percentage must guard against a zero total.
		/// </summary>
		public class DeleteProgressEventArgs : EventArgs {
				private int _itemProcessed;
				private int _itemTotal;

				public DeleteProgressEventArgs(int itemProcessed, int itemTotal) 
				{
						_itemProcessed = itemProcessed;
						_itemTotal = itemTotal;
				}

				public int ItemProcessed {
						get {
								return _itemProcessed;
						}
				}

				public int ItemTotal {
						get {
								return _itemTotal;
						}
				}
		}

		#endregion

		#region StringCollectionCollection
		/// <summary>
		/// Each public member forwards to the inner List, so every add, insert, set or remove
		/// passes through OnValidate first.
		/// </summary>
		public class StringCollectionCollection : System.Collections.CollectionBase {
				public StringCollection this[int index] {
						get {
								return ((StringCollection)(List[index]));
						}
						set {
								List[index] = value;
						}
				}

				public int Add(StringCollection value) {
						return (List.Add(value));
				}

				public int IndexOf(StringCollection value) {
						return (List.IndexOf(value));
				}

				public void Insert(int index, StringCollection value) {
						List.Insert(index, value);
				}

				public void Remove(StringCollection value) {
						List.Remove(value);
				}

				public bool Contains(StringCollection value) {
						return (List.Contains(value));
				}

				protected override void OnInsert(int index, Object value) {
				}

				protected override void OnRemove(int index, Object value) {
				}

				protected override void OnSet(int index, Object oldValue, Object newValue) {
				}

				/// <summary>
				/// CollectionBase calls this before changing storage; any value that is not a
				/// StringCollection, null included, throws an ArgumentException and the list stays
				/// unchanged.
				/// </summary>
				protected override void OnValidate(Object value) {
						if (!(value is StringCollection)) {
								throw new ArgumentException("value must be of type BaseCondition.", "value");
						}
				}
		}

		#endregion
}

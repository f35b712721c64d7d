/*
 * Keeps Error items ordered by ascending Index through Add. CollectionBase calls OnValidate on
 * list changes, and it rejects anything that is not an Error.
 */
using System;
using System.Collections;

namespace DorbeVex.Client.Library.UI.ValidatorControls
{
	internal class ErrorCollection : CollectionBase
	{
		public Error this[int index] 
		{ 
			get { return (Error)this.List[index]; } 
			set { this.List[index] = value; } 
		}

		public void Add(Error value)
		{
			int index = 0;
			while ((index < this.List.Count) && (this[index].Index < value.Index)) index++;
			this.List.Insert(index, value);
		}

		public int IndexOf(Error value)
		{
			return this.List.IndexOf(value);
		}

		public void Remove(Error value)
		{
			this.List.Remove(value);
		}

		public bool Contains(Error value)
		{
			return this.List.Contains(value);
		}

		protected override void OnValidate(Object value)
		{
			if (!(value is Error)) throw new ArgumentException("value must be of type Error.", "value");
		} 
	}
}

/*
 * Attribute carrying one integer order value, fixed at construction and publicly readable.
 */
using System;

namespace Jalderia.Base.VirtualDisk
{
	public class OrderAttribute : Attribute
	{
		public readonly Int32 Order;
		
		public OrderAttribute(Int32 order)
		{
			this.Order = order;
		}
	}
}

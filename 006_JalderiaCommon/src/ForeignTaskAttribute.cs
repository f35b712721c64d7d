/*
 * Marker attribute that holds no data; without AttributeUsage it may be placed on any target.
 */
using System;

namespace Jalderia.Common
{
	public class ForeignTaskAttribute : Attribute
	{
		public ForeignTaskAttribute()
		{
			
		}
	}
}

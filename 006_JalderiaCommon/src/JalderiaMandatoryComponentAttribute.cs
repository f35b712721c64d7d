/*
 * Marker attribute for fields, at most one per field; it holds no data, so only its presence can
 * be read.
 */
using System;

namespace Jalderia.Common
{
	/// <summary>
	/// Defines mandatory-component status
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public class JalderiaMandatoryComponentAttribute : Attribute
	{
		public JalderiaMandatoryComponentAttribute()
		{
		}
	}
}

/*
 * Description attribute whose text is looked up in the resource table by an enum value's name, or
 * set later through Description when built with no arguments.
 */
using System;
using System.Text;
using Jalderia.Common.Properties;

namespace Jalderia.Common
{
	/// <summary>
	/// Description of a component taken from the localized resources
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class LocalizableDescriptionAttribute : System.ComponentModel.DescriptionAttribute
	{
		/// <summary>
		/// The key is component.ToString(); a name with no resource entry gives a null description.
		/// </summary>
		public LocalizableDescriptionAttribute(JalderiaComponentFlag component)
			: base(Properties.Resources.ResourceManager.GetString(component.ToString()))
		{
		}

		public LocalizableDescriptionAttribute()
		{
		}

		public new string Description
		{
			get { return DescriptionValue; }
			set { DescriptionValue = value; }
		}
	}
}

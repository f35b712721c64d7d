using System;

namespace Jalderia.Base
{
	/// <summary>
	/// Marks a computer role for which the computer should not go to sleep.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, Inherited = false)]
	public sealed class ComputerRoleNeverSleepAttribute : Attribute
	{
		/// <summary>
		/// Creates an instance of the <see cref="ComputerRoleNeverSleepAttribute"/> class.
		/// </summary>
		public ComputerRoleNeverSleepAttribute()
		{
		}
	}
}

/*
 * Repetition intervals for scheduled tasks, listed from shortest to longest.
 */
namespace CalnoNo.TaskSheduler
{
	public enum Frequency
	{
		/// <summary>
		/// Hourly is the zero value, so an unassigned Frequency is Hourly.
		/// </summary>
		Hourly, Daily, Weekly, Monthly
	} 
}

namespace VALSAFEN.Client.Core
{

	public class SchedulingSettings : ISchedulingSettings
	{
		public bool StartOnACPowerOnly { get; set; }
		public bool PauseIfACPowerLost { get; set; }
		/// <summary>
		/// Both default to true; the power options default to false.
		/// </summary>
		public bool RunMissedTasks { get; set; } = true;
		public bool WakePCToStartTasks { get; set; } = true;
	}
}

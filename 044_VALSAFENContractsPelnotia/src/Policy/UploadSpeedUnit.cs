namespace VALSAFEN.Contracts.Pelnotia.Policy
{
	/// <summary>
	/// Kbit is zero, so an unset unit reads as Kbit.
	/// </summary>
	public enum UploadSpeedUnit
	{
		Kbit,
		Mbit
	}
}

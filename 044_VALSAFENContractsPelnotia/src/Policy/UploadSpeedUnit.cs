namespace VALSAFEN.Contracts.Pelnotia.Policy
{
	/// <summary>
	/// Kbit is zero, so an unset unit reads as Kbit.
	/// </summary>
	public enum UploadSpeedUnit
	{
		Kbit,
		Mbit,

		// The client's names for members above (not on the wire).
		[System.Xml.Serialization.XmlIgnore] Kilobytes = Kbit,
		[System.Xml.Serialization.XmlIgnore] Megabytes = Mbit
	}
}

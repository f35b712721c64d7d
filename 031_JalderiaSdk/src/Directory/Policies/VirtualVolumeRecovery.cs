namespace Jalderia.Sdk.Directory.Policies
{
	public sealed class VirtualVolumeRecovery
	{
		/// <summary>Initializes a new instance of the <see cref="VirtualVolumeRecovery"/> class.</summary>
		/// <param name="sourceVolume">The volume to recover.</param>
		public VirtualVolumeRecovery(string sourceVolume)
		{
			SourceVolume = sourceVolume;
		}

		public string SourceVolume { get; set; }

		/// <summary>
		/// Null until assigned; the constructor sets only the source.
		/// </summary>
		public string[] DestinationVolumes { get; set; }
	}
}

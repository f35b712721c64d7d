/*
 * Returns an array of image stream settings with a result code, both serialized as data members
 * under a fixed contract namespace.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.ImageStream
{
	[DataContract(Namespace = "datavault.example")]
	public class GetImageStreamSettingsResponse
	{
		[DataMember]
		public ImageStreamSettings[] ImageStreamSettings
		{
			get;
			set;
		}

		[DataMember]
		public GetImageStreamSettingsResult ResultCode
		{
			get;
			set;
		}
	}
}

/*
 * Holds one file's name, status, size and progress as a serializable data contract.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.EmailRelay
{
	[DataContract]
	public class FileState
	{
		public string Name
		{
			get;
			set;
		}

		public string Status
		{
			get;
			set;
		}

		public long Size
		{
			get;
			set;
		}

		public long Progress
		{
			get;
			set;
		}
	}
}

using System;

namespace Jalderia.Base
{
	// This class stores infomation about VM Backup scenario parameters 
	[Serializable]
	public class VMBackupScenarioParams
	{
		// volume data size to be read
		public long diskVolumeDataSize;
		// total read count
		public long readCount;
		// metadata index data size
		public long indexDataSize;
	}
}

/*
 * A backupset file whose path is a generated delta and which keeps the data unit passed as its
 * baseline. DeltaHelper passes the modified unit there, and Guard rejects a null one.
 */
using System;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.Backup;
using DorbeVex.Common;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Backup;

namespace DorbeVex.ObraLio
{
	public class DeltaFile : BackupsetFile 
	{
		DataUnit baseline;

		public DeltaFile(string path, DataUnit baseline)
			: base(path)
		{
			Guard.AgainstNull(baseline, "baseline");

			this.Baseline = baseline;
		}

		public DataUnit Baseline
		{
			get { return this.baseline; }
			private set { this.baseline = value; }
		}
	}
}

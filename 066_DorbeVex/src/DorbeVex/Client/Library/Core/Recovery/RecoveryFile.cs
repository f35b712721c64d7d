namespace DorbeVex.Client.Library.Core.Recovery
{
	using System;
	using System.Linq;
	using VALSAFEN.Client.Core;
	using VALSAFEN.Client.Core.DB;
	using VALSAFEN.Client.Core.Domain;
	using VALSAFEN.Client.Core.Engines.Domain;
	using VALSAFEN.SharedEverywhere;

	/// <summary>
	/// file
	/// </summary>
	/// <seealso cref="VALSAFEN.Client.Core.Domain.TerminalDataUnit" />
	public class RecoveryFile : TerminalDataUnit
	{
		/// <summary>
		/// number of file versions
		/// </summary>
		private readonly int versionsCount;

		/// <summary>
		/// cached copy
		/// </summary>
		private DataUnitVersion[] versions;

		/// <summary>
		/// the current file version
		/// </summary>
		private DataUnitVersion currentVersion;

		/// <summary>
		/// the original name of the file
		/// </summary>
		private readonly string originalName;

		/// <summary>
		/// Initializes a new instance of the <see cref="RecoveryFile" /> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="currentVersion">The current version.</param>
		/// <param name="isChecked">if set to <c>true</c> [is checked].</param>
		/// <param name="versionsCount">The versions count.</param>
		/// <param name="originalName">Name of the original.</param>
		/// <exception cref="System.ArgumentNullException"></exception>
		public RecoveryFile(
			[NotEmpty] string name,
			DataUnitVersion currentVersion,
			bool? isChecked = null,
			int versionsCount = 1,
			string originalName = null)
			: base(name)
		{
			// A version is required and versionsCount must be at least 1; a null isChecked counts
			// as false.
			this.currentVersion = Guard.AgainstNull(currentVersion, LogMessages.Library_RecoveryFile_Constructor_CurrentVersion);
			this.versionsCount = Guard.AgainstLess(versionsCount, 1, nameof(versionsCount));
			this.isChecked = isChecked.GetValueOrDefault();
			this.originalName = originalName;
		}

		/// <summary>
		/// Gets or sets the current version. This is the version that will be shown to the user.
		/// </summary>
		public override DataUnitVersion CurrentVersion
		{
			get
			{
				return this.currentVersion;
			}

			set
			{
				if (value == null)
				{
					throw new ArgumentNullException(LogMessages.Library_RecoveryFile_CurrentVersion_Set);
				}

				// Versions()[0] may query the database. The expression reduces to the new size
				// minus the previously selected size: selecting 100 over 300 adds -200 to every
				// ancestor.
				var oldSize = this.Versions()[0].Size;
				var newSize = this.currentVersion.Size;
				this.currentVersion = value;
				// The assignment must come first, because the delta reads currentVersion.Size
				// after the change.
				this.UpdateDeltaSizes(this.Parent(), this.currentVersion.Size - oldSize - (newSize - oldSize));
			}
		}

		/// <summary>
		/// Updates the delta sizes.
		/// </summary>
		/// <param name="dataUnit">The container.</param>
		/// <param name="value">The value.</param>
		private void UpdateDeltaSizes(ContainerDataUnit dataUnit, long value)
		{
			var probe = dataUnit;
			while (probe != null)
			{
				// Every ancestor up to the root gets the delta, since each container's Size adds
				// DeltaSize. A parent that is not a ContainerDataUnit fails the cast.
				probe.DeltaSize += value;
				probe = (ContainerDataUnit)probe.Parent();
			}
		}

		/// <summary>
		/// Gets or sets last modification time for this DataUnit in the source.
		/// </summary>
		public override DateTime ModificationTime => this.currentVersion.DateTime;

		/// <summary>
		/// Get all this data unit versions.
		/// </summary>
		/// <returns>
		/// DataVersion array with this data unit versions.
		/// </returns>
		public override DataUnitVersion[] Versions()
		{
			if (this.versions == null)
			{
				// Single-version or unparented files skip the query and hold only the current
				// version. Otherwise rows are looked up by OriginalName, so renamed files still
				// match, and the result is cached.
				if (this.versionsCount == 1 || this.parent == null)
				{
					this.versions = new DataUnitVersion[1];
					this.versions[0] = this.currentVersion;
				}
				else
				{
					this.versions =
						DB.Recover().ExecuteReader(RecoveryFilter.SqlLoadFileVersions, new object[]
						{
							this.OriginalName,
							this.parent.ID
						}).Select(c => new DataUnitVersion((string)c["vlistpk"], (string)c["deltapk"], Convert.ToDateTime(c["fileDate"]), ((long)c["fileSize"]).KB()))
							.ToArray();
				}
			}

			return this.versions;
		}

		/// <summary>
		/// Gets number of this DataUnit versions in the source.
		/// </summary>
		public override int VersionsCount => this.versionsCount;

		/// <summary>
		/// Gets File size.
		/// </summary>
		/// <value>
		/// Size in bytes. An empty file is reported as 1024.
		/// </value>
		public override long Size => this.currentVersion.Size == 0 ? 1024L : this.currentVersion.Size;

		/// <summary>
		/// Check that data unit exists.
		/// </summary>
		/// <returns>
		/// Return true if data unit exists and false otherwise.
		/// </returns>
		public override bool Exists()
		{
			return true;
		}

		/// <summary>
		/// Gets the original name of the file.
		/// </summary>
		public string OriginalName => this.originalName ?? this.Name;

		/// <summary>
		/// Gets file attributes.
		/// </summary>
		/// <returns>
		/// This folder attributes as a System.IO.FileAttributes.
		/// </returns>
		/// <exception cref="System.NotSupportedException"></exception>
		public override System.IO.FileAttributes FileAttributes
		{
			get
			{
				// Attributes are not available for recovered files; reading this always throws.
				throw new NotSupportedException();
			}
		}
	}
}

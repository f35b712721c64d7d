/*
 * Holds an ordered list of recovery commands and derives read-only views from it: the source and
 * target disk numbers, the volumes grouped by target disk, and a validity flag. Commands enter
 * only through AddCommand, which rejects null. Every view is recomputed from the list on each
 * access, so nothing is cached and later additions show up at once. Two schemes are equal when
 * their commands match one for one in the same order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Jalderia.Common;

namespace Jalderia.ObjectModel.Physical.Recovery
{
	[Serializable]
	public sealed class RecoveryScheme : IEnumerable<RecoveryCommand>
	{
		/// <summary>
		/// Insertion order is kept and matters to Equals.
		/// </summary>
		private readonly List<RecoveryCommand> commands = new List<RecoveryCommand>();
		public IEnumerable<uint> SourceDynamicDiskNumbers
		{
			get { return GetSourceDiskNumbers(@dynamic: true); }
		}

		public IEnumerable<uint> SourcePhysicalDiskNumbers
		{
			get { return GetSourceDiskNumbers(@dynamic: false); }
		}

		public IEnumerable<uint> TargetDynamicDiskNumbers
		{
			get { return GetTargetDiskNumbers(@dynamic: true); }
		}

		public IEnumerable<uint> TargetPhysicalDiskNumbers
		{
			get { return GetTargetDiskNumbers(@dynamic: false); }
		}

		/// <summary>
		/// Groups the volumes of CopyData and InformIncorrectTarget commands by target disk.
		/// Example: two CopyData commands aimed at the same disk give one key holding two volumes.
		/// Grouping depends on how TargetDiskInfo defines equality.
		/// </summary>
		public IDictionary<TargetDiskInfo, IEnumerable<JalderiaMetaItemInfo>> Targets
		{
			get
			{
				Dictionary<TargetDiskInfo, IEnumerable<JalderiaMetaItemInfo>> dictionary = new Dictionary<TargetDiskInfo, IEnumerable<JalderiaMetaItemInfo>>();
				var source = commands.Where((RecoveryCommand command) => RecoveryCommandType.CopyData == command.Type || RecoveryCommandType.InformIncorrectTarget == command.Type);
				foreach (RecoveryCommand item in source)
				{
					TargetDiskInfo targetDiskInfo;
					IEnumerable<JalderiaMetaItemInfo> enumerable;
					switch (item.Type)
					{
						case RecoveryCommandType.InformIncorrectTarget:
							{
								var informIncorrectTargetCommand = (InformIncorrectTargetCommand)item;
								targetDiskInfo = informIncorrectTargetCommand.IncorrectTargetInfo.TargetDisk;
								enumerable = informIncorrectTargetCommand.IncorrectTargetInfo.Volumes;
								break;
							}
						case RecoveryCommandType.CopyData:
							{
								var copyDataCommand = (CopyDataCommand)item;
								targetDiskInfo = copyDataCommand.CopyDataInfo.TargetDisk;
								enumerable = new[] { copyDataCommand.CopyDataInfo.Volume };
								break;
							}
						default:
							continue;
					}
					if (!dictionary.ContainsKey(targetDiskInfo))
					{
						dictionary.Add(targetDiskInfo, Enumerable.Empty<JalderiaMetaItemInfo>());
					}
					// Copies the list gathered so far and appends to the copy, so each key ends up
					// holding a List.
					List<JalderiaMetaItemInfo> list = dictionary[targetDiskInfo].ToList();
					list.AddRange(enumerable);
					dictionary[targetDiskInfo] = list;
				}
				return dictionary;
			}
		}

		public bool Valid
		{
			get
			{
				// Any incorrect-target or unmapped-source command makes the scheme invalid. An
				// empty scheme is valid.
				return !commands.Any((RecoveryCommand command) => RecoveryCommandType.InformIncorrectTarget == command.Type || RecoveryCommandType.InformUnmappedSource == command.Type);
			}
		}

		public bool ContainsUnmappedSourceDisks
		{
			get
			{
				return this.Any((RecoveryCommand command) => RecoveryCommandType.InformUnmappedSource == command.Type);
			}
		}

		public void AddCommand(RecoveryCommand command)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}
			commands.Add(command);
		}

		/// <summary>
		/// Adds the commands one at a time. A null element throws after the earlier ones have been
		/// added, and a null sequence throws when the loop starts.
		/// </summary>
		public void AddCommands(IEnumerable<RecoveryCommand> commands)
		{
			foreach (RecoveryCommand command in commands)
			{
				AddCommand(command);
			}
		}

		public override bool Equals(object obj)
		{
			RecoveryScheme recoveryScheme = obj as RecoveryScheme;
			if (object.ReferenceEquals(recoveryScheme, null))
			{
				return false;
			}
			if (object.ReferenceEquals(this, recoveryScheme))
			{
				return true;
			}
			// Comparison is order-sensitive and goes element by element through
			// RecoveryCommandComparer.
			return commands.SequenceEqual(recoveryScheme.commands, new RecoveryCommandComparer());
		}

		public IEnumerator<RecoveryCommand> GetEnumerator()
		{
			return commands.GetEnumerator();
		}

		/// <summary>
		/// The hash comes from object identity, not from the commands.
		/// </summary>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public override string ToString()
		{
			// The braces are passed in as arguments {0} and {1} so that the format string needs no
			// escaped braces. Only physical disk numbers are listed. Example: {"SourceDisks":[0,
			// 1], "TargetDisks":[2], "Valid":"True", "Commands":[...]}.
			return string.Format("{0}\"SourceDisks\":[{2}], \"TargetDisks\":[{3}], \"Valid\":\"{4}\", \"Commands\":[{5}]{1}", new object[6]
			{
				"{",
				"}",
				string.Join(", ", from num in SourcePhysicalDiskNumbers
					select num.ToString()),
				string.Join(", ", from num in TargetPhysicalDiskNumbers
					select num.ToString()),
				Valid,
				string.Join(", ", from com in commands
					select com.ToString())
			});
		}

		/// <summary>
		/// Source disks come only from layout and CopyData commands. With dynamic=true, only
		/// dynamic disk numbers are kept. With dynamic=false, a physical disk adds its own number
		/// and a dynamic disk adds its underlying physical disks. Example: dynamic disk 5 spanning
		/// physical disks 1 and 2 gives {5} or {1, 2}. The HashSet removes duplicates.
		/// </summary>
		private IEnumerable<uint> GetSourceDiskNumbers(bool @dynamic)
		{
			HashSet<uint> hashSet = new HashSet<uint>();
			foreach (RecoveryCommand command in commands)
			{
				BaseDiskInfo baseDiskInfo = null;
				switch (command.Type)
				{
					case RecoveryCommandType.CopyLayoutMetadata:
					case RecoveryCommandType.CopyWholeLayout:
						baseDiskInfo = ((CopyLayoutCommand)command).CopyLayoutInfo.SourceDisk;
						break;
					case RecoveryCommandType.CopyData:
						baseDiskInfo = ((CopyDataCommand)command).CopyDataInfo.SourceDisk;
						break;
				}
				if (baseDiskInfo == null)
				{
					continue;
				}
				if (@dynamic && baseDiskInfo is DynamicDiskInfo)
				{
					hashSet.Add(baseDiskInfo.Number);
				}
				else if (!@dynamic)
				{
					if (baseDiskInfo is PhysicalDiskInfo)
					{
						hashSet.Add(baseDiskInfo.Number);
						continue;
					}
					// A disk that is neither physical nor dynamic makes this cast throw
					// InvalidCastException.
					foreach (uint physicalDiskNumber in ((DynamicDiskInfo)baseDiskInfo).PhysicalDiskNumbers)
					{
						hashSet.Add(physicalDiskNumber);
					}
				}
			}
			return hashSet;
		}

		/// <summary>
		/// Works the same way as GetSourceDiskNumbers, but CreatePartition commands also name a
		/// target disk.
		/// </summary>
		private IEnumerable<uint> GetTargetDiskNumbers(bool @dynamic)
		{
			HashSet<uint> hashSet = new HashSet<uint>();
			foreach (RecoveryCommand command in commands)
			{
				TargetDiskInfo targetDiskInfo = null;
				switch (command.Type)
				{
					case RecoveryCommandType.CopyLayoutMetadata:
					case RecoveryCommandType.CopyWholeLayout:
						targetDiskInfo = ((CopyLayoutCommand)command).CopyLayoutInfo.TargetDisk;
						break;
					case RecoveryCommandType.CreatePartition:
						targetDiskInfo = ((CreatePartitionCommand)command).CreatePartitionInfo.TargetDisk;
						break;
					case RecoveryCommandType.CopyData:
						targetDiskInfo = ((CopyDataCommand)command).CopyDataInfo.TargetDisk;
						break;
				}
				if (targetDiskInfo == null)
				{
					continue;
				}
				if (@dynamic && targetDiskInfo is DynamicTargetDiskInfo)
				{
					hashSet.Add(targetDiskInfo.Number);
				}
				else if (!@dynamic)
				{
					if (targetDiskInfo is PhysicalTargetDiskInfo)
					{
						hashSet.Add(targetDiskInfo.Number);
						continue;
					}
					foreach (uint physicalDisk in ((DynamicTargetDiskInfo)targetDiskInfo).PhysicalDisks)
					{
						hashSet.Add(physicalDisk);
					}
				}
			}
			return hashSet;
		}
	}
}

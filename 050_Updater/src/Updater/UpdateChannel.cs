using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

using Microsoft.Win32;

using Updater.Shared;

using VALSAFEN.SharedEverywhere.Filtering;

namespace Updater
{
	/// <summary>
	/// One product's update channel: the description <c>&lt;ProductName&gt;.xml</c> under the channel's base URI
	/// (http, https or a local folder as file:), and the choice of the release that applies to this machine and
	/// account.
	/// </summary>
	public class UpdateChannel
	{
		public UpdateChannel(Uri descriptionUri, UpdateChannelDescription description)
		{
			DescriptionUri = descriptionUri;
			Description = description;
		}

		public Uri DescriptionUri { get; }

		public UpdateChannelDescription Description { get; }

		public static Uri GetDescriptionUri(Uri baseUri, string productName)
		{
			return new Uri(baseUri, productName + ".xml");
		}

		public static UpdateChannel Load(Uri baseUri, string productName)
		{
			var descriptionUri = GetDescriptionUri(baseUri, productName);
			using (var response = WebRequest.Create(descriptionUri).GetResponse())
			using (var stream = response.GetResponseStream())
			{
				var serializer = new XmlSerializer(typeof(UpdateChannelDescription));
				return new UpdateChannel(descriptionUri, (UpdateChannelDescription)serializer.Deserialize(stream));
			}
		}

		/// <summary>
		/// A release's package address, relative to the channel description unless it is absolute.
		/// </summary>
		public Uri GetPackageUri(VersionDescription version)
		{
			return new Uri(DescriptionUri, version.UpdateUrl);
		}

		/// <summary>
		/// Picks the newest release above the installed product version (or exactly the target version, when one is
		/// asked for) that passes every gate. When releases are newer but none passes, the newest one is reported
		/// as blocked by the first gate it failed.
		/// </summary>
		public UpdateResolution Resolve(UpdaterUpdateCommand command, MachineFacts machine)
		{
			Version installed = command.InstalledProductVersion;
			Version target = command.TargetVersion;

			var candidates = (Description?.Descriptions ?? new List<VersionDescription>())
				.Select(d => new { Description = d, Version = ParseVersion(d.ProductVersion) })
				.Where(c => c.Version != null)
				.Where(c => target != null ? c.Version == target : (installed == null || c.Version > installed))
				.OrderByDescending(c => c.Version)
				.ToList();

			GateBlock firstBlock = null;
			VersionDescription firstBlocked = null;
			foreach (var candidate in candidates)
			{
				var block = FindGateBlock(candidate.Description, command, machine);
				if (block == null)
				{
					return UpdateResolution.Eligible(candidate.Description);
				}

				if (firstBlock == null)
				{
					firstBlock = block;
					firstBlocked = candidate.Description;
				}
			}

			return firstBlock == null ? UpdateResolution.UpToDate() : UpdateResolution.Blocked(firstBlocked, firstBlock);
		}

		/// <summary>
		/// The gates in <see cref="UpdateGate"/> order; null when the release applies.
		/// </summary>
		public static GateBlock FindGateBlock(VersionDescription version, UpdaterUpdateCommand command, MachineFacts machine)
		{
			if (!string.IsNullOrEmpty(version.BuildType) &&
				!string.Equals(version.BuildType, command.BuildType, StringComparison.OrdinalIgnoreCase))
			{
				return new GateBlock(UpdateGate.BuildType, $"Build type '{command.BuildType}' is not '{version.BuildType}'", notOffered: true);
			}

			if (version.UpdateTypes != null && version.UpdateTypes.Count > 0 &&
				!version.UpdateTypes.Any(t => IsUpdateTypeFor(t, command)))
			{
				return new GateBlock(UpdateGate.ClientVersionRange, $"Client version {(Version)command.InstalledClientVersion} is outside the release's ranges");
			}

			var hostOS = version.HostOS;
			if (hostOS != null)
			{
				if (!InRange(machine.OSVersion, ParseVersion(hostOS.MinVersion), ParseVersion(hostOS.MaxVersion)) ||
					!IsPlatformCompatible(hostOS.Platform, machine.Platform) ||
					(hostOS.CompatibleBitDepth != 0 && (hostOS.CompatibleBitDepth & machine.BitDepth) == 0))
				{
					return new GateBlock(UpdateGate.HostOS, $"Host {machine.Platform} {machine.OSVersion} {machine.BitDepth} is not compatible");
				}
			}

			var dotNet = version.DotNetPlatform;
			if (dotNet != null &&
				((dotNet.MinVersion != 0 && machine.DotNetRelease < dotNet.MinVersion) ||
				 (dotNet.MaxVersion != 0 && machine.DotNetRelease > dotNet.MaxVersion)))
			{
				return new GateBlock(UpdateGate.DotNet, $".NET release {machine.DotNetRelease} is not within {dotNet.MinVersion}-{dotNet.MaxVersion}");
			}

			if (version.UpdateGroups != null && version.UpdateGroups.Count > 0)
			{
				// The account needs one group that admits it; otherwise the first group's refusal is reported.
				GateBlock groupBlock = null;
				foreach (var group in version.UpdateGroups)
				{
					var block = FindGroupBlock(group, command, machine);
					if (block == null)
					{
						return null;
					}

					groupBlock = groupBlock ?? block;
				}

				return groupBlock;
			}

			return null;
		}

		private static GateBlock FindGroupBlock(VersionDescription.UpdateGroupPrerequisite group, UpdaterUpdateCommand command, MachineFacts machine)
		{
			var entity = group.EntityID;
			if (entity != null && entity.Entities != null && entity.Entities.Count > 0)
			{
				var listed = entity.Entities.Any(e => string.Equals(e?.Trim(), command.EntityId.ToString(), StringComparison.OrdinalIgnoreCase));
				if (listed == (entity.Compatibility == VersionDescription.Compatibilities.Incompatible))
				{
					return new GateBlock(UpdateGate.Entity, $"Entity {command.EntityId} is not admitted");
				}
			}

			if (!string.IsNullOrEmpty(group.AccountNameMask) &&
				!new WildcardMatcher(group.AccountNameMask).IsMatch(command.AccountName ?? string.Empty))
			{
				return new GateBlock(UpdateGate.AccountNameMask, $"Account name does not match '{group.AccountNameMask}'");
			}

			var hashcode = group.AccountNameHashcode;
			if (hashcode != null)
			{
				var accountHashcode = GetAccountNameHashcode(command.AccountName);
				if (accountHashcode < hashcode.MinHashcode || accountHashcode > hashcode.MaxHashcode)
				{
					return new GateBlock(UpdateGate.AccountNameHashcode, $"Account hashcode {accountHashcode} is outside {hashcode.MinHashcode}-{hashcode.MaxHashcode}");
				}
			}

			if (group.AvailableFrom > machine.Now)
			{
				return new GateBlock(UpdateGate.AvailableFrom, "Not available yet", group.AvailableFrom);
			}

			return null;
		}

		private static bool IsUpdateTypeFor(VersionDescription.UpdateTypePrerequisite updateType, UpdaterUpdateCommand command)
		{
			if (!string.IsNullOrEmpty(command.UpdateType) &&
				!string.Equals(updateType.UpdateType.ToString(), command.UpdateType, StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}

			var range = updateType.InstalledClientVersion;
			return range == null || InRange(command.InstalledClientVersion, ParseVersion(range.MinVersion), ParseVersion(range.MaxVersion));
		}

		private static bool IsPlatformCompatible(VersionDescription.HostOSPrerequisite.PlatformPrerequisite platform, PlatformID current)
		{
			if (platform == null || platform.Platforms == null || platform.Platforms.Count == 0 ||
				platform.Compatibility == VersionDescription.Compatibilities.None)
			{
				return true;
			}

			var listed = platform.Platforms.Contains(current);
			return platform.Compatibility == VersionDescription.Compatibilities.Compatible ? listed : !listed;
		}

		/// <summary>
		/// Both bounds are inclusive; a missing bound does not limit.
		/// </summary>
		public static bool InRange(Version value, Version min, Version max)
		{
			if (value == null)
			{
				return min == null && max == null;
			}

			return (min == null || value >= min) && (max == null || value <= max);
		}

		public static Version ParseVersion(string text)
		{
			return Version.TryParse(text?.Trim(), out var version) ? version : null;
		}

		/// <summary>
		/// A rollout bucket from 0 to int.MaxValue that stays the same for an account on every machine and runtime
		/// (the bounds <see cref="VALSAFEN.SharedEverywhere.Exstensions.UpdateChannelExt.Generate"/> produces).
		/// </summary>
		public static int GetAccountNameHashcode(string accountName)
		{
			using (var md5 = MD5.Create())
			{
				var hash = md5.ComputeHash(Encoding.UTF8.GetBytes((accountName ?? string.Empty).ToLowerInvariant()));
				return BitConverter.ToInt32(hash, 0) & int.MaxValue;
			}
		}
	}

	/// <summary>
	/// What the gates read from the machine.
	/// </summary>
	public class MachineFacts
	{
		public Version OSVersion { get; set; }

		public PlatformID Platform { get; set; }

		public VersionDescription.HostOSPrerequisite.CompatibleBitDepths BitDepth { get; set; }

		/// <summary>The .NET Framework 4.x release number; 0 when the registry does not name one.</summary>
		public int DotNetRelease { get; set; }

		public DateTime Now { get; set; }

		public static MachineFacts Current()
		{
			return new MachineFacts
			{
				OSVersion = Environment.OSVersion.Version,
				Platform = Environment.OSVersion.Platform,
				BitDepth = Environment.Is64BitOperatingSystem
					? VersionDescription.HostOSPrerequisite.CompatibleBitDepths.x64
					: VersionDescription.HostOSPrerequisite.CompatibleBitDepths.x86,
				DotNetRelease = ReadDotNetRelease(),
				Now = DateTime.Now
			};
		}

		private static int ReadDotNetRelease()
		{
			try
			{
				using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"))
				{
					return key?.GetValue("Release") is int release ? release : 0;
				}
			}
			catch (Exception)
			{
				return 0;
			}
		}
	}
}

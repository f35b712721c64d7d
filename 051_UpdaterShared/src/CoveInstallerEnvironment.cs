using System;
using System.Collections.Generic;
using System.Linq;

namespace Updater.Shared
{
	/// <summary>
	/// The place where Cove's installer finds the machine's own identity, so that nothing re-prompts for it.
	/// </summary>
	public static class CoveInstallerEnvironment
	{
		/// <summary>
		/// The prefix the installer reads these variables under.
		/// </summary>
		public const string VariablePrefix = "COVE_";

		public const string DeviceNameVariable = "COVE_DEVICE_NAME";
		public const string InstallationKeyVariable = "COVE_INSTALLATION_KEY";
		public const string EncryptionKeyVariable = "COVE_ENCRYPTION_KEY";

		/// <summary>
		/// Publishes the identity for the upgrade that is about to run, so the installer can read it and fall
		/// through the interactive dialog.
		/// </summary>
		/// <param name="deviceName">The device name the client stores in its settings.</param>
		/// <param name="installationKey">The installation key the client stores in its settings.</param>
		/// <param name="encryptionKey">The encryption key — optional, it is only published when it is not empty.</param>
		/// <param name="additionalVariables">
		/// Any further variable the client already knows, each carrying the <see cref="VariablePrefix"/>
		/// prefix. Names that do not carry the prefix are refused.
		/// </param>
		/// <param name="publishedNames">The names that were actually set.</param>
		/// <param name="refusalReason">Why nothing was published, when the return value is <c>false</c>.</param>
		/// <returns>
		/// <c>false</c> when the identity is incomplete or invalid.
		/// </returns>
		/// <remarks>
		/// Variables are set for this process only, so an installer started as its child inherits them through the
		/// environment block and nothing outlives the process.
		/// </remarks>
		public static bool TryPublish(
			string deviceName,
			string installationKey,
			string encryptionKey,
			IEnumerable<KeyValuePair<string, string>> additionalVariables,
			out IReadOnlyCollection<string> publishedNames,
			out string refusalReason)
		{
			// Left empty rather than null, so a caller that enumerates the names on a refusal
			// finds none.
			publishedNames = new string[0];
			refusalReason = null;

			// Case-insensitive keys, so an additional variable that differs from a built-in name
			// only by case replaces it instead of setting a second copy.
			var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

			// Both checks run before anything is set, so a refusal never leaves part of the
			// identity published.
			if (string.IsNullOrEmpty(deviceName))
			{
				refusalReason = "Device name is missing.";
				return false;
			}

			if (string.IsNullOrEmpty(installationKey))
			{
				refusalReason = "Installation key is missing.";
				return false;
			}

			values[DeviceNameVariable] = deviceName;
			values[InstallationKeyVariable] = installationKey;
			// An empty encryption key is left unset rather than published as an empty value.
			if (!string.IsNullOrEmpty(encryptionKey))
				values[EncryptionKeyVariable] = encryptionKey;

			// A null sequence is treated as empty, so the built-in identity alone is published.
			foreach (var variable in additionalVariables ?? Enumerable.Empty<KeyValuePair<string, string>>())
			{
				// The first bad entry refuses the whole call; nothing from earlier entries has
				// been set yet.
				if (string.IsNullOrEmpty(variable.Key) ||
					!variable.Key.StartsWith(VariablePrefix, StringComparison.OrdinalIgnoreCase))
				{
					refusalReason = "Variable name '" + variable.Key + "' does not carry the '" + VariablePrefix +
						"' prefix.";
					return false;
				}

				if (string.IsNullOrEmpty(variable.Value))
				{
					refusalReason = "Variable '" + variable.Key + "' has no value.";
					return false;
				}

				// A later duplicate name overwrites an earlier value, including one of the three
				// built-in variables.
				values[variable.Key] = variable.Value;
			}

			// Setting only starts once every value is validated, so publishing is all or nothing
			// for the refusals above.
			foreach (var variable in values)
				Environment.SetEnvironmentVariable(variable.Key, variable.Value, EnvironmentVariableTarget.Process);

			// The names as stored, which is what Clear expects back once the installer has exited.
			publishedNames = values.Keys.ToArray();
			return true;
		}

		/// <summary>
		/// Removes the names that were published, once their installer has gone.
		/// </summary>
		public static void Clear(IEnumerable<string> names)
		{
			// Null or empty names are skipped; setting a process variable to null removes it.
			foreach (var name in names ?? Enumerable.Empty<string>())
			{
				if (!string.IsNullOrEmpty(name))
					Environment.SetEnvironmentVariable(name, null, EnvironmentVariableTarget.Process);
			}
		}
	}
}

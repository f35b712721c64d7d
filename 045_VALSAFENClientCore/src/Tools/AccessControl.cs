/*
 * Grants a well-known Windows account full control over a file or folder by editing its DACL and
 * writing it back to disk. For a file, an allow rule is added only when no explicit rule already
 * gives that SID exactly FullControl, and any failure is logged rather than thrown. For a folder,
 * the DACL is first put in canonical order on disk, the SID's rules are replaced, the result is
 * saved and then canonicalized again; errors there reach the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Security.AccessControl;
using System.Security.Principal;
using Operations.Logger;

namespace VALSAFEN.Client.Core.Tools
{
	/// <summary>
	/// Modifies The Access Control Security
	/// </summary>
	public static class AccessControl
	{
		/// <summary>
		/// Created on first use by Log, as a file logger in the temp folder.
		/// </summary>
		private static ILog log;
		private const string logFileName = "AccessControl";
		private static ILog Log
		{
			get
			{
				return log ?? (log = new FileLogger(Path.GetTempPath(), logFileName));
			}
		}

		public static void SetFullAccessToFile(string filePath, WellKnownSidType sid)
		{
			if (string.IsNullOrEmpty(filePath))
				throw new ArgumentNullException("filePath");
			try
			{
				var sSecurity = File.GetAccessControl(filePath);
				// A null domain SID is accepted only for well-known SIDs that are not
				// domain-relative; other kinds throw here and end up in the catch below.
				var sidObj = new SecurityIdentifier(sid, null);

				var accessAlreadyAllowed = false;
				// Explicit rules only, with identities resolved as SecurityIdentifier so they
				// compare directly against sidObj.
				var userRules = sSecurity.GetAccessRules(true, false, typeof(SecurityIdentifier));
				foreach (AuthorizationRule rule in userRules)
				{
					var fileRule = rule as FileSystemAccessRule;
					if (fileRule != null)
						accessAlreadyAllowed = ((rule.IdentityReference) == sidObj) && (fileRule.FileSystemRights == FileSystemRights.FullControl);
					if (accessAlreadyAllowed)
						break;
				}

				if (!accessAlreadyAllowed)
				{
					var allowFullControl = new FileSystemAccessRule(sidObj, FileSystemRights.FullControl, AccessControlType.Allow);

					sSecurity.AddAccessRule(allowFullControl);
					File.SetAccessControl(filePath, sSecurity);
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex, "Cannot change file permissions: [{0}]", filePath);
			}
		}

		public static bool SetFullAccessToFolder(string folder, WellKnownSidType sid)
		{
			// The managed rule-editing calls below refuse a non-canonical DACL, so the order is
			// fixed on disk before it is read.
			CanonicalizeDacl(folder);
			var sidObj = new SecurityIdentifier(sid, null);

			// Define a Security Descriptor
			var directoryInfo = new DirectoryInfo(folder);
			var security = directoryInfo.GetAccessControl(AccessControlSections.Access);

			bool modified;
			var fsAccessRule = new FileSystemAccessRule(sidObj, FileSystemRights.FullControl, InheritanceFlags.None, PropagationFlags.NoPropagateInherit, AccessControlType.Allow);

			// Set replaces every allow rule this SID has with one full-control rule that covers
			// the folder itself only; if nothing changed, the method returns false without saving.
			security.ModifyAccessRule(AccessControlModification.Set, fsAccessRule, out modified);
			if (!modified)
				return false;

			// InheritOnly with both inheritance flags makes this rule reach subfolders and files
			// without applying to the folder a second time.
			var inheritedFsAccessRule = new FileSystemAccessRule(sidObj, FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly, AccessControlType.Allow);
			security.ModifyAccessRule(AccessControlModification.Add, inheritedFsAccessRule, out modified);
			if (!modified)
				return false;
			// Set the new access settings.
			directoryInfo.SetAccessControl(security);
			CanonicalizeDacl(folder);
			return true;
		}

		private static void CanonicalizeDacl(string folder)
		{
			var di = new DirectoryInfo(folder);
			var security = di.GetAccessControl(AccessControlSections.Access);
			CanonicalizeDacl(security);
			di.SetAccessControl(security);
		}

		private static void CanonicalizeDacl(NativeObjectSecurity objectSecurity)
		{
			if (objectSecurity == null)
				throw new ArgumentNullException("objectSecurity");

			if (objectSecurity.AreAccessRulesCanonical)
				return;
			Log.Info("Access Rules are not Canonical");
			var rawSd = new RawSecurityDescriptor(objectSecurity.GetSecurityDescriptorSddlForm(AccessControlSections.Access));

			var deniedAces = new List<CommonAce>();
			var deniedObjectAces = new List<CommonAce>();
			var inheritedAces = new List<CommonAce>();
			var allowedAces = new List<CommonAce>();
			var allowedObjectAces = new List<CommonAce>();

			CommonAce currentAce;
			var enumerator = rawSd.DiscretionaryAcl.GetEnumerator();
			while (enumerator.MoveNext())
			{
				currentAce = (CommonAce)enumerator.Current;
				if ((currentAce.AceFlags & AceFlags.Inherited) == AceFlags.Inherited)
				{
					inheritedAces.Add(currentAce);
					continue;
				}
				switch (currentAce.AceType)
				{
					case AceType.AccessDenied:
						deniedAces.Add(currentAce);
						break;
					case AceType.AccessDeniedObject:
						deniedObjectAces.Add(currentAce);
						break;
					case AceType.AccessAllowed:
						allowedAces.Add(currentAce);
						break;
					case AceType.AccessAllowedObject:
						allowedObjectAces.Add(currentAce);
						break;
				}
			}
			var aceIndex = 0;
			var newDacl = new RawAcl(rawSd.DiscretionaryAcl.Revision, rawSd.DiscretionaryAcl.Count);
			deniedAces.ForEach(x => newDacl.InsertAce(aceIndex++, x));
			deniedObjectAces.ForEach(x => newDacl.InsertAce(aceIndex++, x));
			allowedAces.ForEach(x => newDacl.InsertAce(aceIndex++, x));
			allowedObjectAces.ForEach(x => newDacl.InsertAce(aceIndex++, x));
			inheritedAces.ForEach(x => newDacl.InsertAce(aceIndex++, x));
			// Entries of any type other than the four above are not copied, so a count mismatch
			// means the rebuild would drop them, and the DACL is left as it was.
			if (aceIndex != rawSd.DiscretionaryAcl.Count)
			{
				Log.Error("The DACL cannot be canonicalized since it would potentially result in a loss of information");
				return;
			}
			rawSd.DiscretionaryAcl = newDacl;
			objectSecurity.SetSecurityDescriptorSddlForm(rawSd.GetSddlForm(AccessControlSections.Access), AccessControlSections.Access);
		}
	}
}

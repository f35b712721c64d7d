using System;
using System.Collections.Generic;
using System.Text;
using Jalderia.Base.Licensing;

namespace Jalderia.Base.Licensing
{
	/// <summary>
	/// One rejection record per license matter; SetRejectionReason updates the existing record
	/// instead of adding a duplicate.
	/// </summary>
	[Serializable]
	public class LicenseRejectionInfo
	{
		/// <summary>
		/// Gets or sets the license matter.
		/// </summary>
		/// <value>The license matter.</value>
		public uint Matter { get; set; }

		/// <summary>
		/// Gets or sets the name of the license.
		/// </summary>
		/// <value>The name of the license.</value>
		public String LicenseName { get; set; }

		/// <summary>
		/// Gets or sets the reason description.
		/// </summary>
		/// <value>The reason description.</value>
		public String ReasonDescription { get; set; }

	}

	/// <remarks>
	/// added for supporting serialization
	/// </remarks>
	[Serializable]
	public class LicenseValidationResult : Dictionary<uint, LicenseMatterValidationResult>
	{
		/// <summary>
		/// Both collections are created here, so a newly built result never has null for them.
		/// </summary>
		public LicenseValidationResult() : base()
		{
			LicenseRejections = new List<LicenseRejectionInfo>();
			BestLicenseIds = new Dictionary<uint, Guid>();
		}

		public IList<LicenseRejectionInfo> LicenseRejections { get; private set; }

		public IDictionary<uint, Guid> BestLicenseIds { get; private set; }


		/// <summary>
		/// The dictionary entries come from the base constructor. The two extra collections are
		/// read separately.
		/// </summary>
		protected LicenseValidationResult(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
			// If either value is missing from the stream, the exception is swallowed and the
			// property stays null. Methods that use BestLicenseIds or LicenseRejections would then
			// throw on null.
			try
			{
				LicenseRejections = (IList<LicenseRejectionInfo>)info.GetValue("LicenseRejections", typeof(IList<LicenseRejectionInfo>));
				BestLicenseIds = (IDictionary<uint, Guid>)info.GetValue("BestLicenseIds", typeof(IDictionary<uint, Guid>));
			}
			catch
			{
			}
		}

		/// <summary>
		/// The base call writes the dictionary entries. The extra keys must match the names read in
		/// the deserialization constructor.
		/// </summary>
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			base.GetObjectData(info, context);

			info.AddValue("LicenseRejections", LicenseRejections);
			info.AddValue("BestLicenseIds", BestLicenseIds);
		}

		/// <summary>
		/// Sets the best id of the license.
		/// </summary>
		/// <param name="licenseMatter">The license matter.</param>
		/// <param name="bestLicenseId">The best license id.</param>
		public void SetBestLicenseId(uint licenseMatter, Guid bestLicenseId)
		{
			// Adds the entry or overwrites it, so repeated calls for one matter never throw on a
			// duplicate key.
			if (BestLicenseIds.ContainsKey(licenseMatter))
				BestLicenseIds[licenseMatter] = bestLicenseId;
			else
				BestLicenseIds.Add(licenseMatter, bestLicenseId);
		}

		/// <summary>
		/// Sets the reason of rejection
		/// </summary>
		/// <param name="matter">The license matter.</param>
		/// <param name="licenseName">Name of the license.</param>
		/// <param name="errorId">Reason of rejection as JALDERIA error.</param>
		/// <param name="parameters">The parameters which will used for formating JALDERIA error.</param>
		public void SetRejectionReason(uint matter, string licenseName, Errors.JalderiaErrorId errorId, params object[] parameters)
		{
			// The message never ends up null: the fallback text replaces it when localization
			// fails.
			var message = "";
			try
			{
				message = BuildLocalizedMessage(errorId, parameters);
			}
			catch (Exception exc)
			{
				// Line breaks are flattened so the fallback stays on one line in the rejection
				// list.
				message = String.Format("unable to build error message for {0}: license name = {1} type = {2}, message = {3}", errorId, licenseName, exc.GetType().Name, exc.Message.Replace("\r\n", " ").Replace("\n", " "));
			}
			// Updates the first record with this matter in place, so its position in the list is
			// kept.
			if (System.Linq.Enumerable.Any(LicenseRejections, ri => ri.Matter == matter))
			{
				var rr = System.Linq.Enumerable.First(LicenseRejections, ri => ri.Matter == matter);
				rr.LicenseName = licenseName;
				rr.ReasonDescription = message;
			}
			else
			{
				LicenseRejections.Add(new LicenseRejectionInfo() { Matter = matter, LicenseName = licenseName, ReasonDescription = message });
			}
		}

		/// <summary>
		/// Clears the rejections reasons.
		/// </summary>
		/// <param name="matter">The license matter.</param>
		public void ClearRejeactionReason(uint matter)
		{
			// Removes only the first match. Matters should not repeat, because SetRejectionReason
			// never adds a second record for the same one.
			if (System.Linq.Enumerable.Any(LicenseRejections, li => li.Matter == matter))
				LicenseRejections.Remove(System.Linq.Enumerable.First<LicenseRejectionInfo>(LicenseRejections, li => li.Matter == matter));
		}

		//produce a message
		//duplicated to avoid circular dependency from JALDERIA.Base to JALDERIA.Common
		static string BuildLocalizedMessage(Errors.JalderiaErrorId errorId, params object[] parameters)
		{
			object[] arg_ParamErrorId = new object[] { (int)errorId };
			// The errors assembly is loaded at run time by name, and the method is found by
			// reflection, on every call. It throws if the assembly or type is missing. The caller
			// catches that.
			var errorAssembly = System.Reflection.Assembly.Load("Jalderia.Common.Errors");
			var errorClassType = errorAssembly.GetType("Jalderia.Common.JalderiaErrors", true);
			// The localized string for the id is used as a composite format string. With
			// parameters, its placeholders must fit their count, or string.Format throws.
			string format = (string)errorClassType.InvokeMember("GetLocalizedErrorString", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.InvokeMethod, null, null, arg_ParamErrorId);
			if (parameters == null)
				return format;
			else
				return string.Format(format, parameters);
		}


		/// <summary>
		/// Lists each matter with its validation, then the rejection reasons only when there are
		/// any.
		/// </summary>
		public override string ToString()
		{
			var result = new StringBuilder();

			result.AppendLine();
			foreach (var key in this.Keys)
				result.AppendLine(string.Format(" Matter: {0}; Validation: {1}", key, this[key]));

			// Guards against the null list a stream without this field can leave.
			if (LicenseRejections != null && System.Linq.Enumerable.Any(LicenseRejections))
			{
				result.AppendLine();
				result.AppendLine("Rejection reasons:");
				result.AppendLine();

				foreach (var ri in LicenseRejections)
					result.AppendLine(string.Format(" License: {0}; Reason: {1}", ri.LicenseName, ri.ReasonDescription));
			}

			return result.ToString();
		}
	}
}

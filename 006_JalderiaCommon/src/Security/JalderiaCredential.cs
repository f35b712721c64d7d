using System;
using System.Collections;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using System.Runtime.Remoting.Messaging;
using System.Reflection;


namespace Jalderia.Common.Security
{
	/// <summary>
	/// JalderiaCredential attribute enabling to provide custom enum type for property of JalderiaCredential
	/// if type is omited byte[] is used by defalut
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
	public sealed class JalderiaCredentialPropertyAttribute : Attribute
	{
		public Boolean secure = false;
		public Type type = typeof(byte[]);

		public JalderiaCredentialPropertyAttribute(
			Boolean secure,
			Type type
			)
		{
			this.secure = secure;
			this.type = type;
		}
		/// <summary>
		/// Method to get JalderiaCredentialPropertyAttribute from enum property
		/// </summary>
		/// <param name="property">Property to get attribute for</param>
		/// <returns>if not an enum, returns dummy attribute</returns>
		public static JalderiaCredentialPropertyAttribute GetPropertyAttribute(JalderiaCredentialProperties property)
		{
			// Fallback used when no enum member is found: not secure, typed as object.
			JalderiaCredentialPropertyAttribute propertyAttribute = new JalderiaCredentialPropertyAttribute(false, typeof(object)); // default
			MemberInfo[] memberInfo = ReflectionHelper.GetEnumMember<JalderiaCredentialProperties>(property);
			// If the member exists but has no such attribute, Attribute.GetCustomAttribute returns
			// null, so the result is null rather than the fallback.
			if (memberInfo.Length > 0)
				propertyAttribute = Attribute.GetCustomAttribute(memberInfo[0], typeof(JalderiaCredentialPropertyAttribute)) as JalderiaCredentialPropertyAttribute;

			return propertyAttribute;
		}
	}
	[Serializable]
	public struct JalderiaCredential : ILogicalThreadAffinative, IFormattable
	{
		public String host;
		public JalderiaCredentialType credentialType;
		public String domain;
		public String userName;
		public String password;
		public DateTime modificationTs;
		public Hashtable properties;

		public string UserNameFull
		{
			get
			{
				if (string.IsNullOrWhiteSpace(domain))
					return userName;
				else
					return domain + @"\" + userName;
			}
		}
		public override string ToString()
		{
			return ToString(null, null);
		}
		/// <summary>
		/// The format arguments are ignored; password and properties are left out, and the
		/// timestamp uses the invariant culture.
		/// </summary>
		public string ToString(string format, IFormatProvider formatProvider)
		{
			return string.Format("JalderiaCredential{{ host = {0}; credentialType = {1}; domain = {2}; userName = {3}; modificationTs = {4} }}", host, credentialType.ToString(), domain, userName, modificationTs.ToString(DateTimeFormatInfo.InvariantInfo));
		}
	}
	/// <summary>
	/// Дополнительная оболочка для оболочек JalderiaContextProperty
	/// или замена для невозможности их использовать
	/// </summary>
	[Serializable]
	public class ContextJalderiaCredential : ILogicalThreadAffinative
	{
		private readonly string login = string.Empty;
		private readonly string password = string.Empty;
		private readonly string domain = string.Empty;
		public ContextJalderiaCredential(string domain, string login, string password)
		{
			this.domain = domain ?? string.Empty;
			this.login = login ?? string.Empty;
			this.password = password ?? string.Empty;

			// Tests the raw parameter, not the null-coalesced field.
			if (!String.IsNullOrEmpty(login))
			{
				if (login.Split('\\').Length == 2)
				{
					this.domain = login.Split('\\')[0];
					this.login = login.Split('\\')[1];
				}
			}

			if (String.IsNullOrEmpty(this.domain))
				this.domain = domain ?? String.Empty;

		}
		/// <summary>
		/// Null struct fields become empty strings before the main constructor runs.
		/// </summary>
		public ContextJalderiaCredential(JalderiaCredential cred)
			: this(cred.domain ?? String.Empty, cred.userName ?? String.Empty, cred.password ?? String.Empty)
		{
		}
		public string Domain { get { return domain; } }
		public string UserName { get { return login; } }
		public string Password { get { return password; } }
	}
}

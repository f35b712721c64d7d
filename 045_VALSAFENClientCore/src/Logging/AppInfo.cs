/*
 * Collects the product name, assembly name, version and file path of the entry assembly into a
 * snapshot, and renders it as labeled text lines for logs. When there is no entry assembly, it
 * uses the assembly whose code called Get. Get never throws: on failure it prints the exception
 * and returns whatever fields were already set, so any property may be null.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;

namespace VALSAFEN.Client.Core.Logging
{
	public class AppInfo
	{
		private AppInfo()
		{
		}

		public string ProductName { get; private set; }

		public string AssemblyName { get; private set; }

		public Version AssemblyVersion { get; private set; }

		public string AssemblyLocation { get; private set; }

		public static AppInfo Get()
		{
			AppInfo appInfo = new AppInfo();
			try
			{
				// GetEntryAssembly can return null, for example when the process was started by an
				// unmanaged host.
				Assembly assembly = (Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly());
				AssemblyProductAttribute assemblyProductAttribute = (assembly
					.GetCustomAttributes(typeof(AssemblyProductAttribute), false)
					.FirstOrDefault() as AssemblyProductAttribute);
				// Only the first product attribute is read, and ProductName stays null when the
				// assembly declares none.
				appInfo.ProductName = (assemblyProductAttribute == null ? null : assemblyProductAttribute.Product);
				appInfo.AssemblyLocation = assembly.Location;
				AssemblyName assemblyName = assembly.GetName();
				appInfo.AssemblyName = assemblyName.Name;
				appInfo.AssemblyVersion = assemblyName.Version;
			}
			catch (Exception ex)
			{
				// Fields assigned before the failure keep their values, and the rest stay null.
				Console.WriteLine(ex);
			}
			return appInfo;
		}

		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			// Each present field adds a line ending in a newline, so the text can be placed
			// directly in front of more text.
			if (!string.IsNullOrEmpty(ProductName))
			{
				stringBuilder.AppendFormat("Product: {0}{1}", ProductName, Environment.NewLine);
			}
			if (!string.IsNullOrEmpty(AssemblyName))
			{
				stringBuilder.AppendFormat("Assembly: {0}{1}", AssemblyName, Environment.NewLine);
			}
			if (AssemblyVersion != null)
			{
				stringBuilder.AppendFormat("Version: {0}{1}", AssemblyVersion, Environment.NewLine);
			}
			if (!string.IsNullOrEmpty(AssemblyLocation))
			{
				stringBuilder.AppendFormat("Location: {0}{1}", AssemblyLocation, Environment.NewLine);
			}
			// With every field empty or null, this falls back to the default text, which is the
			// type name.
			if (stringBuilder.Length <= 0)
			{
				return base.ToString();
			}
			return stringBuilder.ToString();
		}
	}
}

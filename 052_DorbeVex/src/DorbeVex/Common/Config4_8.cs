using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Soap;
using System.Text;
using System.Security;

namespace DorbeVex.Common
{
  /// <summary>
  /// Persistent user settings used by the backup client versions 2.x-4.8.
  /// </summary>
  /// <remarks>
  /// Warning: Do not remove or rename any members, otherwise backward compatibility for deserialization will break!
  /// </remarks>
  [Serializable]
  sealed class Config4_8
  {
    /// <summary>
    /// The formatter fills these fields by name straight from the stored data. Neither the
    /// initializers nor the constructor run then, so the defaults apply only to instances built
    /// with new.
    /// </summary>
    private bool _autoLogin;
    private bool _savePassword;
    private System.Collections.Specialized.StringCollection _logins;
    private int _width = 200;
    private string _lastLogin;
    private bool _folders;
    private bool _hideTask;
    private int[] _columns;
    private bool _isMaximized;
    private int _formWidth;
    private int _formHeight;
    private bool _isFirstLaunch;
    private bool _showWizard;
    private bool _runBackupNow;

    /// <summary>
    /// Create a <see cref="Config4_8"/> with all default values.
    /// </summary>
    private Config4_8()
    {
      // These defaults match the Config4_9 constructor, so converting a default instance changes
      // nothing.
      _autoLogin = false;
      _savePassword = false;
      _logins = new System.Collections.Specialized.StringCollection();
      _width = 200;
      _lastLogin = string.Empty;
      _folders = false;
      _hideTask = false;
      // One width per file list column, six in all.
      _columns = new int[] { 45, 300, 95, 100, 350, 120 };
      _isMaximized = true;
      _formWidth = 0;
      _formHeight = 0;
      _isFirstLaunch = true;
      _showWizard = true;
      _runBackupNow = true;
    }

    // The object used to lock is as a synchronization primitive for 
    // persisting a configuration file in order to guarantee threat safety.
    private static readonly object _lockFlag = new object();

    public static Config4_8 GetConfigFromFile(string fileName)
    {
      // Serializes reads only between threads of this process.
      lock (_lockFlag)
      {
        try
        {
          if (File.Exists(fileName))
          {
            string value = File.ReadAllText(fileName);

            // Instantiate the SoapFormatter for XML deserialization
            SoapFormatter soapFormatter = new SoapFormatter { AssemblyFormat = FormatterAssemblyStyle.Simple, Binder = new CustomBinder() };

            using (var serializationStream = new MemoryStream(Encoding.UTF8.GetBytes(value)))
            {
              // 'as' yields null when the root object is another allowed type, the same result as
              // a missing file.
              return soapFormatter.Deserialize(serializationStream) as Config4_8;
            }
          }
        }
        catch (Exception ex)
        {
          // Errors are logged and swallowed. Callers get null for a missing, unreadable or
          // rejected file alike.
          DorbeVex.Features.Upgrade.Program.Log.Error(ex, "Could not load persisted configuration settings.");
        }

        return null;
      }
    }

    /// <summary>
    /// Sets all properties of an instance of <see cref="Config4_9"/> according to all 
    /// of its persisted members of the current instance of <see cref="Config4_8"/>.
    /// </summary>
    /// <param name="config4_9">The <see cref="Config4_9"/> to update with the settings of the current instance.</param>
    public void AssignToNewConfig(Config4_9 config4_9)
    {
      config4_9.AutoLogin = _autoLogin;
      config4_9.Columns = _columns;
      config4_9.Folders = _folders;
      config4_9.FormHeight = _formHeight;
      config4_9.FormWidth = _formWidth;
      config4_9.HideTask = _hideTask;
      config4_9.IsFirstLaunch = _isFirstLaunch;
      config4_9.IsMaximized = _isMaximized;
      config4_9.LastLogin = _lastLogin;
      config4_9.Logins = _logins;
      config4_9.RunBackupNow = _runBackupNow;
      config4_9.SavePassword = _savePassword;
      config4_9.ShowWizard = _showWizard;
      config4_9.Width = _width;
    }

    // Useful to read configurations from earlier versions of the application since assembly names have changed.
    // Only the types that make up the persisted members of the configuration are resolved.
    private sealed class CustomBinder : SerializationBinder
    {
      /// <summary>
      /// Only these types are resolved. Any other type makes BindToType throw, so GetConfigFromFile
      /// returns null.
      /// </summary>
      private static readonly Type[] _knownTypes =
      {
        typeof(Config4_8),
        typeof(System.Collections.Specialized.StringCollection),
        typeof(System.Collections.ArrayList),
        typeof(object[]),
        typeof(string),
        typeof(int[]),
        typeof(int),
        typeof(bool)
      };

      public override System.Type BindToType(string assemblyName, string typeName)
      {
        switch (assemblyName)
        {
          // Every type from the older assembly names maps to Config4_8, whatever typeName says.
          case "Client.Core":
          case "Client.Core, Version=2.0.0.0, Culture=neutral, PublicKeyToken=null":
            return typeof(Config4_8);
          default:
            // A null or empty assembly name gives a null simple name, which no known type matches,
            // so the type is rejected.
            string simpleName = string.IsNullOrEmpty(assemblyName) ? null : new AssemblyName(assemblyName).Name;

            foreach (Type knownType in _knownTypes)
            {
              // Both the full type name and the simple assembly name must match. Version and key
              // are ignored, so "System.Int32" in any "mscorlib, Version=…" resolves to int.
              if (knownType.FullName == typeName && knownType.Assembly.GetName().Name == simpleName)
              {
                return knownType;
              }
            }

            throw new SerializationException(string.Format("Type [{0}, {1}] is not expected in a configuration file.", typeName, assemblyName));
        }
      }
    }
  }
}

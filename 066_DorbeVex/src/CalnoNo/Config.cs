using System;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Soap;

namespace CalnoNo
{
	/// <summary>
	/// Config class - holds a single shared Config instance; supports serialization
	/// </summary>
	[Serializable]
	public class Config
	{
        /// <summary>
        /// Private constructor (Singleton method)
        /// </summary>
        private Config()
        {
            // These defaults apply only when config.xml is missing or unreadable; deserialization
            // does not run this constructor, so a loaded Config keeps its saved values.
            _autoLogin = false;
            _savePassword = false;
            _logins = new StringCollection();

            _width = 200;
            _lastLogin = String.Empty;
            _folders = false;
            _hideTask = false;
            // Six column widths; a saved Config replaces the whole array, whatever its length.
            _columns = new int[] { 45, 300, 95, 100, 350, 120 };
            _isMaximized = true;
            _formWidth = 0;
            _formHeight = 0;
            _isFirstLaunch = true;
            _showWizard = true;
            _runBackupNow = true;
            _culture = "";
        }
       
		/// <summary>
		/// Gets the static instance of Config
		/// </summary>
        private static Config Instance
        {
			get
			{
				// Loaded once on first use of any property; every later read and write goes to
				// this one object until Save writes it back.
				if(instance == null) 
				{
					instance = GetConfigFromFile();
				}

				return instance;
			}
		}

        /// <summary>
        /// Gets the config from file.
        /// </summary>
        /// <returns></returns>
        private static Config GetConfigFromFile()
        {
            // Keeps two loads from reading config.xml at the same time.
            lock(_lockFlag)
            {
                try
                {
                    if(File.Exists(VALSAFENTools.Services.VALSAFENApplicationPath + "\\config.xml"))
                    {

                        using( FileStream fs = new FileStream(VALSAFENTools.Services.VALSAFENApplicationPath + "\\config.xml", FileMode.Open) )
                        {
                            SoapFormatter formatter = new SoapFormatter();
                            // Simple assembly style writes assembly names without version details,
                            // so a file saved by one build can still be read by another.
                            formatter.AssemblyFormat = FormatterAssemblyStyle.Simple;
                            Config config = (Config) formatter.Deserialize(fs);
                            // Only a non-null result replaces the defaults; anything else falls
                            // through to a new Config.
                            if (config != null)
                            {
                                return config;
                            }						
                        }
                    }
                }
                catch(Exception e)
                {
                    // Any read or parse error is logged and swallowed, so a damaged file silently
                    // resets every setting to its default.
                    System.SysLog.LogError(e, "Error loading Config at Config Load().");
                }

                // return default config file if nothing else worked out
                return new Config();
            }
        }

		/// <summary>
		/// Serializes Config to config.xml in the application folder
		/// </summary>
        public static void Save()
        {
            // If config exists, overwrite it
            using( FileStream fs = new FileStream(VALSAFENTools.Services.VALSAFENApplicationPath + "\\config.xml", FileMode.Create) )
            {
                // we'll use SOAP formatter -
                SoapFormatter formatter = new SoapFormatter();
                formatter.AssemblyFormat = FormatterAssemblyStyle.Simple;

                // If no property was read yet, Instance loads config.xml here before serializing.
                try
                {
                    // serialize the Config class
                    formatter.Serialize(fs, Instance);
                }
                catch(SerializationException se)
                {
                    // Save errors are logged, not thrown, so callers cannot tell whether the
                    // settings reached disk.
                    System.SysLog.LogError(se, "Failed to serialize.");
                }
                catch(Exception e)
                {
                    System.SysLog.LogError(e, "Error saving Config at Config Load().");
                }
                finally
                {
                    fs.Close();
                }
            }
        }
        
        /// <summary>
        /// Gets/sets the last used login
        /// </summary>
        public static string LastLogin
        {
            get
            {
                return Instance._lastLogin;
            }
            set
            {
                Instance._lastLogin = value;
            }
        }        
        
        /// <summary>
        /// Gets the static width; if set, sets the static width
        /// </summary>
        public static int Width
        {
            get 
            {
                return Instance._width;
            }
            set
            {
                Instance._width = value;
            }
        }
        
	
		/// <summary>
		/// Static folders; same as above
		/// </summary>
		public static bool Folders
		{
			get
			{
				return Instance._folders;
			}
			set
			{
				Instance._folders = value;
			}
		}

        /// <summary>
        /// Gets the static task hide value
        /// </summary>
        public static bool HideTask
        {
            get
            {
                return Instance._hideTask;
            }
            set
            {
                Instance._hideTask = value;
            }
        } 
        
        /// <summary>
        /// Gets/sets static column values
        /// </summary>
        public static int[] Columns 
        {
        	get
        	{
        		// Returns the stored array itself, so changing its elements changes the config
        		// without calling the setter and is written by the next Save.
        		return Instance._columns; 
        	}
        	set
        	{ 
        		// Stored as given, with no check on null or on the number of columns.
        		Instance._columns = value;
        	}
        }
        
        /// <summary>
        /// Static login values
        /// </summary>
        public static bool AutoLogin
        {
            get
            {
                return Instance._autoLogin;
            }
            set
            {
                Instance._autoLogin = value;
            }
        }
        
        /// <summary>
        /// Static login values
        /// </summary>
        public static bool SavePassword
        {
            get
            {
                return Instance._savePassword;
            }
            set
            {
                Instance._savePassword = value;
            }
        }
        
        /// <summary>
        /// Static login values
        /// </summary>
        public static StringCollection Logins
        {
            get
            {
                // Returns the stored collection, so Add and Remove on it are kept and saved
                // without calling the setter.
                return Instance._logins;
            }
            set
            {
                Instance._logins = value;
            }
        }

        /// <summary>
        /// Static form state values
        /// </summary>
        public static bool IsMaximized
        {
            get
            {
                return Instance._isMaximized;
            }
            set
            {
                Instance._isMaximized = value;
            }
        }

        /// <summary>
        /// Static form state values
        /// </summary>
        public static int FormWidth
        {
            get
            {
                return Instance._formWidth;
            }
            set
            {
                Instance._formWidth = value;
            }
        }

        /// <summary>
        /// Static form state values
        /// </summary>
        public static int FormHeight
        {
            get
            {
                return Instance._formHeight;
            }
            set
            {
                Instance._formHeight = value;
            }
        }        
        
        /// <summary>
        /// First launch shows first launch wizard
        /// </summary>
        public static bool IsFirstLaunch
        {
            get
            {
                return Instance._isFirstLaunch;
            }
            set
            {
                Instance._isFirstLaunch = value;
            }
        }
        
        /// <summary>
        /// Whether the wizard is shown
        /// </summary>
        public static bool ShowWizard
        {
            get
            {
                return Instance._showWizard;
            }
            set
            {
                Instance._showWizard = value;
            }
        }
        
        /// <summary>
        /// UI culture name
        /// </summary>
        public static string Culture
        {
            get
            {
                return Instance._culture;
            }
            set
            {
                Instance._culture = value;
            }
        }
        
        /// <summary>
        /// Whether to run the backup now
        /// </summary>
        public static bool RunBackupNow
        {
            get
            {
                return Instance._runBackupNow;
            }
            set
            {
                Instance._runBackupNow = value;
            }
        }
        
        // Private variables...
        private bool _autoLogin;
        private bool _savePassword;
        private StringCollection _logins;

        /// <summary>
        /// Same value as the constructor sets; deserialization skips this initializer too, so a
        /// loaded Config keeps its saved width.
        /// </summary>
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
 
        private string _culture;

        /// <summary>
        /// Shared by every load for the life of the process; it is static and so is not part of the
        /// saved file.
        /// </summary>
        private static object _lockFlag = new object();
        private static Config instance = null;
    }
}

using System;
using System.IO;
using VALSAFEN.Client.Core.Helpers;
using Operations;
using Operations.Logger;

namespace VALSAFEN.Client.Core.Settings
{
    public class SdkSettings : Logged<SdkSettings>
    {
        private static readonly object LockFlag = new object();
        private const string FileName = "SdkSettings.xml";
        private static SdkSettings _instance;

        public void Save()
        {
            // The scope from Operation is disposed on every return path, including the early
            // return for an empty file name.
            using (this.Operation())
            {
                string filename = FilePath();
                if (String.IsNullOrEmpty(filename))
                {
                    return;
                }

                // The writer is opened outside the try, so an exception while opening the file
                // reaches the caller, while serialization errors are only logged.
                using (TextWriter writer = new StreamWriter(filename))
                {
                    try
                    {
                        XmlSerializers.Get(typeof(SdkSettings)).Serialize(writer, this);
                    }
                    catch (Exception e)
                    {
                        Log.Error(e, "Saving Sdk settings");
                    }
                }
            }
        }

        private static SdkSettings Load()
        {
            lock (LockFlag)
            {
                string filename = FilePath();
                SdkSettings settings = null;
                if (!File.Exists(filename))
                {
                    return new SdkSettings();
                }

                try
                {
                    using (TextReader writer = new StreamReader(filename))
                    {
                        settings = (SdkSettings)XmlSerializers.Get(typeof(SdkSettings)).Deserialize(writer);
                    }
                }
                catch (Exception e)
                {
                    StaticLog.Error(e, "Cannot load internet settings");
                    StaticLog.Info("Default internet settings created");
                }

                // settings stays null when deserialization threw, so an instance with every switch
                // false is returned.
                return settings ?? new SdkSettings();
            }
        }

        private static string FilePath()
        {
            return Path.Combine(ApplicationSettings.CommonApplicationDataFolder, FileName);
        }

        public static void Reload()
        {
            lock (LockFlag)
            {
                // Save does not take LockFlag, so it is not ordered against Reload or I.
                _instance = null;
            }
        }

        public static SdkSettings I
        {
            // Load takes LockFlag again inside this lock, which works because Monitor locks are
            // reentrant.
            get { lock (LockFlag) { return _instance ?? (_instance = Load()); } }
        }

        /// <summary>
        /// All three switches default to false when the file is missing, lacks the element, or
        /// cannot be read.
        /// </summary>
        public bool ForceIsBackupAllowedRequest { get; set; }
        public bool ForceIsFileInfectedRequest { get; set; }
        public bool ForceUseExternalLibraryCommunicator { get; set; }
    }
}

/*
 * Finds cloud storage plugins once, when the type is initialized, by loading VALSAFEN.Cloud.dll
 * from the application's base directory and creating an instance of every type in it that
 * implements ICloudFactory, keyed by its Name. Create then chooses a factory by storage type,
 * using ApplicationSettings.OverrideStorageType in preference to the session account's own type,
 * and passes the construction of the ICloud to that factory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Alphaleonis.Win32.Filesystem;
using Operations;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Contracts.Pelnotia;
using DorbeVex.Common;

namespace DorbeVex.Client.Library.Core.Backup
{
    public static class CloudFactories
    {
        /// <summary>
        /// Filled by the static initializer, so an exception from Load appears as a
        /// TypeInitializationException on the first use of the class.
        /// </summary>
        static readonly IReadOnlyDictionary<string , ICloudFactory> _factories = Load();

        static IReadOnlyDictionary<string, ICloudFactory> Load()
        {
            var files = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "VALSAFEN.Cloud.dll");
            var tmp = new Dictionary<string, ICloudFactory>();
            foreach (var f in files)
            {
                var o = Assembly.LoadFile(f);
                var types = o.GetTypes().Where(c => c.GetInterfaces().Contains(typeof(ICloudFactory)));
                foreach (var t in types)
                {
                    // Each plugin type needs a public parameterless constructor, and a later type
                    // with the same Name replaces an earlier one.
                    var i = (ICloudFactory) Activator.CreateInstance(t);
                    tmp[i.Name] = i;
                } 
            }

            if (!tmp.Any()) throw new VALSAFENException("CloudFactories.Load не удалось загрузить плагины");
            return tmp;
        }
        public static ICloud Create(DorbeVex.Client.Library.IBackupSession session, IMetaDataCloud metaDataCloud , VALSAFEN.Client.Core.ICancellation cancellation = null)
        {
            var op = Operation.CurrentOrNew;
            op.Info($"settings.OverrideStorageType = {ApplicationSettings.OverrideStorageType} , stor = {session.Account.StorageType}");
            var storType = ApplicationSettings.OverrideStorageType ?? session.Account.StorageType;
            var factoryType = GetFactoryType(storType);
            Guard.AgainstNull(session, nameof(session)); Guard.AgainstNull(metaDataCloud, nameof(metaDataCloud));

            ICloudFactory factory;
            // An empty key falls back to whichever factory the dictionary yields first.
            if (factoryType.IsNullOrEmpty()) factory = _factories.First().Value;
            else if (!_factories.TryGetValue(factoryType, out factory)) throw op.ErrorEx(new VALSAFENException("Не удалось сопоставить тип хранилища"+ factoryType + " отсуствует плагин для него"));
            op.Info(factory.Name +".Create");
            return factory.Create(session, metaDataCloud, cancellation);
        }

        static string GetFactoryType(VALSAFEN.Contracts.Pelnotia.UserAccount.StorageType storageType)
        {
            // The enum member's name is the lookup key, so a plugin's Name must match it exactly,
            // including case.
            return storageType.ToString();
        }
    }
}

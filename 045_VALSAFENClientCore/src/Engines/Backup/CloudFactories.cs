using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Operations;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Contracts.Pelnotia.UserAccount;

namespace VALSAFEN.Client.Core.Engines.Backup
{
    /// <summary>
    /// Loads the cloud plug-ins (VALSAFEN.Cloud*.dll beside the program) once, on first use, and
    /// creates the cloud whose factory Name equals the account's storage type; the
    /// OverrideStorageType setting wins over the account's own.
    /// </summary>
    public static class CloudFactories
    {
        static readonly IReadOnlyDictionary<string, ICloudFactory> _factories = Load();

        static IReadOnlyDictionary<string, ICloudFactory> Load()
        {
            var files = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "VALSAFEN.Cloud*.dll");
            var tmp = new Dictionary<string, ICloudFactory>();
            foreach (var f in files)
            {
                var o = Assembly.LoadFrom(f);
                var types = o.GetTypes().Where(c => !c.IsAbstract && c.GetInterfaces().Contains(typeof(ICloudFactory)));
                foreach (var t in types)
                {
                    var i = (ICloudFactory)Activator.CreateInstance(t);
                    tmp[i.Name] = i;
                }
            }

            if (!tmp.Any()) throw new VALSAFENException("CloudFactories.Load: no cloud plug-in was loaded");
            return tmp;
        }

        public static ICloud Create(IBackupSession session, IMetaDataCloud metaDataCloud, ICancellation cancellation = null)
        {
            Guard.AgainstNull(session, nameof(session)); Guard.AgainstNull(metaDataCloud, nameof(metaDataCloud));
            using (var op = new Operation(nameof(CloudFactories) + "." + nameof(Create)))
            {
                op.Info($"settings.OverrideStorageType = {ApplicationSettings.OverrideStorageType} , stor = {session.Account.StorageType}");
                var factoryType = (ApplicationSettings.OverrideStorageType ?? session.Account.StorageType).ToString();

                if (!_factories.TryGetValue(factoryType, out var factory)) throw new VALSAFENException("No cloud plug-in for storage type " + factoryType);
                op.Info(factory.Name + ".Create");
                return factory.Create(session, metaDataCloud, cancellation);
            }
        }
    }
}

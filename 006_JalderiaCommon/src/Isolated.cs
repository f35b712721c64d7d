/*
 * Runs an instance of T inside a new application domain that reuses the current domain's setup,
 * and hands out the cross-domain proxy through Value. Dispose unloads that domain once, after
 * which the proxy can no longer be used.
 */
using System;
using System.Security.Policy;

namespace Jalderia.Common
{
    public sealed class Isolated<T> : IDisposable where T : MarshalByRefObject
    {
        private AppDomain domain;
        private T value;

        public Isolated()
        {
            domain = AppDomain.CreateDomain("Isolated:" + Guid.NewGuid(),
                                            null, AppDomain.CurrentDomain.SetupInformation);
            Type type = typeof (T);
            value = (T) domain.CreateInstanceAndUnwrap(
                type.Assembly.FullName,
                type.FullName);
        }

        public T Value
        {
            get { return value; }
        }

        public void Dispose()
        {
            if (domain != null)
            {
                AppDomain.Unload(domain);
                domain = null;
            }
        }
    }
}

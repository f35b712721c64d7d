/*
 * Generic serializable list that also implements IAdEnumerable. Its Dispose does nothing, and
 * OneWay lets remoting callers return without waiting for it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;

namespace Jalderia.ObjectModel.Ad
{
    [Serializable]
    public class SimpleDirectoryMapper<T> : List<T>, IAdEnumerable<T>
    {
        #region IDisposable Members

        [OneWay]
        public void Dispose()
        {
        }

        #endregion
    }
}

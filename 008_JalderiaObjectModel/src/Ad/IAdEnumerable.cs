using System;
using System.Collections.Generic;

namespace Jalderia.ObjectModel.Ad
{
    /// <summary>
    /// Result of a directory query; disposing it releases what the query holds.
    /// </summary>
    public interface IAdEnumerable<T> : IEnumerable<T>, IDisposable
    {
    }
}

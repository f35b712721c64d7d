using System;
using Jalderia.Common.Security;

namespace Jalderia.ObjectModel
{
    /// <summary>
    ///  used to transfer job results within it's sublingual, where results located
    /// </summary>
    public interface ITaskResultData : IDisposable
    {
        /// <summary>
        /// Untyped; the caller has to know what the task produced.
        /// </summary>
        Object Value { [AllowedRole(Permission.Read)] get; }
    }
}

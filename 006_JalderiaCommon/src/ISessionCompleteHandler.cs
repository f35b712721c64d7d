/*
 * Callback contract that receives a session id through OnComplete under ReadOnly.
 */
using System;
using Jalderia.Common.Security;

namespace Jalderia.Common
{
    public interface ISessionCompleteHandler
    {
        [AllowedRole(Permission.ReadOnly)]
        void OnComplete(Guid sessionId);
    }
}

/*
 * Wraps a JalderiaIdentity as a thread principal whose roles are the Permission flags in the
 * identity's token. ValidatePermission is a static check run before an operation. It reads
 * Thread.CurrentPrincipal and returns without checking when role-based security is off, when no
 * JalderiaPrincipal is set, or when the required permission is Unknown. Otherwise it throws
 * JalderiaException when the identity is not a JalderiaIdentity or lacks the permission.
 */
using System;
using System.Diagnostics;
using System.Security.Principal;
using System.Threading;
using Jalderia.Base;
using Jalderia.Base.Errors;
using Jalderia.Base.Tracing;

namespace Jalderia.Common.Security
{
    public class JalderiaPrincipal : IPrincipal
    {
        private readonly JalderiaIdentity identity;
        private string callerInfo = string.Empty;

        public JalderiaPrincipal(JalderiaIdentity identity)
        {
            if (identity == null)
            {
                throw new ArgumentNullException("identity", @"Identity is not specified");
            }
            this.identity = identity;
        }

        public JalderiaPrincipal(JalderiaIdentity identity, string info) : this(identity)
        {
            // Null or empty info is stored as "n/a"; the one-argument constructor leaves
            // CallerInfo as the empty string.
            CallerInfo = string.IsNullOrEmpty(info) ? "n/a" : info;
        }

        public IIdentity Identity
        {
            get { return identity; }
        }

        public bool IsInRole(string role)
        {
            Permission permission;
            // Role names are parsed as Permission names with case ignored, so numeric text and
            // comma-separated names are accepted too; text that does not parse is never in the
            // role.
            return Enum.TryParse(role, true, out permission)
                   && IsInRole(permission);
        }

        public bool IsInRole(Permission permission)
        {
            Permission permissionMask = identity.Token.Permission;
            // HasFlag requires every bit of permission to be set in the token's mask, so a mask of
            // 0b0110 passes 0b0010 but fails 0b0011.
            return permissionMask.HasFlag(permission);
        }

        public string CallerInfo
        {
            get
            {
                return callerInfo;
            }
            set
            {
                callerInfo = value;
            }
        }

        public static void ValidatePermission(Permission requiredPermission, TraceSource traceSource, string operationName, params object[] operationParams)
        {
            if (JalderiaInfrastructure.RoleBasedSecurity == SecurityMode.Off)
                return;

            // validate thread principal
            var principal = Thread.CurrentPrincipal as JalderiaPrincipal;
            if (principal == null)
            {
                return;
            }

            if (requiredPermission == Permission.Unknown)
            {
                // unknown permission -> no permissions specified
                return;
            }

            // validate jalderia identity
            var identity = principal.Identity as JalderiaIdentity;
            if (identity == null)
            {
                throw new JalderiaException(JalderiaErrorId.ApiSecurityProtocolInvalidSecureInformation);
            }

            // validate permission
            if (!principal.IsInRole(requiredPermission))
            {
                if (traceSource != null)
                {
                    // operationName serves as a format string filled in from operationParams
                    // before it is traced.
                    traceSource.TraceMessage(TraceEventType.Error,
                        "Validate permission failed. Operation: '{0}', user permission: '{1}', required permission: '{2}'",
                        string.Format(operationName, operationParams), identity.Permissions, requiredPermission);
                }
                throw new JalderiaException(JalderiaErrorId.SmAgentAddressUpdatePermissionDenied);
            }
        }
    }
}

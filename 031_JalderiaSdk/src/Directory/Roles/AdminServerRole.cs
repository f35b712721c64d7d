/*
 * Describes the admin-server computer role. Three helper flags are held in fields, and the mail
 * client settings are held in the inherited Properties table under MailClient. Getters and setters
 * lock Latch. The flag setters mark IsDirty only on an actual change, while assigning
 * MailClientParams marks it on every set. DependantRoles turns the enabled flags into a combined
 * ComputerRoleId, and HasDependantRoles reports whether any of them is present.
 */
using System.Collections;
using System.ComponentModel;
using System.Xml.Serialization;
using Jalderia.Base;
using Jalderia.Common;

namespace Jalderia.Sdk.Directory.Roles
{
    public class AdminServerRole : ComputerRole
    {
        #region Constants

        private const string MailClientPropertyName = "MailClient";

        #endregion

        #region Fields

        private bool installationServer = false;
        private bool wakeOnLanAssistant = false;
        private bool authorityServer    = false;

        #endregion

        /// <summary>
        /// Fixes the role Id to AdminServer; the flags start false and the MailClient entry starts
        /// null.
        /// </summary>
        public AdminServerRole()
            : base( ComputerRoleId.AdminServer )
        {
        }

        /// <summary>
        /// Converts between the public MailClientParams and the JalderiaMailClientParams stored in
        /// Properties; a fresh object is built on every get, so changing the returned object does
        /// not change the role.
        /// </summary>
        public MailClientParams MailClientParams
        {
            get
            {
                lock ( Latch )
                {
                    MailClientParams mailClient = null;

                    // Yields null when the entry is missing or was cleared. The cast below expects
                    // the stored object to be a JalderiaMailClientParams.
                    if ( Properties.ContainsKey( MailClientPropertyName ) && Properties[ MailClientPropertyName ] != null )
                    {
                        var params0 = (JalderiaMailClientParams) Properties[ MailClientPropertyName ];

                        mailClient = new MailClientParams
                            {
                                Host                   = params0.host,
                                Port                   = params0.port,
                                IsAuthenticationRequired = params0.authenticationRequired,
                                From                   = params0.from
                            };
                    }

                    return mailClient;
                }
            }

            set
            {
                lock ( Latch )
                {
                    if ( value == null )
                    {
                        // Clearing keeps the key with a null value rather than removing it,
                        // matching the shape InitializeProperties creates.
                        Properties[ MailClientPropertyName ] = null;
                    }
                    else
                    {
                        // A new stored object is built from the value's fields, so later changes
                        // to the caller's object do not reach the role.
                        Properties[ MailClientPropertyName ] = new JalderiaMailClientParams
                            {
                                host                 = value.Host,
                                port                 = value.Port,
                                authenticationRequired = value.IsAuthenticationRequired,
                                from                 = value.From
                            };
                    }

                    // Set even when the new settings equal the old ones, unlike the flag setters
                    // below.
                    IsDirty = true;
                }
            }
        }

        public bool InstallationServer
        {
            get
            {
                lock ( Latch )
                {
                    return installationServer;
                }
            }

            set
            {
                lock ( Latch )
                {
                    // Comparing first keeps repeated assignments of the same value from marking
                    // the role dirty.
                    if ( installationServer != value )
                    {
                        installationServer = value;

                        IsDirty = true;
                    }
                }
            }
        }

        public bool WakeOnLanAssistant
        {
            get
            {
                lock ( Latch )
                {
                    return wakeOnLanAssistant;
                }
            }

            set
            {
                lock ( Latch )
                {
                    if ( wakeOnLanAssistant != value )
                    {
                        wakeOnLanAssistant = value;

                        IsDirty = true;
                    }
                }
            }
        }

        public bool AuthorityServer
        {
            get
            {
                lock ( Latch )
                {
                    return authorityServer;
                }
            }

            set
            {
                lock ( Latch )
                {
                    if ( authorityServer != value )
                    {
                        authorityServer = value;

                        IsDirty = true;
                    }
                }
            }
        }

        /// <summary>
        /// Each enabled helper flag adds its role: InstallationServer maps to JalderiaServer,
        /// WakeOnLanAssistant and AuthorityServer to their own roles.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        internal override ComputerRoleId DependantRoles
        {
            get
            {
                // Reading the flag properties below re-enters Latch, which the Monitor-based lock
                // allows on the same thread.
                lock ( Latch )
                {
                    // ComputerRole returns zero here, so the result holds only the flags added
                    // below. For example, with InstallationServer and AuthorityServer set, the
                    // result is JalderiaServer | AuthorityService.
                    var retVal = base.DependantRoles;

                    if ( InstallationServer )
                    {
                        retVal |= ComputerRoleId.JalderiaServer;
                    }

                    if ( WakeOnLanAssistant )
                    {
                        retVal |= ComputerRoleId.WakeOnLanAssistant;
                    }

                    if ( AuthorityServer )
                    {
                        retVal |= ComputerRoleId.AuthorityService;
                    }

                    return retVal;
                }
            }
        }

        [XmlIgnore]
        [Browsable(false)]
        internal override bool HasDependantRoles
        {
            get
            {
                // True exactly when at least one of the three helper flags is set, since those are
                // the only bits DependantRoles can contain. Each read recomputes DependantRoles
                // under the lock.
                if ( DependantRoles.HasFlag( ComputerRoleId.JalderiaServer ) ||
                     DependantRoles.HasFlag( ComputerRoleId.WakeOnLanAssistant ) ||
                     DependantRoles.HasFlag( ComputerRoleId.AuthorityService ) )
                {
                    return true;
                }

                return false;
            }
        }

        protected override Hashtable InitializeProperties()
        {
            var result = base.InitializeProperties();

            // Seeding the key with null makes the entry exist from first access, so the getter
            // returns null until settings are assigned.
            result[ MailClientPropertyName ] = null;

            return result;
        }
    }
}

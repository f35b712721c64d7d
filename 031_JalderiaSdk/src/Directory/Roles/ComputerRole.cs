/*
 * Base for computer roles: fixes the role Id at construction and carries an IsDirty flag. It
 * creates its Properties table lazily through the overridable InitializeProperties, so subclasses
 * can seed entries.
 */
using System.Collections;
using System.ComponentModel;
using System.Xml.Serialization;
using Jalderia.Base;

namespace Jalderia.Sdk.Directory.Roles
{
    public class ComputerRole
    {
        private Hashtable          properties;
        protected readonly object  Latch = new object();

        internal ComputerRole( ComputerRoleId id )
        {
            IsDirty = false;
            Id      = id;
        }

        public ComputerRoleId Id { get; private set; }

        public virtual bool IsDirty { get; internal set; }

        [XmlIgnore]
        [Browsable(false)]
        internal virtual bool HasDependantRoles { get; private set; }

        [XmlIgnore]
        [Browsable(false)]
        internal virtual ComputerRoleId DependantRoles => (ComputerRoleId)0L;

        [XmlIgnore]
        [Browsable(false)]
        internal virtual Hashtable Properties
        {
            get
            {
                lock ( Latch )
                {
                    // Built on first access while Latch is held, so InitializeProperties runs once
                    // per role and inside the lock.
                    if ( properties == null )
                    {
                        properties = InitializeProperties();
                    }

                    return properties;
                }
            }
        }

        protected virtual Hashtable InitializeProperties()
        {
            return new Hashtable();
        }
    }
}

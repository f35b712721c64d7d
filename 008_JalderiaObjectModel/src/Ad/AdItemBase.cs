/*
 * Abstract serializable base for the directory item types here, holding identity, parent link and
 * naming strings. Its protected constructor lets only subclasses create instances.
 */
using System;

namespace Jalderia.ObjectModel.Ad
{
    [Serializable]
    public abstract class AdItemBase
    {
        public Guid ID { get; set; }

        public Guid ParentID { get; set; }

        public string Name { get; set; }

        public string DistinguishedName { get; set; }

        public string DisplayName { get; set; }

        public string Description { get; set; }

        protected AdItemBase()
        {

        }
    }
}

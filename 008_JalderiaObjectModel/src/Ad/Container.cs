/*
 * Serializable directory container entry that adds an object class, a schema class name and an
 * Empty flag to the shared base fields.
 */
using System;

namespace Jalderia.ObjectModel.Ad
{
    [Serializable]
    public class Container : AdItemBase
    {
        public AdObjectClass ObjectClass { get; set; }

        public string SchemaClassName { get; set; }

        public bool Empty { get; set; }
    }
}

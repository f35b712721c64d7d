/*
 * A serializable attribute that keeps the one type name string passed to its constructor and
 * returns it unchanged from ToString.
 */
using System;

namespace Jalderia.Common
{
    [Serializable]
    public class JalderiaAddonTypenameAttribute : Attribute
    {
        private String typename;

        public JalderiaAddonTypenameAttribute(String typename)
        {
            this.typename = typename;
        }

        public override String ToString()
        {
            return this.typename;
        }
    }
}

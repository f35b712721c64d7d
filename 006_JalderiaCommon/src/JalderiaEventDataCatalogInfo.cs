/*
 * Copies the id and name of a JalderiaDataCatalogInfo into a serializable struct that prints as
 * "id=...; name=...".
 */
using System;

namespace Jalderia.Common
{
    [Serializable]
    public struct JalderiaEventDataCatalogInfo
    {
        public Guid id;
        public string name;

        public JalderiaEventDataCatalogInfo(JalderiaDataCatalogInfo catalogInfo)
        {
            this.id = catalogInfo.id;
            this.name = catalogInfo.name;
        }

        public override string ToString()
        {
            return string.Format("id={0}; name={1}", this.id, this.name);
        }
    }
}

/*
 * Helpers over the Hashtable of catalog properties, keyed by the string name of a
 * DataCatalogProperties value.
 */
namespace Jalderia.Common.Extensions
{
    using System.Collections;

    using Jalderia.Base.Storage;
    using DataCatalogProperties = Jalderia.Base.Storage.DataCatalogProperties;

    public static class MetadataExtensions
    {
        public static Hashtable GetPropertiesForSaving(this JalderiaDataCatalogInfo catalogInfo)
        {
            string analysedPropertyKey = DataCatalogProperties.LocalElement.ToString();

            if (catalogInfo.properties != null && catalogInfo.properties.ContainsKey(analysedPropertyKey))
            {
                // The LocalElement entry is dropped from a shallow copy, leaving the catalog's own
                // table untouched; without that key the original table itself is returned.
                Hashtable cloneProperties = catalogInfo.properties.Clone() as Hashtable;
                cloneProperties.Remove(analysedPropertyKey);

                return cloneProperties;
            }

            return catalogInfo.properties;
        }

        public static JalderiaDataCatalogInfo SetProperty<T>(this JalderiaDataCatalogInfo catalogInfo, DataCatalogProperties key, T value)
        {
            if (catalogInfo.properties == null)
            {
                catalogInfo.properties = new Hashtable();
            }

            // Stores under key.ToString(), creating the table on first use, and returns the same
            // catalog for chaining.
            catalogInfo.properties[key.ToString()] = value;

            return catalogInfo;
        }

        public static bool TryGetProperty<T, V>(this Hashtable properties, T key, out V result)
        {
            if (properties != null)
            {
                object keyString = key.ToString();

                object value = null;

                // The string form of the key is tried first, then the key object itself, so
                // entries stored either way are found.
                if (properties.ContainsKey(keyString))
                {
                    value = properties[keyString];
                }
                else if(properties.ContainsKey(key))
                {
                    value = properties[key];
                }

                if (value != null)
                {
                    // A non-null value of the wrong type still returns true, with result set to
                    // default(V).
                    result = value is V ? (V)value : default(V);

                    return true;
                }
            }

            result = default(V);

            return false;
        }
    }
}

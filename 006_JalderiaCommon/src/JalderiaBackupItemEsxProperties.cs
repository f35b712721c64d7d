namespace Jalderia.Common
{
    /// <summary>
    /// Member names are used as property keys, so renaming them breaks lookups.
    /// </summary>
    public enum JalderiaBackupItemEsxProperties
    {
        /// <summary>
        /// Thin type of VMWare object.
        /// </summary>
        type,

        /// <summary>
        /// Exact type of VMWare object.
        /// </summary>
        apiType,

        /// <summary>
        /// MoRef ID of VMWare object.
        /// </summary>
        id
    }
}

/*
 * Declares add, delete, update, get and enumerate operations on search fields keyed by a long id.
 * It also reads and writes a field's search values and reads its field values.
 */
using Jalderia.Common.Security;
using System.Collections.Generic;

namespace Jalderia.Common
{
    public interface IJalderiaSearchFieldManager
    {
        /// <summary>
        /// Unlike UpdateSearchField, this takes the info by ref, so the add can write values back
        /// into the caller's copy.
        /// </summary>
        void AddSearchField(ref JalderiaSearchFieldInfo fieldInfo);

        void DeleteSearchField(long fieldId);

        bool UpdateSearchField(JalderiaSearchFieldInfo fieldInfo);

        [AllowedRole(Permission.ReadOnly)]
        bool GetSearchField(ref JalderiaSearchFieldInfo fieldInfo);

        [AllowedRole(Permission.ReadOnly)]
        IList<JalderiaSearchFieldInfo> EnumSearchFields();

        [AllowedRole(Permission.ReadOnly)]
        object[] GetSearchValues(long fieldId);

        void SetSearchValues(long fieldId, object[] values);

        [AllowedRole(Permission.ReadOnly)]
        object[] GetFieldValues(long fieldId);
    }
}

/*
 * Gives a view the version column, an item's versions, and get and set of its current version.
 */
using System;

namespace DorbeVex.Client.Library.Core
{
    public interface IVersionProvider
    {
        int GetVersionColumn();
        Array GetVersionsForItem(object item);
        Object GetCurrentVersion(Object item);
        void SetCurrentVersion(Object item, Object currentVersion);
    }
}

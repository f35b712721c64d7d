using System;

namespace VALSAFEN.Client.Core.Localization
{
    /// <summary>
    /// The localized text of a resource string (066 MsSqlSchedulerStep's messages). The text comes
    /// from the resource class's own property, which reads it in the current UI culture
    /// (LocalizationManager sets it), so it is handed on as it is.
    /// </summary>
    public static class LocalizationHelper
    {
        public static string GetLocalString(string text, Type resourceType)
        {
            return text;
        }
    }
}

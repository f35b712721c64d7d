using VALSAFEN.Client.Core.Localization;

namespace System
{
    /// <summary>
    /// Keeps worker threads in the application's culture: a thread that the code starts (upload,
    /// de-dup and restore tasks) calls ApplyCulture first, so its messages come in the chosen language.
    /// </summary>
    public static class CultureKeeper
    {
        public static void ApplyCulture()
        {
            LocalizationManager.SetAppCultureToCurrentThread();
        }
    }
}

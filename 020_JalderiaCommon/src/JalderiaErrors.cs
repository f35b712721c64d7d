/*
 * Looks up a localized error message by numeric ID from a resource table, and returns a text
 * describing the exception instead if the lookup throws.
 */
namespace Jalderia.Common
{
    using System;

    public static class JalderiaErrors
    {
        // Methods
        public static string GetLocalizedErrorString(int errorID)
        {
            try
            {
                // The ID is zero-padded to four digits, so 42 becomes the key error_0042.
                return JalderiaErrorsList.ResourceManager.GetString(string.Format("error_{0:d4}", errorID));
            }
            catch (Exception exception)
            {
                return string.Format("Cannot get message format string, error id = {0}, error type = {1}, error message = {2}", errorID, exception.GetType(), exception.Message);
            }
        }
    }
}

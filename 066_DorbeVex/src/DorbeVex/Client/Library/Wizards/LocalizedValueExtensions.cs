using DorbeVex.Client.Library.Properties;

namespace DorbeVex.Client.Library.Wizards
{
    /// <summary>
    /// LV ("localized value"): the text of a resource key in the library's resources (057's
    /// sign-up application names); a key the resources lack reads as itself.
    /// </summary>
    public static class LocalizedValueExtensions
    {
        public static string LV(this string key)
        {
            return Resources.ResourceManager.GetString(key) ?? key;
        }
    }
}

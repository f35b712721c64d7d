/*
 * Loads and returns the application's Config settings object.
 */
namespace VALSAFEN.Client.Core.Settings
{
    public interface IConfigProvider
    {
        Config LoadConfig();
    }
}

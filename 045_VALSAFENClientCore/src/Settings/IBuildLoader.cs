/*
 * Exposes the Build object provided by this loader.
 */
namespace VALSAFEN.Client.Core.Settings
{
    public interface IBuildLoader
    {
        Build Build { get; }
    }
}

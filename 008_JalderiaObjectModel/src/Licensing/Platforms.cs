/*
 * Licensing platform: Workstation is 0 and Server is 1.
 */
namespace Jalderia.ObjectModel.Licensing
{
    public enum Platforms
    {
        Workstation = 0,
        Server
    }
}

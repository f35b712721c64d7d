/*
 * Another single sign-on configuration type that declares no members.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Sso
{
    public class UrlMetadataSsoConfiguration
    {
    }
}

/*
 * Two endpoint modes, Convenient and Strict, numbered from 1, so 0 matches neither.
 */
namespace VALSAFEN.Client.Core.Secure.Container
{
    public enum PrimeEndpointMode
    {
        Convenient = 1,
        Strict = 2
    }
}

/*
 * Contract for objects exposing a settable MethodResult through a Result property.
 */
namespace VALSAFEN.Contracts.Shared
{
    public interface IMethodResultKeeperStrict
    {
        MethodResult Result { get; set; }
    }
}

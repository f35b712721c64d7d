/*
 * Lets a type expose a readable and writable SystemName string.
 */
namespace VALSAFEN.Contracts.CentralManagement.DataContracts
{
    public interface IDeviceNameProvider
    {
        string SystemName { get; set; }
    }
}

/*
 * Share kinds; Special equals int.MinValue, so only the sign bit is set.
 */
namespace DorbeVex.Client.Library.UI.Netview
{
  public enum ShareType
  {
    Disk = 0,
    Printer = 1,
    Device = 2,
    IPC = 3,
    Special = -2147483648,
  }
}

/*
 * Kinds of computer address: none, other, NetBIOS or DNS name.
 */
namespace Jalderia.Base
{
  public enum ComputerAddressType : long
  {
    None    = 0,
    Other   = 1,
    Netbios = 2,
    Dns     = 3,
  }
}

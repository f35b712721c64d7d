/*
 * Numeric codes for computer fields that searches can name. The numbers skip 4, 5, 12 and 26.
 */
namespace Jalderia.Base
{
  public enum ComputerSearchFields : long
  {
    Id = 1,
    Address = 2,
    MachineName = 3,
    Port = 6,
    PortIc = 7,
    Role = 8,
    State = 9,
    CreationTime = 10,
    ModificationTime = 11,
    ReplicaTime = 13,
    PortTr = 14,
    OperatingSystemVersion = 15,
    OperatingSystemIsWorkStation = 16,
    OperatingSystem64Bit = 17,
    TimeZoneInfo = 18,
    RequireAlignment = 19,
    DistinguishedName = 20,
    Domain = 21,
    Workgroup = 22,
    ADFolder = 23,
    PortSc = 24,
    PortIcSc = 25,
    PortAd = 27,
    PortIcAd = 28
  }
}

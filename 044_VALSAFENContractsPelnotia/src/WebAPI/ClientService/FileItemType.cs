/*
 * Kind of a file listing entry, file 0 or folder 1; it is not marked as a data contract.
 */
namespace VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService
{
  public enum FileItemType
  {
    File = 0,
    Folder = 1
  }
}

/*
 * Ways a product is licensed; it has no attributes, so the values are the implicit 0, 1 and 2.
 */
namespace VALSAFEN.Contracts.Pelnotia.UserAccount
{
  public enum ProductLicenseType
  {
    None,
    SerialNumber,
    File
  }
}

/*
 * Validation levels from None (0) up to High (3).
 */
namespace Jalderia.Base
{
  public enum PolicyValidationLevel
  {
    None,
    Low,
    Medium,
    High,
  }
}

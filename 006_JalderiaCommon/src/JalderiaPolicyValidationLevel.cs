/*
 * Levels 0 to 3; numeric comparison orders None below High.
 */
namespace Jalderia.Common
{
    public enum JalderiaPolicyValidationLevel : int
    {
        None = 0,
        Low  = 1,
        Medium = 2,
        High = 3
    }
}

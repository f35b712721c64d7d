/*
 * Contract for testing one string against a pattern.
 */
namespace VALSAFEN.SharedEverywhere.Filtering
{
    public interface IMatcher
    {
        bool IsMatch(string value);
    }
}

/*
 * Contract for testing whether a string value matches some criterion.
 */
namespace VALSAFEN.SharedEverywhere.Filtering
{
    public interface IMatcher
    {
        bool IsMatch(string value);
    }
}

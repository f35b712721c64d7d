/*
 * Contract for deciding whether a path passes a filter.
 */
namespace VALSAFEN.SharedEverywhere.Filtering
{
    public interface IFilterPathsProcessor
    {
        FilterMethods FilterMethod { get; }
        bool Filter(string physicalPath);
    }
}

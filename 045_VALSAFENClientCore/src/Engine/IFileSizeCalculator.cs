using VALSAFEN.Client.Core.Helpers;

namespace VALSAFEN.Client.Core.Engine
{
    /// <summary>
    /// Adds up the size of the given folders and files before a backup.
    /// </summary>
    public interface IFileSizeCalculator
    {
        Total CalculateTotal(string[] folders, string[] files);
    }
}

/*
 * File filter mode with explicit values: no filter, include files, exclude files.
 */
namespace DorbeVex.Client.Library.Core
{
    public enum FilterType
    {
        NoFilter = 0,

        IncludeFile = 1,

        ExcludeFile = 2
    }
}

/*
 * Partition table layout: Unknown is 0, then MBR is 1, GPT 2 and APM 3.
 */
namespace Jalderia.ObjectModel.Physical
{
    public enum LayoutType
    {
        Unknown = 0,
        MBR,
        GPT,
        APM
    }
}

/*
 * Dynamic disk kind stored as a uint starting at 1, so LVM is 1 and LDM is 2; no member has the
 * value zero.
 */
namespace Jalderia.ObjectModel.Physical
{
    public enum DynamicType : uint
    {
        LVM = 1,
        LDM
    }
}

/*
 * Dynamic volume layout stored as a uint and numbered in order, from Default at 0 and Invalid at 1
 * up to Zero at 10.
 */
namespace Jalderia.ObjectModel.Physical
{
    public enum DynamicVolumeType : uint
    {
        Default = 0,
        Invalid,
        Simple,
        Spanned,
        Stripe,
        Raid5,
        Mirror,
        MultiSimple,
        Snapshot,
        SnapshotOrig,
        Zero
    }
}

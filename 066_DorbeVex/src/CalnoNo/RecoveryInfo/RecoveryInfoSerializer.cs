/*
 * Declares a callback signature that takes a single int count.
 */
namespace CalnoNo.RecoveryInfo
{
    public delegate void RefreshPartFinished(int count);
}

/*
 * Turns a recovery progress into a whole-number percentage, returned as float, clamped to 0–100.
 * Failed bytes count as processed alongside completed and in-progress bytes.
 */
using System;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
	public static class RecoveryProgressExt
    {
        public static float GetProgressPercentage(this IRecoveryProgress recoveryProgress)
        {
            return MakePercentage(recoveryProgress.CompletedSize + recoveryProgress.InProgressSize + recoveryProgress.FailedSize, recoveryProgress.TotalSize);
        }

        private static int MakePercentage(long currentVal, long totalVal)
        {
            // An empty or negative total, or nothing processed yet, reads as 0 and avoids dividing
            // by zero.
            if (totalVal <= 0 || currentVal <= 0)
            {
                return 0;
            }

            // Convert.ToInt32 on a decimal rounds halves to even. For example, 1 of 8 gives 12.5,
            // which becomes 12, while 3 of 8 gives 37.5, which becomes 38.
            int num = Convert.ToInt32(currentVal / (decimal)totalVal * 100m);
            if (num > 100)
            {
                return 100;
            }

            return num >= 0 ? num : 0;
        }
    }
}

/*
 * Keeps integers, given as text or as numbers, inside an inclusive range, and steps a text value
 * up or down by one within it; the string overload parses first, then hands off to the int
 * overload.
 */
using System;

namespace VALSAFEN.UI.Shared
{
    public static class MathUtil
    {
        public static int IncrementDecrementNumber(string num, int minValue, int maxVal, bool increment)
        {
            int currentNum = ValidateNumber(num, minValue, maxVal);

            if (increment)
            {
                // The increment stops at maxVal: with range 1..10, "10" stays 10 and "4" gives 5.
                currentNum = Math.Min(currentNum + 1, maxVal);
            }
            else
            {
                // Decrement floors at minValue, so the result stays within the range.
                currentNum = Math.Max(currentNum - 1, minValue);
            }

            return currentNum;
        }

        public static int ValidateNumber(string newNum, int minValue, int maxValue)
        {
            if (!int.TryParse(newNum, out int originalNum))
            {
                return 0;
            }

            return ValidateNumber(originalNum, minValue, maxValue);
        }

        public static int ValidateNumber(int newNum, int minValue, int maxValue)
        {
            // The value is raised to minValue, then capped at maxValue: in 1..10, 15 becomes 10
            // and -3 becomes 1.
            newNum = Math.Max(newNum, minValue);
            newNum = Math.Min(newNum, maxValue);
            return newNum;
        }
    }
}

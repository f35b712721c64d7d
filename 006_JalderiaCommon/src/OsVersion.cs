/*
 * Serializable operating system identifier stored as a long, with values grouped in ranges.
 * Windows releases occupy 0 to 15 and generic Linux sits at 30 and 31. Each remaining family
 * starts at a multiple of ten from 40 upward, and its specific releases follow the base value one
 * by one.
 */
using System;

namespace Jalderia.Common
{
    [Serializable]
    public enum OsVersion : long
    {
        Undefined = 0,
        WindowsOld = 1,
        Windows2000 = 2,
        WindowsXP = 3,
        Windows2003 = 4,
        Windows2003R2 = 5,
        WindowsVista = 6,
        Windows2008 = 7,
        Windows2008R2 = 8,
        Windows7 = 9,
        /// <summary>
        /// Values do not follow release order: WindowsNew is 10, below Windows8 at 11 and the
        /// releases after it, so comparing numbers does not compare Windows ages.
        /// </summary>
        WindowsNew = 10,//Jalderia.OS plugin dll Far future windows systems not defined in Windows versions sense
        Windows8 = 11,
        Windows2012 = 12,
        Windows2012R2 = 13,
        Windows8_1 = 14,
        Windows10 = 15,

        Linux86 = 30,
        Linux64 = 31,

        OpenSuse = 40,
        OpenSuse10_2 = 41,
        OpenSuse10_3 = 42,
        OpenSuse11_0 = 43,
        OpenSuse11_1 = 44,
        OpenSuse11_2 = 45,
        OpenSuse11_3 = 46,
        OpenSuse11_4 = 47,
        OpenSuse12_1 = 48,
        OpenSuse12_2 = 49,
        OpenSuse12_3 = 50,
        OpenSuse13_1 = 51,
        OpenSuse13_2 = 52,

        /// <summary>
        /// Each Ubuntu release adds one to the base 60, so Ubuntu4_10 is 61 and Ubuntu15_10 is 83;
        /// the next family starts at 90.
        /// </summary>
        Ubuntu = 60,
        Ubuntu4_10 = 61,
        Ubuntu5_04 = 62,
        Ubuntu5_10 = 63,
        Ubuntu6_04 = 64,
        Ubuntu6_10 = 65,
        Ubuntu7_04 = 66,
        Ubuntu7_10 = 67,
        Ubuntu8_04 = 68,
        Ubuntu8_10 = 69,
        Ubuntu9_04 = 70,
        Ubuntu9_10 = 71,
        Ubuntu10_04 = 72,
        Ubuntu10_10 = 73,
        Ubuntu11_04 = 74,
        Ubuntu11_10 = 75,
        Ubuntu12_04 = 76,
        Ubuntu12_10 = 77,
        Ubuntu13_04 = 78,
        Ubuntu13_10 = 79,
        Ubuntu14_04 = 80,
        Ubuntu14_10 = 81,
        Ubuntu15_04 = 82,
        Ubuntu15_10 = 83,

        RedHat = 90,

        Mandrake = 100,

        Solaris = 110,

        AIX = 120,

        Debian = 130
    }
}

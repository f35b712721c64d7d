/*
 * Holds grid geometry and codeword layout for versions 1 to 15, which the encoder pairs with level
 * M. Table is indexed directly by version number, leaving slot 0 null. Every entry satisfies
 * DataCodewords = Group1BlockCount × Group1DataCodewords + Group2BlockCount × Group2DataCodewords,
 * and TotalCodewords = DataCodewords + blocks × EcCodewordsPerBlock.
 */
namespace Integration.QrCode
{
    internal static class QrVersionTable
    {
        /// <summary>
        /// One version's layout; the encoder reads it to size the bit stream, split the blocks and
        /// size the final codeword array.
        /// </summary>
        public sealed class VersionInfo
        {
            public int Version;
            public int TotalCodewords;
            public int DataCodewords;
            /// <summary>
            /// Every block of the version has the same EC length, in both groups.
            /// </summary>
            public int EcCodewordsPerBlock;
            public int Group1BlockCount;
            public int Group1DataCodewords;
            /// <summary>
            /// Where group 2 is non-empty, its blocks hold one more data byte than group 1; a zero
            /// count means all blocks are the same size.
            /// </summary>
            public int Group2BlockCount;
            public int Group2DataCodewords;
            /// <summary>
            /// Each coordinate is paired with every other as a row and column; the builder skips
            /// pairs that fall inside finders, and version 1 has none.
            /// </summary>
            public int[] AlignmentCenters;
        }

        public static readonly VersionInfo[] Table;

        public const int MaxVersion = 15;

        /// <summary>
        /// Length of the byte-count field: 8 bits up to version 9, and 16 bits from version 10.
        /// </summary>
        public static int CharCountIndicatorBits(int version)
        {
            return version <= 9 ? 8 : 16;
        }

        public static int ModuleSize(int version)
        {
            // Grid side: 21 at version 1, 77 at version 15.
            return 4 * version + 17;
        }

        static QrVersionTable()
        {
            // Sixteen slots so that Table[MaxVersion] is a valid index.
            var v = new VersionInfo[16];
            v[1] = new VersionInfo { Version = 1, TotalCodewords = 26, DataCodewords = 16, EcCodewordsPerBlock = 10, Group1BlockCount = 1, Group1DataCodewords = 16, Group2BlockCount = 0, Group2DataCodewords = 0, AlignmentCenters = new int[0] };
            v[2] = new VersionInfo { Version = 2, TotalCodewords = 44, DataCodewords = 28, EcCodewordsPerBlock = 16, Group1BlockCount = 1, Group1DataCodewords = 28, Group2BlockCount = 0, Group2DataCodewords = 0, AlignmentCenters = new int[] { 6, 18 } };
            v[3] = new VersionInfo { Version = 3, TotalCodewords = 70, DataCodewords = 44, EcCodewordsPerBlock = 26, Group1BlockCount = 1, Group1DataCodewords = 44, Group2BlockCount = 0, Group2DataCodewords = 0, AlignmentCenters = new int[] { 6, 22 } };
            v[4] = new VersionInfo { Version = 4, TotalCodewords = 100, DataCodewords = 64, EcCodewordsPerBlock = 18, Group1BlockCount = 2, Group1DataCodewords = 32, Group2BlockCount = 0, Group2DataCodewords = 0, AlignmentCenters = new int[] { 6, 26 } };
            v[5] = new VersionInfo { Version = 5, TotalCodewords = 134, DataCodewords = 86, EcCodewordsPerBlock = 24, Group1BlockCount = 2, Group1DataCodewords = 43, Group2BlockCount = 0, Group2DataCodewords = 0, AlignmentCenters = new int[] { 6, 30 } };
            v[6] = new VersionInfo { Version = 6, TotalCodewords = 172, DataCodewords = 108, EcCodewordsPerBlock = 16, Group1BlockCount = 4, Group1DataCodewords = 27, Group2BlockCount = 0, Group2DataCodewords = 0, AlignmentCenters = new int[] { 6, 34 } };
            v[7] = new VersionInfo { Version = 7, TotalCodewords = 196, DataCodewords = 124, EcCodewordsPerBlock = 18, Group1BlockCount = 4, Group1DataCodewords = 31, Group2BlockCount = 0, Group2DataCodewords = 0, AlignmentCenters = new int[] { 6, 22, 38 } };
            v[8] = new VersionInfo { Version = 8, TotalCodewords = 242, DataCodewords = 154, EcCodewordsPerBlock = 22, Group1BlockCount = 2, Group1DataCodewords = 38, Group2BlockCount = 2, Group2DataCodewords = 39, AlignmentCenters = new int[] { 6, 24, 42 } };
            // Version 9 has 3 × 36 + 2 × 37 = 182 data bytes, plus 5 × 22 EC bytes for 292 in
            // total. After a 12-bit header it holds at most 180 payload bytes.
            v[9] = new VersionInfo { Version = 9, TotalCodewords = 292, DataCodewords = 182, EcCodewordsPerBlock = 22, Group1BlockCount = 3, Group1DataCodewords = 36, Group2BlockCount = 2, Group2DataCodewords = 37, AlignmentCenters = new int[] { 6, 26, 46 } };
            v[10] = new VersionInfo { Version = 10, TotalCodewords = 346, DataCodewords = 216, EcCodewordsPerBlock = 26, Group1BlockCount = 4, Group1DataCodewords = 43, Group2BlockCount = 1, Group2DataCodewords = 44, AlignmentCenters = new int[] { 6, 28, 50 } };
            v[11] = new VersionInfo { Version = 11, TotalCodewords = 404, DataCodewords = 254, EcCodewordsPerBlock = 30, Group1BlockCount = 1, Group1DataCodewords = 50, Group2BlockCount = 4, Group2DataCodewords = 51, AlignmentCenters = new int[] { 6, 30, 54 } };
            v[12] = new VersionInfo { Version = 12, TotalCodewords = 466, DataCodewords = 290, EcCodewordsPerBlock = 22, Group1BlockCount = 6, Group1DataCodewords = 36, Group2BlockCount = 2, Group2DataCodewords = 37, AlignmentCenters = new int[] { 6, 32, 58 } };
            v[13] = new VersionInfo { Version = 13, TotalCodewords = 532, DataCodewords = 334, EcCodewordsPerBlock = 22, Group1BlockCount = 8, Group1DataCodewords = 37, Group2BlockCount = 1, Group2DataCodewords = 38, AlignmentCenters = new int[] { 6, 34, 62 } };
            v[14] = new VersionInfo { Version = 14, TotalCodewords = 581, DataCodewords = 365, EcCodewordsPerBlock = 24, Group1BlockCount = 4, Group1DataCodewords = 40, Group2BlockCount = 5, Group2DataCodewords = 41, AlignmentCenters = new int[] { 6, 26, 46, 66 } };
            v[MaxVersion] = new VersionInfo { Version = MaxVersion, TotalCodewords = 655, DataCodewords = 415, EcCodewordsPerBlock = 24, Group1BlockCount = 5, Group1DataCodewords = 41, Group2BlockCount = 5, Group2DataCodewords = 42, AlignmentCenters = new int[] { 6, 26, 48, 70 } };
            Table = v;
        }
    }
}

/*
 * Lays out one QR symbol on a square grid where true means dark. Function patterns are drawn first
 * and marked in _reserved, and data placement and masking skip those cells. The data bits fill the
 * remaining cells in a zigzag. Build then tries each of the eight masks on the shared _modules
 * grid, undoing each by flipping again, and keeps a clone of the lowest-penalty result, to which
 * the version information is added last.
 */
using System;

namespace Integration.QrCode
{
    internal sealed class QrMatrixBuilder
    {
        private readonly int _version;
        private readonly QrEcLevel _ecLevel;
        private readonly int _size;
        private readonly bool[,] _modules;
        /// <summary>
        /// Same shape as _modules; a true cell belongs to a finder, alignment, timing, format or
        /// version area.
        /// </summary>
        private readonly bool[,] _reserved;

        public QrMatrixBuilder(int version, QrEcLevel ecLevel)
        {
            _version = version;
            _ecLevel = ecLevel;
            _size = QrVersionTable.ModuleSize(version);
            _modules = new bool[_size, _size];
            _reserved = new bool[_size, _size];
        }

        public int Size { get { return _size; } }

        public bool[,] Build(byte[] interleavedData)
        {
            // Finders are drawn first so DrawAlignmentPatterns can skip centres already inside
            // them.
            DrawFinder(0, 0);
            DrawFinder(_size - 7, 0);
            DrawFinder(0, _size - 7);
            DrawSeparators();
            DrawAlignmentPatterns();
            DrawTimingPatterns();
            ReserveFormatAndVersion();
            // Sets the fixed dark module at row 4 * version + 9, column 8, which is row 13 of the
            // 21-module version 1.
            _modules[4 * _version + 9, 8] = true;
            _reserved[4 * _version + 9, 8] = true;
            PlaceData(interleavedData);

            int bestMask = 0;
            int bestPenalty = int.MaxValue;
            bool[,] bestMatrix = null;
            for (int m = 0; m < 8; m++)
            {
                ApplyMask(m);
                ApplyFormatInfo(m);
                int penalty = ComputePenalty();
                // The strict comparison keeps the earliest mask when penalties tie.
                if (penalty < bestPenalty)
                {
                    bestPenalty = penalty;
                    bestMask = m;
                    bestMatrix = (bool[,])_modules.Clone();
                }
                // Flipping the same cells again restores the unmasked data before the next mask.
                // Format cells are reserved, so the next ApplyFormatInfo simply overwrites them.
                ApplyMask(m);
            }

            ApplyMask(bestMask);
            ApplyFormatInfo(bestMask);
            if (_version >= 7) ApplyVersionInfo();
            // Version blocks are written into the clone because the clone is the grid that gets
            // returned.
            if (_version >= 7) ApplyVersionInfoTo(bestMatrix);
            return bestMatrix;
        }

        /// <summary>
        /// Draws a 7x7 finder whose top-left corner is at (row, col), plus a light one-module
        /// border that is clipped at the grid edge. All of these up to 9x9 cells become reserved.
        /// </summary>
        private void DrawFinder(int row, int col)
        {
            for (int r = -1; r <= 7; r++)
            {
                for (int c = -1; c <= 7; c++)
                {
                    int rr = row + r, cc = col + c;
                    if (rr < 0 || cc < 0 || rr >= _size || cc >= _size) continue;
                    // The dark cells are the outer ring (offsets 0 and 6) and the 3x3 core
                    // (offsets 2 to 4); offsets -1 and 7 stay light.
                    bool dark = (r >= 0 && r <= 6 && (c == 0 || c == 6)) ||
                                (c >= 0 && c <= 6 && (r == 0 || r == 6)) ||
                                (r >= 2 && r <= 4 && (c >= 2 && c <= 4));
                    _modules[rr, cc] = dark;
                    _reserved[rr, cc] = true;
                }
            }
        }

        private void DrawSeparators()
        {
            // Finder patterns already reserve a 1-module ring; no extra cells required beyond that.
        }

        /// <summary>
        /// Every pair of centres is tried. For version 2, with centres 6 and 18, only (18, 18) is
        /// drawn, because the other three lie inside finders.
        /// </summary>
        private void DrawAlignmentPatterns()
        {
            int[] centers = QrVersionTable.Table[_version].AlignmentCenters;
            for (int i = 0; i < centers.Length; i++)
            {
                for (int j = 0; j < centers.Length; j++)
                {
                    int row = centers[i], col = centers[j];
                    if (_reserved[row, col]) continue;
                    DrawAlignment(row, col);
                }
            }
        }

        private void DrawAlignment(int row, int col)
        {
            // There is no bounds check, so each centre must be at least two cells from the grid
            // edge.
            for (int dr = -2; dr <= 2; dr++)
            {
                for (int dc = -2; dc <= 2; dc++)
                {
                    int rr = row + dr, cc = col + dc;
                    int abs = Math.Abs(dr), absC = Math.Abs(dc);
                    bool dark = (abs == 2) || (absC == 2) || (dr == 0 && dc == 0);
                    _modules[rr, cc] = dark;
                    _reserved[rr, cc] = true;
                }
            }
        }

        private void DrawTimingPatterns()
        {
            // Timing runs along row 6 and column 6 between the finders, dark at even indices;
            // cells already taken by alignment patterns keep their colour.
            for (int i = 8; i < _size - 8; i++)
            {
                if (!_reserved[6, i])
                {
                    _modules[6, i] = (i % 2) == 0;
                    _reserved[6, i] = true;
                }
                if (!_reserved[i, 6])
                {
                    _modules[i, 6] = (i % 2) == 0;
                    _reserved[i, 6] = true;
                }
            }
        }

        /// <summary>
        /// Reserves both format copies: row 8 and column 8 near the top-left, and the last eight
        /// cells of row 8 and of column 8. From version 7 it also reserves the two 6x3 version
        /// blocks.
        /// </summary>
        private void ReserveFormatAndVersion()
        {
            for (int i = 0; i < 9; i++)
            {
                if (!_reserved[8, i]) _reserved[8, i] = true;
                if (!_reserved[i, 8]) _reserved[i, 8] = true;
            }
            for (int i = 0; i < 8; i++)
            {
                _reserved[8, _size - 1 - i] = true;
                _reserved[_size - 1 - i, 8] = true;
            }
            if (_version >= 7)
            {
                for (int r = 0; r < 6; r++)
                {
                    for (int dr = 0; dr < 3; dr++)
                    {
                        _reserved[r, _size - 11 + dr] = true;
                    }
                }
                for (int c = 0; c < 6; c++)
                {
                    for (int dc = 0; dc < 3; dc++)
                    {
                        _reserved[_size - 11 + dc, c] = true;
                    }
                }
            }
        }

        /// <summary>
        /// Walks two-column strips from the right edge leftwards, alternating up and down, filling
        /// the right column of each pair first and skipping reserved cells. Bits are read
        /// most-significant first, and any cells left after the data runs out are set light.
        /// </summary>
        private void PlaceData(byte[] data)
        {
            int bitCount = data.Length * 8;
            int idx = 0;
            bool upward = true;
            for (int right = _size - 1; right > 0; right -= 2)
            {
                // Column 6 holds timing, so the strip moves one column left; at size 21 the strips
                // start at 20, 18, ..., 8, then 5, 3 and 1.
                if (right == 6) right--;
                for (int i = 0; i < _size; i++)
                {
                    int row = upward ? _size - 1 - i : i;
                    for (int w = 0; w < 2; w++)
                    {
                        int col = right - w;
                        if (_reserved[row, col]) continue;
                        bool bit = false;
                        if (idx < bitCount)
                        {
                            bit = ((data[idx >> 3] >> (7 - (idx & 7))) & 1) == 1;
                            idx++;
                        }
                        _modules[row, col] = bit;
                    }
                }
                upward = !upward;
            }
        }

        /// <summary>
        /// Returns true where the given mask flips the module at row r, column c; any other mask
        /// number flips nothing.
        /// </summary>
        private bool MaskBit(int mask, int r, int c)
        {
            switch (mask)
            {
                case 0: return ((r + c) % 2) == 0;
                case 1: return ((r) % 2) == 0;
                case 2: return (c % 3) == 0;
                case 3: return ((r + c) % 3) == 0;
                case 4: return (((r / 2) + (c / 3)) % 2) == 0;
                case 5: return (((r * c) % 2) + (r * c) % 3) == 0;
                case 6: return ((((r * c) % 2) + (r * c) % 3) % 2) == 0;
                case 7: return ((((r + c) % 2) + (r * c) % 3) % 2) == 0;
                default: return false;
            }
        }

        /// <summary>
        /// Flips unreserved cells only, so applying the same mask twice leaves the grid unchanged.
        /// </summary>
        private void ApplyMask(int mask)
        {
            for (int r = 0; r < _size; r++)
            {
                for (int c = 0; c < _size; c++)
                {
                    if (_reserved[r, c]) continue;
                    if (MaskBit(mask, r, c)) _modules[r, c] = !_modules[r, c];
                }
            }
        }

        /// <summary>
        /// Writes the 15-bit format word twice. Near the top-left, bits 0-5 go down column 8, bit 6
        /// goes to row 7 to skip timing, bits 7 and 8 go to (8, 8) and (8, 7), and bits 9-14 run
        /// along row 8 from column 5 to 0. The second copy places bits 0-7 along row 8 from the
        /// right edge inward, and bits 8-14 down column 8 from row size - 7.
        /// </summary>
        private void ApplyFormatInfo(int mask)
        {
            int info = Bch.FormatInfo(_ecLevel, mask);
            for (int i = 0; i < 15; i++)
            {
                bool bit = ((info >> i) & 1) == 1;
                int r, c;
                if (i <= 5) { r = i; c = 8; }
                else if (i == 6) { r = 7; c = 8; }
                else if (i == 7) { r = 8; c = 8; }
                else if (i == 8) { r = 8; c = 7; }
                else { r = 8; c = 14 - i; }
                _modules[r, c] = bit;

                if (i < 8) { r = 8; c = _size - 1 - i; }
                else { r = _size - 15 + i; c = 8; }
                _modules[r, c] = bit;
            }
            // Sets the dark module again, since size - 8 equals 4 * version + 9.
            _modules[_size - 8, 8] = true;
        }

        private void ApplyVersionInfo()
        {
            ApplyVersionInfoTo(_modules);
        }

        /// <summary>
        /// Bit i goes to row i / 3, column size - 11 + i % 3 (the top-right block), and is mirrored
        /// to the bottom-left block. For example, bit 0 lands at (0, size - 11) and at (size - 11,
        /// 0).
        /// </summary>
        private void ApplyVersionInfoTo(bool[,] target)
        {
            int info = Bch.VersionInfo(_version);
            for (int i = 0; i < 18; i++)
            {
                bool bit = ((info >> i) & 1) == 1;
                int row = _size - 11 + (i % 3);
                int col = i / 3;
                target[col, row] = bit;
                target[row, col] = bit;
            }
        }

        /// <summary>
        /// Adds up four penalty rules over the current _modules; the lowest total wins the mask
        /// choice.
        /// </summary>
        private int ComputePenalty()
        {
            int penalty = 0;

            // Rule 1: runs of 5+ same-colour modules.
            for (int r = 0; r < _size; r++)
            {
                int runLen = 1;
                for (int c = 1; c < _size; c++)
                {
                    if (_modules[r, c] == _modules[r, c - 1])
                    {
                        runLen++;
                    }
                    else
                    {
                        // A run of n ≥ 5 adds n - 2, so a run of seven adds 5. The check after the
                        // loop catches runs that reach the edge.
                        if (runLen >= 5) penalty += 3 + (runLen - 5);
                        runLen = 1;
                    }
                }
                if (runLen >= 5) penalty += 3 + (runLen - 5);
            }
            for (int c = 0; c < _size; c++)
            {
                int runLen = 1;
                for (int r = 1; r < _size; r++)
                {
                    if (_modules[r, c] == _modules[r - 1, c])
                    {
                        runLen++;
                    }
                    else
                    {
                        if (runLen >= 5) penalty += 3 + (runLen - 5);
                        runLen = 1;
                    }
                }
                if (runLen >= 5) penalty += 3 + (runLen - 5);
            }

            // Rule 2: solid 2x2 blocks.
            for (int r = 0; r < _size - 1; r++)
            {
                for (int c = 0; c < _size - 1; c++)
                {
                    bool v = _modules[r, c];
                    // Overlapping windows each count, so a solid 3x3 area adds 4 × 3 = 12.
                    if (_modules[r + 1, c] == v && _modules[r, c + 1] == v && _modules[r + 1, c + 1] == v)
                    {
                        penalty += 3;
                    }
                }
            }

            // Rule 3: finder-pattern-like sequences.
            for (int i = 0; i < _size; i++)
            {
                for (int j = 0; j < _size - 10; j++)
                {
                    // Each matching window adds 40; the vertical call passes j as the column and i
                    // as the start row.
                    if (MatchPattern(i, j, true)) penalty += 40;
                    if (MatchPattern(j, i, false)) penalty += 40;
                }
            }

            // Rule 4: dark/light balance.
            int dark = 0;
            for (int r = 0; r < _size; r++)
            {
                for (int c = 0; c < _size; c++)
                {
                    if (_modules[r, c]) dark++;
                }
            }
            int total = _size * _size;
            // Uses an integer percentage and adds 10 for every full 5 points away from 50. With
            // 441 modules and 240 dark, 24000 / 441 = 54, a deviation of 4, so no penalty.
            int pct = (dark * 100) / total;
            int dev = Math.Abs(pct - 50);
            int k = dev / 5;
            penalty += k * 10;

            return penalty;
        }

        private bool MatchPattern(int a, int b, bool horizontal)
        {
            if (MatchSubrun(a, b, horizontal)) return true;
            return false;
        }

        /// <summary>
        /// Tests an 11-module window starting at row a, column b, or down column a from row b. It
        /// checks two layouts: the finder pattern followed by four light cells, and four light
        /// cells followed by the pattern. A window that runs past the grid counts as no match.
        /// </summary>
        private bool MatchSubrun(int a, int b, bool horizontal)
        {
            for (int leading = 0; leading < 2; leading++)
            {
                bool ok = true;
                for (int i = 0; i < 11; i++)
                {
                    bool expected;
                    if (leading == 0)
                    {
                        expected = i < 7 ? FinderRunPattern[i] : false;
                    }
                    else
                    {
                        expected = i >= 4 && FinderRunPattern[i - 4];
                    }

                    int r = horizontal ? a : b + i;
                    int c = horizontal ? b + i : a;
                    if (r >= _size || c >= _size) { ok = false; break; }
                    if (_modules[r, c] != expected) { ok = false; break; }
                }
                if (ok) return true;
            }
            return false;
        }

        /// <summary>
        /// Dark, light, three dark, light, dark: the finder's 1:1:3:1:1 cross-section.
        /// </summary>
        private static readonly bool[] FinderRunPattern = new bool[] {
            true, false, true, true, true, false, true
        };
    }
}

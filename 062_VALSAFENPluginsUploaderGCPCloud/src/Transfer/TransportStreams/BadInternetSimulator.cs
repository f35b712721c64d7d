/*
 * Injects random upload-chunk failures for testing. The on/off switch and seven failure rates are
 * read from ApplicationSettings once, when the class initializes. A chunk's size picks a grade,
 * and the chunk fails when a uniform random number in [0,1) falls below that grade's rate.
 */
using System;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.SharedEverywhere;

namespace VALSAFEN.Plugins.Uploader.GCPCloud.Transfer.TransportStreams
{
    public static class BadInternetSimulator
    {
        private static readonly bool _enabled = ApplicationSettings.BadInternetSimulate;
        private static readonly double _grade0FailRate = ApplicationSettings.BadInternetGrade0FailRate;
        private static readonly double _grade1FailRate = ApplicationSettings.BadInternetGrade1FailRate;
        private static readonly double _grade2FailRate = ApplicationSettings.BadInternetGrade2FailRate;
        private static readonly double _grade3FailRate = ApplicationSettings.BadInternetGrade3FailRate;
        private static readonly double _grade4FailRate = ApplicationSettings.BadInternetGrade4FailRate;
        private static readonly double _grade5FailRate = ApplicationSettings.BadInternetGrade5FailRate;
        private static readonly double _grade6FailRate = ApplicationSettings.BadInternetGrade6FailRate;

        private static readonly Random Random = new Random();

        public static bool IsChunkFailed(long size)
        {
            // When disabled, no chunk ever fails, so IsChunkSucceeded always returns true.
            if (!_enabled) { return false; }

            // Integer division by 256.KB(): sizes under one unit give grade 0, two and a half
            // units give grade 2, and six units or more all share the grade 6 rate.
            var grade = size / 256.KB();
            var val = Random.NextDouble();
            return grade switch
            {
                0 => val < _grade0FailRate,
                1 => val < _grade1FailRate,
                2 => val < _grade2FailRate,
                3 => val < _grade3FailRate,
                4 => val < _grade4FailRate,
                5 => val < _grade5FailRate,
                _ => val < _grade6FailRate,
            };
        }

        public static bool IsChunkSucceeded(long size)
        {
            return !IsChunkFailed(size);
        }
    }
}

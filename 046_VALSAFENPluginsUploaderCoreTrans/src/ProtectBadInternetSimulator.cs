/*
 * A test aid: when the ProtectBadInternetSimulate setting is on, it makes the Protect call in
 * CloudPackageBase throw a WebException, which that call then retries.
 */
using System;
using System.Net;
using VALSAFEN.Client.Core.Settings;

namespace VALSAFEN.Plugins.Uploader.Core.Transfer
{
    public class ProtectBadInternetSimulator
    {
        private readonly bool _enabled = ApplicationSettings.ProtectBadInternetSimulate;
        private const double _failRate = 0.7;

        private readonly Random _rnd = new Random();

        public void SimulateFail()
        {
            if (!_enabled)
                return;

            var chance = _rnd.NextDouble();
            // Draws below 0.7 pass, so the exception is thrown only for draws of 0.7 or higher.
            if (chance < _failRate)
                return;

            throw new WebException("Bad internet simulator failed the request.");
        }
    }
}

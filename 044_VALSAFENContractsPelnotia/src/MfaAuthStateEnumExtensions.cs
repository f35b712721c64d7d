/*
 * Keeps a static table that maps MfaAuthStateEnum values to text from the Strings resources, and
 * returns that text through Description. The static constructor creates the lock object and the
 * dictionary, then fills the table once. SetResources can be called again later to refill it. Any
 * state missing from the table is described by its enum name.
 */
using System.Collections.Generic;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;

namespace VALSAFEN.Contracts.Pelnotia
{
    public static class MfaAuthStateEnumExtensions
    {
        private static readonly Dictionary<MfaAuthStateEnum, string> _descriptions;
        private static readonly object _syncRoot;

        static MfaAuthStateEnumExtensions()
        {
            // The lock object must exist before SetResources runs, because SetResources locks on
            // it.
            _syncRoot = new object();
            _descriptions = new Dictionary<MfaAuthStateEnum, string>();

            SetResources();
        }

        public static void SetResources()
        {
            lock (_syncRoot)
            {
                // Clearing first lets repeated calls refill the table; without it, Dictionary.Add
                // would throw on the first duplicate key.
                _descriptions.Clear();
                _descriptions.Add(MfaAuthStateEnum.Unknown, Strings.MfaAuthStateEnumExtensions_Unknown);
                _descriptions.Add(MfaAuthStateEnum.Disabled, Strings.MfaAuthStateEnumExtensions_Disabled);
                _descriptions.Add(MfaAuthStateEnum.Ok, Strings.MfaAuthStateEnumExtensions_Ok);
                _descriptions.Add(MfaAuthStateEnum.NeedPin, Strings.MfaAuthStateEnumExtensions_NeedPin);
                _descriptions.Add(MfaAuthStateEnum.NeedValidPin, Strings.MfaAuthStateEnumExtensions_NeedValidPin);
                _descriptions.Add(MfaAuthStateEnum.MfaSrvIsDown, Strings.MfaAuthStateEnumExtensions_MfaSrvIsDown);
                _descriptions.Add(MfaAuthStateEnum.NeedDeviceId, Strings.MfaAuthStateEnumExtensions_NeedDeviceId);
                _descriptions.Add(MfaAuthStateEnum.ExecutorTokenIsInvalid, Strings.MfaAuthStateEnumExtensions_ExecutorTokenIsInvalid);
                _descriptions.Add(MfaAuthStateEnum.MfaInfoIsNotFound, Strings.MfaAuthStateEnumExtensions_MfaInfoIsNotFound);
                _descriptions.Add(MfaAuthStateEnum.UnexpectedError, Strings.MfaAuthStateEnumExtensions_UnexpectedError);
                _descriptions.Add(MfaAuthStateEnum.NeedPinButOkForBaAuthInPD, Strings.MfaAuthStateEnumExtensions_NeedPinButOkForBaAuthInPD);
            }
        }

        public static string Description(this MfaAuthStateEnum resultCode)
        {
            string description;
            // An unmapped value, such as an enum member with no entry above, falls back to its
            // ToString name instead of throwing.
            return _descriptions.TryGetValue(resultCode, out description)
                ? description
                : resultCode.ToString();
        }
    }
}

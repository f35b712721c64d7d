/*
 * Holds a multi-factor PIN with its kind, and maps an authentication state to the PIN kind that
 * state asks for.
 */
using System;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;

namespace DorbeVex.Client.Library.AppServices {
	public class MfaPin {
		readonly string _PinValue;
		readonly MfaPinType _Type;

		public MfaPin(string pin, MfaPinType type) {
			_PinValue = pin;
			_Type = type;
		}

		public string Pin => _PinValue;
		public MfaPinType Type => _Type;

		/// <summary>
		/// A null MfaPin converts to a null string rather than throwing.
		/// </summary>
		public static implicit operator string(MfaPin pin) {
			return pin?.Pin;
		}
	}

	public static class MfaPinTypeHelper {
		public static MfaPinType ToMfaPinType(this MfaAuthStateEnum state) {
			switch (state) {
				case MfaAuthStateEnum.EmailRequested:
					return MfaPinType.EmailSms;
				case MfaAuthStateEnum.TotpRequested:
					return MfaPinType.Totp;
				// Any state other than an email or TOTP request maps to None.
				default:
					return MfaPinType.None;
			}
		}
	}
}

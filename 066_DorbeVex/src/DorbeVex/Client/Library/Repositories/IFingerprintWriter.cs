/*
 * Disposable writer from OpenWriter that stores one Fingerprint per Write call.
 */
using VALSAFEN.Client.Core.Engines.Domain;
using System;
using DorbeVex.Client.Library.Core;

namespace DorbeVex.Client.Library.Repositories {
	public interface IFingerprintWriter : IDisposable {
		void Write(Fingerprint fingerprint);
	}
}

/*
 * Disposable reader that returns the stored Fingerprint for a given DataUnit.
 */
using VALSAFEN.Client.Core.Engines.Domain;
using System;
using DorbeVex.Client.Library.Core;

namespace DorbeVex.Client.Library.Repositories {
	public interface IFingerprintReader : IDisposable {
		Fingerprint Read(DataUnit unit);
	}
}

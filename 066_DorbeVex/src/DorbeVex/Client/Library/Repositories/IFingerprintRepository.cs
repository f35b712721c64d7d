/*
 * Fingerprint store that opens disposable readers and writers, and also writes a whole sequence in
 * one Write call.
 */
using VALSAFEN.Client.Core.Engines.Domain;
using System.Collections.Generic;
using DorbeVex.Client.Library.Core;

namespace DorbeVex.Client.Library.Repositories {
	public interface IFingerprintRepository {
		IFingerprintReader OpenReader();

		IFingerprintWriter OpenWriter();

		void Write(IEnumerable<Fingerprint> fingerprints);
	}
}

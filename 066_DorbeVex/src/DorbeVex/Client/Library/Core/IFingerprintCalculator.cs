/*
 * Produces a Fingerprint for a single DataUnit through Compute.
 */
using VALSAFEN.Client.Core.Engines.Domain;
namespace DorbeVex.Client.Library.Core {
	public interface IFingerprintCalculator {
		Fingerprint Compute(DataUnit unit);
	}
}

/*
 * Declares byte-sized AlgId values and a key encapsulator contract that wraps and unwraps a data
 * key with recipient keys, exposing WrappedSize.
 */
namespace VALSAFEN.Client.Core.Secure.Container
{
    public enum AlgId : byte
    {
        X25519HpkeChaChaPoly = 1,
        P256EciesAesGcm = 2
    }

    public interface IKeyEncapsulator
    {
        AlgId AlgId { get; }
        int WrappedSize { get; }
        byte[] Wrap(byte[] recipientPublicKey, byte[] dek);
        byte[] Unwrap(byte[] recipientPrivateKey, byte[] wrapped);
    }
}

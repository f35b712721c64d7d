/*
 * Byte-sized account security level, ranging from Regular at zero up to UltraSafePrime at three.
 */
namespace VALSAFEN.Client.Core.Engines.Domain
{
    public enum SecurityType : byte
    {
        Regular = 0,
        Ultrasafe = 1,
        UltrasafeMax = 2,
        UltraSafePrime = 3
    }
}

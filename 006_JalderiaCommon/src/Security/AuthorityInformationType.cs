/*
 * Byte-sized tag with three named values; Undefined is zero.
 */
namespace Jalderia.Common.Security
{
    public enum AuthorityInformationType : byte
    {
        Undefined = 0x00,
        TokenId = 0x2a,
        Credentials = 0x54
    }
}

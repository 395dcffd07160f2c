/*
 * Supplies an initialization vector and a password as byte arrays, with no salt member.
 */
namespace Solridex.InSync
{
    public interface IEncryptionSinkWithoutSalt
    {
        byte[] IV { get; }
        byte[] Password { get; }
    }
}

/*
 * An encryption service that also returns a key as a byte array.
 */
namespace Common.Utils.Encryption
{
    public interface IAESEncryptionService : IEncryptionService
    {
        byte[] GetPublicKey();
    }
}

/*
 * Encrypts and decrypts strings with AES in CFB mode. The key comes from GetPublicKey and the IV
 * from the first 16 bytes of GetPrivateKey, both supplied by subclasses. Text becomes bytes
 * through Encoding.Default, and the cipher bytes travel as Base64, so DecryptString reverses
 * EncryptString only while both keys and the encoding stay the same.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Common.Utils.Encryption
{
    public abstract class AESEncryptionService : IAESEncryptionService
    {
        public abstract byte[] GetPublicKey();
        protected abstract byte[] GetPrivateKey();



        public string EncryptString(string plainText)
        {
            var aes = Aes.Create();
            aes.Mode = CipherMode.CFB;
            aes.Key = GetPublicKey();
            // Take(16) trims a longer array to the 16-byte IV length.
            aes.IV = GetPrivateKey().Take(16).ToArray(); // Aes.IV size = 16

            var memoryStream = new MemoryStream();
            var encryptor = aes.CreateEncryptor();
            var cs = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);
            var plainBytes = Encoding.Default.GetBytes(plainText);


            cs.Write(plainBytes, 0, plainBytes.Length);
            // FlushFinalBlock must come before ToArray, so that the last padded block is in the
            // stream.
            cs.FlushFinalBlock();

            var bytes = memoryStream.ToArray();

            memoryStream.Close();
            cs.Close();

            return System.Convert.ToBase64String(bytes, 0, bytes.Length);
        }

        public string DecryptString(string cipherText)
        {
            try
            {
                var aes = Aes.Create();
                aes.Mode = CipherMode.CFB;
                aes.Key = GetPublicKey();
                aes.IV = GetPrivateKey().Take(16).ToArray(); // Aes.IV size = 16

                var ms = new MemoryStream();
                var decryptor = aes.CreateDecryptor();
                var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Write);

                var plainText = string.Empty;
                try
                {
                    var cipherBytes = System.Convert.FromBase64String(cipherText);
                    cs.Write(cipherBytes, 0, cipherBytes.Length);
                    cs.FlushFinalBlock();
                    var bytes = ms.ToArray();
                    plainText = Encoding.Default.GetString(bytes, 0, bytes.Length);
                }
                finally
                {
                    // Close both the MemoryStream and the CryptoStream.
                    ms.Close();
                    cs.Close();
                }

                return plainText;
            }
            catch (System.Exception)
            {
                return string.Empty;
            }
        }
    }
}

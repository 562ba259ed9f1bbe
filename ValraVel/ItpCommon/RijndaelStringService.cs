/*
 * Encrypts and decrypts strings with a key and vector derived once from the password in the
 * constructor. Encrypt and Decrypt each build a fresh Rijndael transform from them and run the
 * bytes through Transform. Decrypt expects Base64 made with the same password and key size.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ItpCommon.Cripto
{
    /// <summary>
    /// Encrypts strings with Rijndael (CBC), key and vector derived from a password; the result is
    /// Base64 text.
    /// </summary>
    public class RijndaelStringService
    {
        public enum KeySize { _192 = 192 }

        private static readonly byte[] Salt = Encoding.ASCII.GetBytes("ValraVel.Rijndael");

        private readonly byte[] _key;
        private readonly byte[] _vector;

        public RijndaelStringService(KeySize p, string x)
        {
            using (var derived = new Rfc2898DeriveBytes(x, Salt, 1000))
            {
                // 192 / 8 = 24 key bytes. The 16 vector bytes come next from the same derived
                // stream, so swapping these two calls changes both values.
                _key = derived.GetBytes((int)p / 8);
                _vector = derived.GetBytes(16);
            }
        }

        public string Encrypt(string p)
        {
            using (var rijndael = new RijndaelManaged())
            using (var transform = rijndael.CreateEncryptor(_key, _vector))
            {
                // Null input is encrypted as the empty string.
                return Convert.ToBase64String(Transform(transform, Encoding.UTF8.GetBytes(p ?? string.Empty)));
            }
        }

        public string Decrypt(string p)
        {
            using (var rijndael = new RijndaelManaged())
            using (var transform = rijndael.CreateDecryptor(_key, _vector))
            {
                return Encoding.UTF8.GetString(Transform(transform, Convert.FromBase64String(p)));
            }
        }

        private static byte[] Transform(ICryptoTransform p, byte[] x)
        {
            using (var memory = new MemoryStream())
            {
                // Disposing the CryptoStream writes the final padded block, so ToArray must come
                // after this using.
                using (var crypto = new CryptoStream(memory, p, CryptoStreamMode.Write))
                    crypto.Write(x, 0, x.Length);
                return memory.ToArray();
            }
        }
    }
}

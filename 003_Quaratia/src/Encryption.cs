/*
 * Wraps TripleDES in CBC mode with PKCS7 padding to turn strings into Base64 ciphertext and back,
 * and hashes salted strings with SHA-512. Encrypt and Decrypt each build a fresh provider from
 * GetProvider, so both use the same key and IV.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Quaratia
{
    public class Encryption
    {
        // Global salt for thin variables like ids
        public const string GLOBAL_SALT = "quaratia";

        /// <summary>
        /// The key is a 16-byte MD5 digest, and the IV is the 8 bytes of a long, matching the
        /// 8-byte TripleDES block.
        /// </summary>
        private static TripleDES GetProvider()
        {
            using(var pmd5 = new MD5CryptoServiceProvider()) {
                pmd5.ComputeHash(Encoding.UTF8.GetBytes(""));
                return new TripleDESCryptoServiceProvider
                {
                    //setting provider metadata
                    Key = pmd5.ComputeHash(Encoding.UTF8.GetBytes("")),
                    IV = BitConverter.GetBytes(-2342334238429342342L),
                    Mode = CipherMode.CBC,
                    Padding = PaddingMode.PKCS7
                };
            }
        }

        public static string Encrypt(string toEncrypt)
        {
            using (var provider = GetProvider())
            {
                var encryptor = provider.CreateEncryptor();
                var plainTextBytes = Encoding.UTF8.GetBytes(toEncrypt);
                //encrypt
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plainTextBytes, 0, plainTextBytes.Length));
            }
        }

        /// <summary>
        /// Any failure, such as input that is not Base64 or cannot be decrypted, returns an empty
        /// string instead of throwing.
        /// </summary>
        public static string Decrypt(string toDecrypt)
        {
            try
            {
                using (var provider = GetProvider())
                {
                    var decryptor = provider.CreateDecryptor();
                    var cipherTextBytes = Convert.FromBase64String(toDecrypt);
                    var plainText = decryptor.TransformFinalBlock(cipherTextBytes, 0, cipherTextBytes.Length);
                    //decrypt
                    return Encoding.UTF8.GetString(plainText);                    
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        public static string HashPassword(string toHash, string salt=null)
        {
            // The salt goes in front of the input before hashing, and the 64-byte digest becomes
            // 128 lowercase hex characters.
            salt = salt ?? GLOBAL_SALT;

            using (var crypto = new SHA512Managed())
            {
                var hash = crypto.ComputeHash(Encoding.UTF8.GetBytes(salt + toHash));
                return hash.Aggregate("", (current, b) => current + $"{b:x2}");
            }
        }
    }
}

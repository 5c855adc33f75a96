/*
 * Encrypts and decrypts strings with password-based Rijndael in CBC mode and exchanges the result
 * as Base64. Encrypt draws a fresh 32-byte salt and IV, derives a 32-byte key from the fixed
 * passphrase with PBKDF2, and puts the salt and IV in front of the ciphertext. Decrypt splits that
 * same layout apart and repeats the derivation. Both log any exception and return an empty string,
 * so an empty result from Decrypt can mean either a failure or an empty original text.
 */
using JalteVia.Model;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

class CipherHolder
{
    internal static class StringCipher
    {
        private static readonly byte[] Passphrase = Encoding.ASCII.GetBytes("<PASSPHRASE>");
        /// <summary>
        /// A 256-bit block needs a 32-byte IV, which matches GenerateRandomBytes and the 32-byte IV
        /// slice in Decrypt.
        /// </summary>
        private const int BlockSizeBits = 256;
        /// <summary>
        /// Encrypt and Decrypt must use the same count, or the derived keys differ and decryption
        /// fails.
        /// </summary>
        private const int Iterations = 1000;
        internal static String Encrypt(String text)
        {
            try
            {
                byte[] salt = GenerateRandomBytes();
                byte[] iv = GenerateRandomBytes();
                byte[] plainBytes = Encoding.UTF8.GetBytes(text);
                using (var keyDerivation = new System.Security.Cryptography.Rfc2898DeriveBytes(Encoding.Default.GetString(Passphrase), salt, Iterations))
                {
                    // Takes 32 bytes, giving a 256-bit key.
                    byte[] key = keyDerivation.GetBytes(32);
                    using (RijndaelManaged rijndael = new RijndaelManaged { BlockSize = BlockSizeBits, Mode = System.Security.Cryptography.CipherMode.CBC, Padding = PaddingMode.PKCS7 })
                    {
                        using (ICryptoTransform encryptor = rijndael.CreateEncryptor(key, iv))
                        {
                            using (MemoryStream memoryStream = new MemoryStream())
                            {
                                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                                {
                                    cryptoStream.Write(plainBytes, 0, plainBytes.Length);
                                    // Writes the final PKCS7-padded block; without it
                                    // memoryStream.ToArray below would lack the last block.
                                    cryptoStream.FlushFinalBlock();
                                    // Layout is salt in bytes 0-31, IV in bytes 32-63, then
                                    // ciphertext; for example a 5-byte text pads to one 32-byte
                                    // block, giving 96 bytes and 128 Base64 characters.
                                    byte[] result = salt.Concat(iv).ToArray().Concat(memoryStream.ToArray()).ToArray();
                                    memoryStream.Close();
                                    cryptoStream.Close();
                                    return Convert.ToBase64String(result);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // After logging, control falls through to the empty-string return.
                ApplicationEngine.Logger.Error(string.Format(ResourceLoader.GetString(8716), ex));
            }
            return "";
        }
        internal static String Decrypt(String text)
        {
            try
            {
                byte[] data = Convert.FromBase64String(text);
                // These offsets mirror the layout that Encrypt writes.
                byte[] salt = data.Take(32).ToArray();
                byte[] iv = data.Skip(32).Take(32).ToArray();
                byte[] cipherBytes = data.Skip(64).Take(data.Length - 64).ToArray();
                using (var keyDerivation = new System.Security.Cryptography.Rfc2898DeriveBytes(Encoding.Default.GetString(Passphrase), salt, Iterations))
                {
                    byte[] key = keyDerivation.GetBytes(32);
                    using (RijndaelManaged rijndael = new RijndaelManaged { BlockSize = BlockSizeBits, Mode = System.Security.Cryptography.CipherMode.CBC, Padding = PaddingMode.PKCS7 })
                    {
                        ICryptoTransform decryptor = rijndael.CreateDecryptor(key, iv);
                        try
                        {
                            using (MemoryStream memoryStream = new MemoryStream(cipherBytes))
                            {
                                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                                {
                                    // Padding only adds bytes, so the ciphertext length bounds the
                                    // plaintext; count gives the real length once the padding is
                                    // removed.
                                    byte[] plainBytes = new byte[cipherBytes.Length];
                                    int count = cryptoStream.Read(plainBytes, 0, plainBytes.Length);
                                    memoryStream.Close();
                                    cryptoStream.Close();
                                    return Encoding.UTF8.GetString(plainBytes, 0, count);
                                }
                            }
                        }
                        finally
                        {
                            // The decryptor is not in a using block, so it is disposed here.
                            if (decryptor != null)
                                decryptor.Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ApplicationEngine.Logger.Error(string.Format(ResourceLoader.GetString(8724), ex));
            }
            return "";
        }
        private static byte[] GenerateRandomBytes()
        {
            // One 32-byte size serves as both the salt and the IV.
            byte[] bytes = new byte[32];
            using (var random = new RNGCryptoServiceProvider())
            {
                random.GetBytes(bytes);
            }
            return bytes;
        }
    }
}

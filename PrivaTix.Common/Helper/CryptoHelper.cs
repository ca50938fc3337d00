/*
 * Encrypts and decrypts strings with Rijndael, deriving key and IV from a password and a fixed
 * salt through PasswordDeriveBytes. Text is encoded as UTF-16 and the cipher bytes travel as
 * Base64. DecryptString reverses EncryptString only when it gets the same password.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;

namespace PrivaTix.Common.Helper
{
    public static class CryptoHelper
    {
        #region Encrypt de-/encode

        private static byte[] EncryptString( byte[] clearText, byte[] Key, byte[] IV)
        {
            MemoryStream ms = new MemoryStream();
            Rijndael alg = Rijndael.Create();
            alg.Key = Key;
            alg.IV = IV;
            CryptoStream cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(clearText, 0, clearText.Length);
            // Closing the CryptoStream flushes the final padded block; reading ms before Close
            // would miss it.
            cs.Close();
            return ms.ToArray();
        }

        public static string EncryptString(string clearText, string Password)
        {
            byte[] clearBytes = System.Text.Encoding.Unicode.GetBytes(clearText);
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, System.Text.Encoding.UTF8.GetBytes("<SALT_PLACEHOLDER>"));
            // The 32-byte key (256 bits) is taken before the 16-byte IV, which matches the 128-bit
            // block size, from one derivation stream. DecryptString must request them in the same
            // order to get the same values.
            byte[] encryptedData = EncryptString(clearBytes, pdb.GetBytes(32), pdb.GetBytes(16));
            return Convert.ToBase64String(encryptedData);
        }

        private static byte[] DecryptString(byte[] cipherData, byte[] Key, byte[] IV)
        {
            MemoryStream ms = new MemoryStream();
            Rijndael alg = Rijndael.Create();
            alg.Key = Key;
            alg.IV = IV;
            CryptoStream cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(cipherData, 0, cipherData.Length);
            cs.Close();
            return ms.ToArray();
        }

        public static string DecryptString(string cipherText, string Password)
        {
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, System.Text.Encoding.UTF8.GetBytes("<SALT_PLACEHOLDER>"));
            byte[] decryptedData = DecryptString(cipherBytes, pdb.GetBytes(32), pdb.GetBytes(16));
            return System.Text.Encoding.Unicode.GetString(decryptedData);
        }

        #endregion
    }
}

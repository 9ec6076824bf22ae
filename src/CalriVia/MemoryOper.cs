/*
 * Encrypts strings to bytes and back with AES, using a 32-byte key and a 16-byte IV that the
 * constructor fills in. The static methods take the key and IV as arguments and stream the text
 * through a CryptoStream to or from memory. The instance methods pass the stored pair. Every
 * instance computes the same pair, so bytes from Encrypt on one instance decrypt with Decrypt on
 * any other.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace CalriVia
{
    public class MemoryOper
    {
        byte[] key = new byte[32];  //   假如为AES-192或AES-128则取前24位和前16位即可
        byte[] IV = new byte[16];

        public MemoryOper()
        {
            int i;
            // The arrays start zeroed, so these XOR loops give every instance the same fixed
            // values.
            for (i = 0; i < IV.Length; i++)
                IV[i] ^= 0xaa;
            for (i = 0; i < key.Length; i++)
                key[i] ^= 0x55;
        }

        static public byte[] EncryptStringToBytes_Aes(string plainText, byte[] Key, byte[] IV)
        {
            byte[] encrypted = null;            


            // An empty string also throws, so empty text cannot be encrypted.
            if ((plainText == null) || (plainText.Length <= 0))
            {
                throw new ArgumentNullException("plainText");
            }
            if ((Key == null) || (Key.Length <= 0))
            {
                throw new ArgumentNullException("Key is empty");
            }
            if ((IV == null) || (IV.Length <= 0))
            {
                throw new ArgumentNullException("Key is empty");
            }

            using (Aes aesAlg = Aes.Create())
            {
                // The Aes key setter accepts only 16, 24 or 32 bytes; the stored 32-byte key
                // selects AES-256.
                aesAlg.Key = Key;
                aesAlg.IV = IV;

                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        // Disposing the writer also closes the CryptoStream, which writes the
                        // final padded block. That is why ToArray comes after this block;
                        // MemoryStream.ToArray still works once the stream is closed.
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            swEncrypt.Write(plainText);
                        }
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }
            return encrypted;
        }

        static public string DecryptStringFromBytes_Aes(byte[] cipherText, byte[] Key, byte[] IV)
        {
            // An empty cipher array throws, matching the rule that empty plaintext is never
            // produced by Encrypt.
            if ((cipherText == null) || (cipherText.Length <= 0))
            {
                throw new ArgumentNullException("No source data");
            }
            if ((Key == null) || (Key.Length <= 0))
            {
                throw new ArgumentNullException("Key is empty");
            }
            if ((IV == null) || (IV.Length <= 0))
            {
                throw new ArgumentNullException("Key is empty");
            }

            string plaintext = null;
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = Key;
                aesAlg.IV = IV;

                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {
                            // A wrong key or IV, or altered bytes, can fail the padding check and
                            // throw CryptographicException during this read.
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }
                return plaintext;
            }
        }

        public byte[] Encrypt(string s)
        {
            return EncryptStringToBytes_Aes(s, key, IV);
        }

        public string Decrypt(byte[] s)
        {
            return DecryptStringFromBytes_Aes(s, key, IV);
        }
    }
}

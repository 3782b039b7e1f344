/*
 * Encrypts text with DES and writes the ciphertext as uppercase hex, and reverses that. skey
 * serves as both key and IV, so only strings made by Encryption with the same skey decrypt back.
 * Plain text is converted with Encoding.Default in both directions.
 */
using UnityEngine;
using System.Text;
using System.Security.Cryptography;
using System;
using System.IO;

namespace ValsaNor
{
    public class DecryptionUtil
    {
        /// <summary>
        /// DES requires an 8-byte key and IV, so this string must encode to exactly eight ASCII
        /// bytes.
        /// </summary>
        static string skey = "CHANGEME";

        public static string GetKey()
        {
            return skey;
        }

        public static string Decryption(string pToDecrypt)
        {
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();

            // Reads the input as two hex characters per byte, so "0AFF" becomes {0x0A, 0xFF}. A
            // trailing odd character is ignored, and a non-hex pair makes Convert throw.
            var bytes = new byte[pToDecrypt.Length / 2];
            for (int x = 0; x < pToDecrypt.Length / 2; x++)
            {
                var i = Convert.ToInt32(pToDecrypt.Substring(x * 2, 2), 16);
                bytes[x] = (byte)i;
            }

            des.Key = Encoding.ASCII.GetBytes(skey);
            des.IV = Encoding.ASCII.GetBytes(skey);
            var ms = new MemoryStream();
            var cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(bytes, 0, bytes.Length);
            // Removes the padding, and throws if the data does not decrypt to a validly padded
            // block.
            cs.FlushFinalBlock();
            return Encoding.Default.GetString(ms.ToArray());
        }

        public static string Encryption(string pToEncrypt)
        {
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();

            byte[] inputByteArray = Encoding.Default.GetBytes(pToEncrypt);

            des.Key = Encoding.ASCII.GetBytes(skey);
            des.IV = Encoding.ASCII.GetBytes(skey);
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            cs.FlushFinalBlock();
            StringBuilder ret = new StringBuilder();
            foreach (byte b in ms.ToArray())
            {
                // Writes each byte as two uppercase hex digits, the format Decryption parses.
                ret.AppendFormat("{0:X2}", b);
            }
            return ret.ToString();
        }

    }
}

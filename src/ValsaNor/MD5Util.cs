/*
 * Produces MD5 digests as 32-character lowercase hex strings from a string, a file on disk or a
 * byte array. The file and byte variants log any exception and return an empty string, and a
 * missing file also gives an empty string. A real digest is never empty, so an empty result always
 * means failure.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using System.Text;

namespace ValsaNor
{
    public class MD5Util
    {
        public static string Encrypt(string input)
        {
            MD5 md5Hash = MD5.Create();
            // Convert the input string to a byte array and compute the hash.
            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(input);
            // ASCII encoding above turns non-ASCII characters into '?', so strings that differ
            // only in such characters share a hash.
            byte[] data = md5Hash.ComputeHash(bytes);
            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();
            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                // "x2" pads bytes below 16 with a leading zero, so every byte takes exactly two
                // characters.
                sBuilder.Append(data[i].ToString("x2"));
            }
            // Return the hexadecimal string.
            return sBuilder.ToString();
        }

        public static string GetFileHash(string filePath)
        {
            if (!File.Exists(filePath))
                return string.Empty;
            try
            {
                // Any error while opening or reading the file is caught below and gives an empty
                // result.
                var fileStream = File.Open(filePath, FileMode.Open);
                int len = (int)fileStream.Length;
                byte[] bytes = new byte[len];
                fileStream.Read(bytes, 0, len);
                fileStream.Close();
                fileStream.Dispose();
                // Produces the same lowercase hex format as Encrypt.
                MD5 md5 = new MD5CryptoServiceProvider();
                byte[] hash = md5.ComputeHash(bytes);
                string hex = string.Empty;
                foreach (byte b in hash)
                {
                    hex += b.ToString("x2");
                }
                return hex;
            }
            catch (Exception ex)
            {
                Debuger.LogException(ex);
                return string.Empty;
            }
        }

        public static string GetFileHash(byte[] data)
        {
            try
            {
                // A null array makes ComputeHash throw, which the catch below turns into an empty
                // string.
                MD5 md5 = new MD5CryptoServiceProvider();
                byte[] hash = md5.ComputeHash(data);
                string hex = string.Empty;
                foreach (byte b in hash)
                {
                    hex += b.ToString("x2");
                }
                return hex;
            }
            catch (Exception ex)
            {
                Debuger.LogException(ex);
                return string.Empty;
            }
        }
    }
}

/*
 * Encrypts and decrypts strings with AES-256 in CBC mode under a key derived from a seed read from
 * the database. The constructor reads the seed, runs GenerateKey once and keeps the configured
 * AesManaged object for the life of the instance. Encrypt writes a fresh random IV as 24 Base64
 * characters followed by the Base64 ciphertext, and both Decrypt overloads split that same layout
 * apart again. Encrypt and Decrypt both set the IV on the shared _crypto object, so calls on one
 * instance must not overlap.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;
using DrugInteractionApp.DAL;

namespace DrugInteractionApp.Droid
{
    /// <summary>
    /// Manages encrypt, decrypt
    /// </summary>
    public class CryptographyManager
    {
        /// <summary>
        /// Holds the derived key for the instance; its IV is replaced on every Encrypt or Decrypt
        /// call.
        /// </summary>
        private AesManaged _crypto;
        private string _guid;

        /// <summary>
        /// Cryptography manager constructor 
        /// </summary>
        /// <param name="guid">Ignored; the seed is read from the database</param>
        public CryptographyManager(string guid = "642086745079203")
        {
            // The argument is overwritten here, so the key comes from the stored seed whatever the
            // caller passes; a null seed stops construction.
            guid = Database.GetSeed();
            if (guid == null)
                throw new ArgumentNullException("guid", "Parameter GUID cannot be assigned to null");
            if (guid.Length < 15 && guid.Length > 20)
                throw new ArgumentOutOfRangeException("guid", "Parameter GUID must not have length less than 15 or greater than 20.");
            _guid = guid;
            // GenerateKey returns 32 bytes, matching KeySize 256; the default 128-bit AES block
            // makes every IV 16 bytes. ISO10126 padding fills the last block with random bytes
            // ending in a count byte.
            _crypto = new AesManaged() { KeySize = 256, Mode = CipherMode.CBC, Key = GenerateKey(_guid), Padding = PaddingMode.ISO10126 };
            ConsoleLogger.Output.Info("Yeh", "CynoTo");
        }

        /// <summary>
        /// Encrypts by aes algortihm using CBC Mode
        /// </summary>
        /// <param name="plainText">Is the data to be encrypted</param>
        /// <returns>encrypted text</returns>
        /// <exception cref="InvalidOperationException">Throws if unable to perform action</exception>
        public string Encrypt(string plainText)
        {
            // Null or empty input comes back unchanged, whereas Decrypt turns both into an empty
            // string.
            if (plainText == null || plainText == "")
                return plainText; // return without encryption

            // Generates bytes of text
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);

            // A new random IV per call makes equal plaintexts encrypt to different output; the IV
            // travels with the result so Decrypt can recover it.
            _crypto.GenerateIV();

            var encryptor = _crypto.CreateEncryptor();

            using (var outputStream = new MemoryStream())
            {
                // Disposing the CryptoStream at the end of this block flushes the final padded
                // block, so ToArray must come after it.
                using (var cryptoStream = new CryptoStream(outputStream, encryptor, CryptoStreamMode.Write))
                {
                    cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                }
                byte[] encryptedBuffer = outputStream.ToArray();
                // A 16-byte IV always encodes to 24 Base64 characters (five full 3-byte groups
                // plus one byte padded with two signs), which is the fixed prefix length Decrypt
                // cuts off.
                return Convert.ToBase64String(_crypto.IV) + Convert.ToBase64String(encryptedBuffer);
            }

        }

        /// <summary>
        /// Decrypts the string encrypted with CBC implementation
        /// </summary>
        /// <param name="cipherText">Text to be decrypted</param>
        /// <returns>decrypted text</returns>
        /// <exception cref="InvalidOperationException">Throws if unable to perform action</exception>
        public string Decrypt(string cipherText)
        {
            if (cipherText == null || cipherText == "")
                return "";

            try
            {
                // The first 24 characters are the IV written by Encrypt; a shorter string makes
                // Substring throw ArgumentOutOfRangeException and bad Base64 throws
                // FormatException, both passed on to the caller.
                string iv = cipherText.Substring(0, 24);
                _crypto.IV = Convert.FromBase64String(iv);
                cipherText = cipherText.Substring(24);
                byte[] cipherBytes = Convert.FromBase64String(cipherText);

                var decryptor = _crypto.CreateDecryptor();

                using (var cipherStream = new MemoryStream())
                {
                    // Padding is checked and removed when this write-mode CryptoStream is
                    // disposed, so a wrong key or damaged data can surface as a
                    // CryptographicException at the end of the block.
                    using (var decryptedStream = new CryptoStream(cipherStream, decryptor, CryptoStreamMode.Write))
                    {
                        decryptedStream.Write(cipherBytes, 0, cipherBytes.Length);
                    }
                    byte[] decryptedBytes = cipherStream.ToArray();
                    return Encoding.UTF8.GetString(decryptedBytes);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Decrypts each CategoryName in place using the same IV-prefix layout and returns the same
        /// list instance; if one item fails, the items before it stay decrypted and the exception
        /// propagates.
        /// </summary>
        public List<CategoryInfo> Decrypt(List<CategoryInfo> collection)
        {
            try
            {
                foreach (CategoryInfo categoryInfoObj in collection)
                {

                    string theObject = categoryInfoObj.CategoryName;

                    string iv = theObject.Substring(0, 24);
                    _crypto.IV = Convert.FromBase64String(iv);
                    // A fresh decryptor is created per item because each name carries its own IV.
                    ICryptoTransform decryptor = _crypto.CreateDecryptor();

                    byte[] cipherBytes = Convert.FromBase64String(theObject.Substring(24));

                    using (var cipherStream = new MemoryStream())
                    {
                        using (var decryptedStream = new CryptoStream(cipherStream, decryptor, CryptoStreamMode.Write))
                        {
                            decryptedStream.Write(cipherBytes, 0, cipherBytes.Length);
                        }
                        byte[] decryptedBytes = cipherStream.ToArray();
                        var decryptedObject = Encoding.UTF8.GetString(decryptedBytes);
                        categoryInfoObj.CategoryName = decryptedObject;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return collection;
        }

        /// <summary>
        /// Generates Symmetric key from a GUID by the standard defined for cryptography
        /// </summary>
        /// <param name="guid">GUID input</param>
        /// <returns>secret AES key of length 256.</returns>
        public static byte[] GenerateKey(string guid)
        {
            byte[] finalKey;
            string part1 = "";
            string part2 = "";
            // Runs eight rounds, numbered 1 to 8, each turning a 256-character string into 48 hash
            // bytes that feed the next round.
            for (int round = 1; round < 9; round++)
            {
                guid = PadValue(guid);
                // Substring counts characters, so each half is 128 characters, which can encode to
                // more than 128 UTF-8 bytes.
                part1 = guid.Substring(0, 128);
                part2 = guid.Substring(128, 128);
                byte[] bytesPart1 = Encoding.UTF8.GetBytes(part1);
                byte[] bytesPart2 = Encoding.UTF8.GetBytes(part2);
                // The 48 hash bytes are decoded as UTF-8, so byte sequences that are not valid
                // UTF-8 become replacement characters; the next round pads the result back to 256
                // characters. Every key depends on this exact decoding.
                guid = Encoding.UTF8.GetString(PerformRound(bytesPart1, bytesPart2, round));
            }

            // MD5 of the last round's string gives 16 bytes and MD5 of those gives 16 more; joined
            // they form the 32-byte key, and the same seed always yields the same key.
            byte[] firstTime = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(guid));
            byte[] secondTime = MD5.Create().ComputeHash(firstTime);
            finalKey = firstTime.Concat(secondTime).ToArray();
            return finalKey;
        }

        private static string PadValue(string value)
        {
            // Appends the reverse until the length reaches 256, then trims: a 15-character seed
            // grows 15, 30, 60, 120, 240, 480 and is cut to 256.
            while (value.Length < 256)
            {
                value = value + Reverse(value);
            }
            return value.Substring(0, 256);
        }

        private static byte[] PerformRound(byte[] part1, byte[] part2, int roundNumber)
        {

            // Odd rounds hash the first half with MD5 and the second with SHA-256, even rounds
            // swap them; either way the result is 16 + 32 = 48 bytes, first half first.
            if (roundNumber % 2 > 0)
            {
                part1 = MD5.Create().ComputeHash(part1);
                part2 = SHA256.Create().ComputeHash(part2);
            }
            else
            {
                part1 = SHA256.Create().ComputeHash(part1);
                part2 = MD5.Create().ComputeHash(part2);
            }
            return part1.Concat(part2).ToArray();
        }

        private static string Reverse(string value)
        {
            char[] charArray = value.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray);
        }
    }

}

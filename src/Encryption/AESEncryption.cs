/*
 * Converts bytes to a hex string and back with AES, using a 256-bit key. Encrypt builds a
 * plaintext made of the IV from Aes.Create, a 4-byte data length, the data itself and random
 * filler up to a block boundary. It then encrypts that plaintext with the caller's key and _iv.
 * Decrypt reverses this with the same key and _iv, reads the length field and returns only that
 * many bytes.
 */
using System;
using System.Security.Cryptography;
using Calbevex.Software.Cdnlib;
using System.IO;

namespace Calbevex.HscLiteCustomInstaller.Encryption
{
    /// <summary>
    /// Holder of the AES encryption functions
    /// </summary>
    internal static class AESEncryption
    {
        private const int KeySize = 256; // in bits
        /// <summary>
        /// Both transforms use this as their IV. Its length (16) is also the offset at which
        /// Decrypt expects the length field, so it must match the size of the IV that Encrypt
        /// writes first.
        /// </summary>
        private static readonly byte[] _iv = new byte[16];

        public static string Encrypt(byte[] clearData, byte[] key)
        {
            using (var aes = Aes.Create())
            {
                aes.KeySize = KeySize;

                var iv = aes.IV;
                var ivLen = iv.Length;

                // we'll emit the IV, plus the length of the actual data, plus the actual
                // encrypted data, plus any padding (per block size).
                var payloadLen = ivLen + 4 + clearData.Length;
                var padLen = 0;
                var blockSize = aes.BlockSize / 8;
                // Example: a 16-byte IV, 4 length bytes and 10 data bytes give payloadLen 30, so
                // padLen = 16 - 14 = 2 and the total is 32. A payload that is already a multiple
                // of 16 gets a full extra block of 16.
                padLen = blockSize - (payloadLen % blockSize);
                var outData = new byte[payloadLen + padLen];

                var offset = 0;
                Buffer.BlockCopy(iv, 0, outData, offset, ivLen);
                offset += ivLen;
                Transform.ToBytes(clearData.Length, outData, offset);
                offset += 4;
                Buffer.BlockCopy(clearData, 0, outData, offset, clearData.Length);
                offset += clearData.Length;

                // fill with random
                var padding = new byte[outData.Length - offset];
                using (var rng = RandomNumberGenerator.Create())
                {
                    rng.GetBytes(padding);
                }
                Buffer.BlockCopy(padding, 0, outData, offset, padding.Length);

                using (var memStream = new MemoryStream())
                using (var xform = aes.CreateEncryptor(key, _iv))
                using (var cryptoStream = new CryptoStream(memStream, xform, CryptoStreamMode.Write))
                {
                    cryptoStream.Write(outData, 0, outData.Length);
                    // Close flushes the final block into memStream; reading the array before this
                    // would lose the last block.
                    cryptoStream.Close();
                    return Transform.ToHexString(memStream.ToArray());
                }

            }
        }

        public static byte[] Decrypt(string encryptedVal, byte[] key)
        {
            // get the bytes
            var sourceData = Transform.ToByteString(encryptedVal);
            using (var aes = Aes.Create())
            {
                aes.KeySize = KeySize;
                using (var memStream = new MemoryStream())
                using (var xform = aes.CreateDecryptor(key, _iv))
                using (var cryptoStream = new CryptoStream(memStream, xform, CryptoStreamMode.Write))
                {
                    cryptoStream.Write(sourceData, 0, sourceData.Length);
                    cryptoStream.Close();
                    var ret = memStream.ToArray();
                    // The length field sits right after the IV-sized prefix, so the data starts at
                    // byte 20.
                    var dataLen = Transform.ToInt(ret, _iv.Length, 4);
                    var clearData = new byte[dataLen];
                    Buffer.BlockCopy(ret, _iv.Length + 4, clearData, 0, clearData.Length);
                    return clearData;
                }

            }
        }
    }
}

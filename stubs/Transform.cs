// Stand-in for the maker's library Calbevex.Software.Cdnlib (not to be had): byte conversions.
using System;

namespace Calbevex.Software.Cdnlib
{
    /// <summary>
    /// Converts integers to bytes (most significant first) and bytes to hex text, and back.
    /// </summary>
    public static class Transform
    {
        public static void ToBytes(int value, byte[] buffer, int offset)
        {
            for (int i = 0; i < 4; i++)
            {
                buffer[offset + i] = (byte)(value >> (8 * (3 - i)));
            }
        }

        public static int ToInt(byte[] buffer, int offset, int length)
        {
            int value = 0;
            for (int i = 0; i < length; i++)
            {
                value = (value << 8) | buffer[offset + i];
            }
            return value;
        }

        public static string ToHexString(byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace("-", String.Empty);
        }

        public static byte[] ToByteString(string hex)
        {
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            }
            return bytes;
        }
    }
}

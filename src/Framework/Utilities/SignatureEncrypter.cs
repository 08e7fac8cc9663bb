/*
 * Encodes text into a fixed-size byte block and back by moving bits between 16-bit words. Encrypt
 * writes the text into a zero-padded buffer, reads it as little-endian shorts and builds each
 * output short from bits of the 16 shorts in its block, chosen by the Mask table. Decrypt applies
 * the reverse word offsets with the same masks and cuts the result at the first zero character.
 */
using System;
using System.Text;

namespace NORLETEC.Framework.Utilities
{
    static class SignatureEncrypter
    {
        public static Byte[] Encrypt(String data, Int32 requestedBufferSize)
        {
            // Text that encodes to more bytes than requestedBufferSize makes GetBytes throw.
            // Shorter text leaves zero bytes, which Decrypt later strips.
            Byte[] bytes = new Byte[requestedBufferSize];
            Encoding.Default.GetBytes(data, 0, data.Length, bytes, 0);

            Int16[] shorts = ConvertByteArrayToShortArray(bytes);
            Int16[] encoding = new Int16[shorts.Length];

            // The size must be a multiple of 32, because shorts are handled in blocks of 16 and a
            // partial block would index past the array.
            for (Int32 i = 0; i < (bytes.Length / 2); ++i)
            {
                for (Int32 j = 0; j < 16; ++j)
                {
                    // Output short i takes, under mask j, the bits of short (i + j) mod 16 within
                    // its block. For example, i = 3 and j = 2 read short 5 under Mask[0, 2].
                    encoding[i] |= (Int16)(shorts[((i + j) % 16) + ((i / 16) * 16)] & Mask[(i / 16) % 8, j]);
                }
            }

            return ConvertShortArrayToByteArray(encoding);
        }

        public static String Decrypt(Byte[] buffer, Int32 length)
        {
            String str = String.Empty;

            Int16[] shorts = ConvertByteArrayToShortArray(buffer);
            Int16[] decoding = new Int16[shorts.Length];

            // Only the first length / 2 shorts are decoded, and any later ones stay zero.
            for (Int32 i = 0; i < (length / 2); ++i)
            {
                for (Int32 j = 0; j < 16; ++j)
                {
                    // Decoding reverses the offset: short k takes mask j from encoded short (k −
                    // j) mod 16, where Encrypt put k's bits under that same mask. For k = 5 and j
                    // = 2, it reads encoded short 3.
                    decoding[i] |= (Int16)(shorts[((i + ((j != 0) ? (16 - j) : 0)) % 16) + ((i / 16) * 16)] & Mask[(i / 16) % 8, j]);
                }
            }

            Byte[] bytes = ConvertShortArrayToByteArray(decoding);
            str = Encoding.Default.GetString(bytes);
            Int32 index = str.IndexOf('\0');

            if (-1 != index)
            {
                str = str.Substring(0, index);
            }

            return str;
        }

        private static Int16[] ConvertByteArrayToShortArray(Byte[] bytes)
        {
            Int32 length = (bytes.Length / 2);
            Int32 index = 0;
            Int16[] buffer = new Int16[length];

            for (Int32 i = 0; i < length; ++i)
            {
                Byte first = bytes[index++];
                Byte second = bytes[index++];
                // Little-endian pairing: bytes 0x41 and 0x42 give the short 0x4241.
                buffer[i] = (Int16)((second << 8) + first);
            }

            return buffer;
        }

        private static Byte[] ConvertShortArrayToByteArray(Int16[] shorts)
        {
            Int32 length = shorts.Length * 2;
            Int32 index = 0;
            Byte[] buffer = new Byte[length];

            for (Int32 i = 0; i < shorts.Length; ++i)
            {
                // The casts keep the low and then the high 8 bits, writing each short back in the
                // same little-endian order.
                Byte first = (Byte)shorts[i];
                Byte second = (Byte)(shorts[i] >> 8);
                buffer[index++] = first;
                buffer[index++] = second;
            }

            return buffer;
        }

        private static Int32[,] Mask = {
                                           { 0x0001, 0x0010, 0x4000, 0x1000, 0x0002, 0x0200, 0x2000, 0x0800, 0x0020, 0x0004, 0x0100, 0x0400, 0x0040, 0x0008, 0x0080, 0x8000 },
                                           { 0x0002, 0x0020, 0x0200, 0x2000, 0x0001, 0x0010, 0x0100, 0x1000, 0x0008, 0x0080, 0x0800, 0x8000, 0x0004, 0x0040, 0x0400, 0x4000 },
                                           { 0x0002, 0x0004, 0x0001, 0x0008, 0x0200, 0x0400, 0x0100, 0x0800, 0x2000, 0x4000, 0x1000, 0x8000, 0x0020, 0x0040, 0x0010, 0x0080 },
                                           { 0x8000, 0x1000, 0x4000, 0x2000, 0x0080, 0x0010, 0x0040, 0x0020, 0x0800, 0x0100, 0x0400, 0x0200, 0x0008, 0x0001, 0x0004, 0x0002 },
                                           { 0x0200, 0x0001, 0x0100, 0x1000, 0x0800, 0x0004, 0x0400, 0x4000, 0x0002, 0x0010, 0x0020, 0x2000, 0x0008, 0x0040, 0x0080, 0x8000 },
                                           { 0x0008, 0x1000, 0x2000, 0x0004, 0x0010, 0x0020, 0x0040, 0x0080, 0x0100, 0x0200, 0x0001, 0x0002, 0x0400, 0x0800, 0x4000, 0x8000 },
                                           { 0x0002, 0x0020, 0x0040, 0x0080, 0x0001, 0x0004, 0x0100, 0x0008, 0x0010, 0x1000, 0x4000, 0x8000, 0x0200, 0x0400, 0x2000, 0x0800 },
                                           { 0x0001, 0x0010, 0x1000, 0x0040, 0x0002, 0x4000, 0x0020, 0x2000, 0x0004, 0x8000, 0x0100, 0x0400, 0x0008, 0x0200, 0x0800, 0x0080 }
                                       };
    }
}

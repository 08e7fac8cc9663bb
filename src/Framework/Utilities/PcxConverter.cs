/*
 * Turns the bytes of a PCX image into a 32-bit ARGB Bitmap. The constructor runs Decode once and
 * keeps its result, and any exception thrown while decoding also leaves PcxImage null. Decode
 * checks the header and expands the run-length data into one buffer of raw scan lines. It then
 * picks the palette for the format, converts each pixel to an ARGB value and copies those rows
 * into the locked bitmap. ReadPalette turns RGB byte triples into opaque colours.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace NORLETEC.Framework.Utilities
{
    /// <summary>
    /// Decodes a PCX image (run-length encoded; 1-bit planes with the header palette, 8-bit with the
    /// 256-colour palette at the end, or 8-bit RGB planes). PcxImage is null when the bytes are not
    /// a PCX image this decoder reads.
    /// </summary>
    internal class PcxConverter
    {
        private const int HeaderSize = 128;

        /// <summary>
        /// Gets the decoded image, or null.
        /// </summary>
        public Image PcxImage { get; private set; }

        public PcxConverter(byte[] pcxBytes)
        {
            try
            {
                PcxImage = Decode(pcxBytes);
            }
            catch (Exception)
            {
                PcxImage = null;
            }
        }

        private static Image Decode(byte[] data)
        {
            // Manufacturer 10, run-length encoding 1.
            if (data == null || data.Length <= HeaderSize || data[0] != 0x0A || data[2] != 1)
            {
                return null;
            }
            int bitsPerPixel = data[3];
            // The window bounds are inclusive, so bounds 0 and 99 give a width of 100; a maximum
            // below the minimum gives zero or less and is rejected below.
            int width = BitConverter.ToUInt16(data, 8) - BitConverter.ToUInt16(data, 4) + 1;
            int height = BitConverter.ToUInt16(data, 10) - BitConverter.ToUInt16(data, 6) + 1;
            int planes = data[65];
            int bytesPerLine = BitConverter.ToUInt16(data, 66);
            bool supported = (bitsPerPixel == 1 && planes >= 1 && planes <= 4) || (bitsPerPixel == 8 && (planes == 1 || planes == 3 || planes == 4));
            // Each plane line must hold width times bitsPerPixel bits: a 1-bit image 100 pixels
            // wide needs at least 13 bytes, an 8-bit one 100 bytes; padding bytes past the width
            // are decoded but never read.
            if (!supported || width <= 0 || height <= 0 || bytesPerLine * 8 < width * bitsPerPixel)
            {
                return null;
            }

            // Runs may cross scan lines, so the whole picture is expanded as one stream.
            int lineSize = planes * bytesPerLine;
            // Each scan line holds its planes one after another, for example with three planes the
            // red bytes come first, then the green, then the blue, each bytesPerLine long.
            byte[] pixels = new byte[lineSize * height];
            int src = HeaderSize;
            int dst = 0;
            while (dst < pixels.Length)
            {
                // Data that runs out before the buffer is full gives null.
                if (src >= data.Length)
                {
                    return null;
                }
                byte value = data[src++];
                int count = 1;
                // A byte with both top bits set holds a count in its low six bits and repeats the
                // next byte: 0xC5 0x20 writes five 0x20 bytes, while 0xC0 writes nothing; any
                // other byte is one literal byte.
                if ((value & 0xC0) == 0xC0)
                {
                    count = value & 0x3F;
                    if (src >= data.Length)
                    {
                        return null;
                    }
                    value = data[src++];
                }
                // A run longer than the space left is cut at the end of the buffer.
                for (int i = 0; i < count && dst < pixels.Length; i++)
                {
                    pixels[dst++] = value;
                }
            }

            int[] palette = null;
            if (bitsPerPixel == 8 && planes == 1)
            {
                // The 256-colour palette follows a marker byte 12 in the last 769 bytes.
                int paletteStart = data.Length - 769;
                // The palette must not overlap the image data just read: in a 2000-byte file the
                // marker sits at 1231 and the 256 colours fill bytes 1232 to 1999.
                if (paletteStart < src || data[paletteStart] != 0x0C)
                {
                    return null;
                }
                palette = ReadPalette(data, paletteStart + 1, 256);
            }
            else if (bitsPerPixel == 1)
            {
                // One plane gives black and white; two to four planes index the 16-entry header
                // palette at offset 16, reaching at most 2^planes of its entries.
                palette = planes == 1 ? new[] { Color.Black.ToArgb(), Color.White.ToArgb() } : ReadPalette(data, 16, 16);
            }

            int[] argb = new int[width * height];
            for (int y = 0; y < height; y++)
            {
                int line = y * lineSize;
                for (int x = 0; x < width; x++)
                {
                    int color;
                    if (bitsPerPixel == 8 && planes == 1)
                    {
                        color = palette[pixels[line + x]];
                    }
                    else if (bitsPerPixel == 8)
                    {
                        // A fourth plane supplies alpha; with three planes every pixel is opaque.
                        int alpha = planes == 4 ? pixels[line + 3 * bytesPerLine + x] : 0xFF;
                        color = (alpha << 24) | (pixels[line + x] << 16) | (pixels[line + bytesPerLine + x] << 8) | pixels[line + 2 * bytesPerLine + x];
                    }
                    else
                    {
                        // One bit of the colour index in each plane, most significant bit first.
                        int index = 0;
                        for (int p = 0; p < planes; p++)
                        {
                            // For x = 10 this reads byte 1 of the plane and shifts by 5; plane p
                            // supplies bit p of the index, so plane 0 is the least significant.
                            int bit = (pixels[line + p * bytesPerLine + (x >> 3)] >> (7 - (x & 7))) & 1;
                            index |= bit << p;
                        }
                        color = palette[index];
                    }
                    argb[y * width + x] = color;
                }
            }

            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            try
            {
                for (int y = 0; y < height; y++)
                {
                    // Each row goes to Scan0 plus y times Stride, so the copy follows the bitmap's
                    // own row layout instead of assuming its rows are packed.
                    Marshal.Copy(argb, y * width, new IntPtr(bits.Scan0.ToInt64() + (long)y * bits.Stride), width);
                }
            }
            finally
            {
                // Unlocking in finally releases the bits even if a copy throws; the exception then
                // reaches the constructor, which sets PcxImage to null.
                bitmap.UnlockBits(bits);
            }
            return bitmap;
        }

        private static int[] ReadPalette(byte[] data, int offset, int count)
        {
            int[] palette = new int[count];
            for (int i = 0; i < count; i++)
            {
                int at = offset + i * 3;
                // Bytes 0x12, 0x34, 0x56 give 0xFF123456, a fully opaque colour.
                palette[i] = unchecked((int)0xFF000000) | (data[at] << 16) | (data[at + 1] << 8) | data[at + 2];
            }
            return palette;
        }
    }
}

/*
 * Builds small PCX images in memory and checks that signature files hand back the same pixels,
 * alongside password and salted-hash checks. Pcx.Make lays out a 128-byte header and run-length
 * encodes the scanlines, then appends a 256-entry palette for paletted images. AssertPixels
 * compares a decoded bitmap against the same pixel function used to make it. The signature tests
 * build either a bitmap from Pixel or a stream holding a saved SecurityRecord followed by image
 * bytes, then load it back through SignatureFile.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using NORLETEC.Framework.Utilities;
using Xunit;

namespace NORLETEC.Tests
{
    /// <summary>
    /// Writes PCX images for the tests: run-length encoded, 8-bit with a 256-colour palette or 8-bit RGB planes.
    /// </summary>
    internal static class Pcx
    {
        public static byte[] Make(int width, int height, Func<int, int, Color> pixel, bool paletted)
        {
            // PCX scanlines hold an even number of bytes, so the width is rounded up: 7 gives 8
            // and 9 gives 10.
            int planes = paletted ? 1 : 3, bytesPerLine = (width + 1) & ~1;
            var palette = new List<int>();
            var raw = new List<byte>();
            for (int y = 0; y < height; y++)
                for (int p = 0; p < planes; p++)
                    for (int x = 0; x < bytesPerLine; x++)
                    {
                        // Padding columns past the width are black; they are encoded but lie
                        // outside the image size set in the header.
                        Color c = x < width ? pixel(x, y) : Color.Black;
                        if (paletted)
                        {
                            // Palette indexes follow the order of first appearance, so the first
                            // colour seen is index 0.
                            if (!palette.Contains(c.ToArgb())) palette.Add(c.ToArgb());
                            raw.Add((byte)palette.IndexOf(c.ToArgb()));
                        }
                        else
                            raw.Add(p == 0 ? c.R : p == 1 ? c.G : c.B);
                    }
            var file = new List<byte>(new byte[128]);
            // PCX header: manufacturer 0x0A, version 5, encoding 1 (run-length) and 8 bits per
            // pixel per plane. The minimum corner at bytes 4 to 7 stays zero.
            file[0] = 0x0A; file[1] = 5; file[2] = 1; file[3] = 8;
            // The maximum coordinates are inclusive, hence width minus 1 and height minus 1,
            // stored little-endian.
            file[8] = (byte)(width - 1); file[9] = (byte)((width - 1) >> 8);
            file[10] = (byte)(height - 1); file[11] = (byte)((height - 1) >> 8);
            file[65] = (byte)planes; file[66] = (byte)bytesPerLine; file[67] = (byte)(bytesPerLine >> 8);
            file[68] = 1;
            for (int i = 0; i < raw.Count;)
            {
                int run = 1;
                while (i + run < raw.Count && run < 63 && raw[i + run] == raw[i]) run++;
                // A marker byte carries the run length in its low six bits, which caps a run at
                // 63. A single byte of 0xC0 or more still needs a marker of count 1, or a decoder
                // would read it as a count.
                if (run > 1 || raw[i] >= 0xC0) file.Add((byte)(0xC0 | run));
                file.Add(raw[i]);
                i += run;
            }
            if (paletted)
            {
                // Byte 0x0C introduces the trailing palette of 256 RGB triplets; slots past the
                // colours used are written black.
                file.Add(0x0C);
                for (int i = 0; i < 256; i++)
                {
                    Color c = Color.FromArgb(i < palette.Count ? palette[i] : 0);
                    file.AddRange(new[] { c.R, c.G, c.B });
                }
            }
            return file.ToArray();
        }

        public static void AssertPixels(Bitmap image, int width, int height, Func<int, int, Color> pixel)
        {
            Assert.Equal(new Size(width, height), image.Size);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    Assert.Equal(pixel(x, y).ToArgb(), image.GetPixel(x, y).ToArgb());
        }
    }

    public class SignatureFileTests : TempFolderFixture
    {
        /// <summary>
        /// Opaque colours that vary across both axes. For x 6, y 3 this gives red 44, green 14 and
        /// blue 28, so a shifted or transposed decode fails.
        /// </summary>
        private static readonly Func<int, int, Color> Pixel = (x, y) => Color.FromArgb(255, (x * 50) % 256, (y * 90) % 256, (x * y * 30) % 256);

        private static Bitmap Picture()
        {
            var bitmap = new Bitmap(7, 4);
            for (int y = 0; y < 4; y++)
                for (int x = 0; x < 7; x++)
                    bitmap.SetPixel(x, y, Pixel(x, y));
            return bitmap;
        }

        [Fact]
        public void SignatureFile_SavesLoadsAndChallengesThePassword()
        {
            string file = Path.Combine(_dir, "john.sig");
            using (var signature = new SignatureFile("SIG1", 3, "ACME01", "John Appraiser", "Secret7", Picture()))
            using (var ms = new MemoryStream())
            {
                // Saving to a stream and then to disk makes the load go through the path
                // constructor.
                signature.Save(ms);
                File.WriteAllBytes(file, ms.ToArray());
            }
            using (var loaded = new SignatureFile(file))
            {
                Assert.Equal("John Appraiser", loaded.Record.Name);
                Assert.Equal(3, loaded.Record.Version);
                // ChallengePassword is case-sensitive, while ChallengePasswordIgnoreCase is not.
                Assert.True(loaded.ChallengePassword("Secret7"));
                Assert.False(loaded.ChallengePassword("secret7"));
                Assert.True(loaded.ChallengePasswordIgnoreCase("SECRET7"));
                Assert.False(loaded.ChallengePassword("Wrong"));
                Pcx.AssertPixels((Bitmap)loaded.Image, 7, 4, Pixel);
            }
        }

        [Fact]
        public void SignatureSecurityService_ChecksThePasswordAgainstTheSaltedHash()
        {
            var record = new SecurityRecord("SIG1", 1, "ACME01", "Jane", "Pa55word");
            var reloaded = new SecurityRecord();
            // The hash comes from a record reloaded from its RawBytes, so the check also covers
            // the record's serialization.
            reloaded.Load(record.RawBytes);
            string hash = SignatureSecurityService.CreateHash(reloaded, "salt!");

            Assert.True(SignatureSecurityService.VerifyHash(hash, "salt!", "Pa55word"));
            Assert.False(SignatureSecurityService.VerifyHash(hash, "salt!", "pa55word"));
            // Verification needs both the same salt and the exact-case password.
            Assert.False(SignatureSecurityService.VerifyHash(hash, "other", "Pa55word"));

            byte[] salt = SignatureSecurityService.GenerateSalt();
            byte[] salted = SignatureSecurityService.GenerateSaltedHash(new byte[] { 1, 2, 3 }, salt);
            // The same bytes and salt give an equal hash, and one changed byte does not.
            Assert.True(SignatureSecurityService.CompareByteArrays(salted, SignatureSecurityService.GenerateSaltedHash(new byte[] { 1, 2, 3 }, salt)));
            Assert.False(SignatureSecurityService.CompareByteArrays(salted, SignatureSecurityService.GenerateSaltedHash(new byte[] { 1, 2, 4 }, salt)));
        }

        /// <summary>A signature file's stream: its record, then the image bytes.</summary>
        private static SignatureFile Load(byte[] image)
        {
            using (var ms = new MemoryStream())
            {
                new SecurityRecord("SIG1", 1, "ACME01", "Jane", "pw").Save(ms);
                ms.Write(image, 0, image.Length);
                // Rewound so SignatureFile reads the record from the start, with the image bytes
                // after it.
                ms.Position = 0;
                return new SignatureFile(ms);
            }
        }

        [Fact]
        public void Pcx_DecodesPalettedAndRgbImages()
        {
            // A signature file whose image is a PCX decodes through SignatureFile's PCX fallback.
            using (var signature = Load(Pcx.Make(7, 4, Pixel, true)))
                Pcx.AssertPixels((Bitmap)signature.Image, 7, 4, Pixel);
            using (var signature = Load(Pcx.Make(9, 5, Pixel, false)))
                Pcx.AssertPixels((Bitmap)signature.Image, 9, 5, Pixel);
            // Three bytes that form no image give a null Image rather than an exception.
            using (var signature = Load(new byte[] { 1, 2, 3 }))
                Assert.Null(signature.Image);
        }
    }
}

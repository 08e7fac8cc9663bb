// Stand-in for the gdi32.dll functions the Framework calls (font creation, selection, text
// metrics and character widths, font installation). Managed code over System.Drawing: a font
// handle is a System.Drawing.Font built from the LOGFONT, widths come from measuring each
// character, so text is measured the same way on any platform.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using System.Text;

using NORLETEC.Framework.InteropServices;

namespace NORLETEC.Framework.WinAPI
{
    internal static class Gdi32
    {
        private static readonly object _lock = new object();
        private static readonly Dictionary<IntPtr, Font> _fonts = new Dictionary<IntPtr, Font>();
        private static readonly PrivateFontCollection _addedFonts = new PrivateFontCollection();
        private static long _nextHandle = 0x1000;

        /// <summary>Creates a font from a LOGFONT; the height is in device units (pixels).</summary>
        public static IntPtr CreateFontIndirect(ref LOGFONT logfont)
        {
            FontFamily family = FindFamily(logfont.lfFaceName);
            FontStyle style = FontStyle.Regular;
            if (logfont.lfWeight >= 600 && family.IsStyleAvailable(FontStyle.Bold)) style |= FontStyle.Bold;
            if (logfont.lfItalic != 0 && family.IsStyleAvailable(style | FontStyle.Italic)) style |= FontStyle.Italic;
            if (logfont.lfUnderline != 0) style |= FontStyle.Underline;
            if (logfont.lfStrikeOut != 0) style |= FontStyle.Strikeout;
            if (!family.IsStyleAvailable(style)) style = FontStyle.Regular;

            // A negative height is the character (em) height, a positive one the cell height; 0
            // asks for a default size.
            float emSize;
            if (logfont.lfHeight < 0)
            {
                emSize = -logfont.lfHeight;
            }
            else if (logfont.lfHeight > 0)
            {
                emSize = logfont.lfHeight * (float)family.GetEmHeight(style) / family.GetLineSpacing(style);
            }
            else
            {
                emSize = 16;
            }

            Font font = new Font(family, Math.Max(emSize, 1f), style, GraphicsUnit.Pixel);
            return Register(font);
        }

        /// <summary>Selects a font into a DC and returns the font selected before.</summary>
        public static IntPtr SelectObject(IntPtr hdc, IntPtr hObject)
        {
            User32.DeviceContext dc = User32.GetDeviceContext(hdc);
            if (dc == null)
            {
                return IntPtr.Zero;
            }
            IntPtr old = dc.SelectedFont;
            dc.SelectedFont = hObject;
            return old;
        }

        public static bool DeleteObject(IntPtr hObject)
        {
            lock (_lock)
            {
                Font font;
                if (!_fonts.TryGetValue(hObject, out font))
                {
                    return false;
                }
                _fonts.Remove(hObject);
                font.Dispose();
                return true;
            }
        }

        /// <summary>
        /// The metrics of the font selected into the DC (TEXTMETRIC holds no value that is read);
        /// false when the DC has no font.
        /// </summary>
        public static bool GetTextMetrics(IntPtr hdc, out TEXTMETRIC lptm)
        {
            lptm = new TEXTMETRIC();
            return SelectedFont(hdc) != null;
        }

        /// <summary>
        /// Writes the advance width of each character code from first to last (as ints) to the
        /// buffer, measured in the font selected into the DC.
        /// </summary>
        public static bool GetCharWidth(IntPtr hdc, uint iFirstChar, uint iLastChar, IntPtr lpBuffer)
        {
            Font font = SelectedFont(hdc);
            if (font == null || iLastChar < iFirstChar || lpBuffer == IntPtr.Zero)
            {
                return false;
            }
            int[] widths = MeasureWidths(font, (int)iFirstChar, (int)iLastChar);
            Marshal.Copy(widths, 0, lpBuffer, widths.Length);
            return true;
        }

        /// <summary>
        /// Makes the fonts of a font file available to CreateFontIndirect; returns the number of
        /// fonts added (0 when the file holds none or cannot be read).
        /// </summary>
        public static int AddFontResource(string lpszFilename)
        {
            lock (_lock)
            {
                int before = _addedFonts.Families.Length;
                try
                {
                    _addedFonts.AddFontFile(lpszFilename);
                }
                catch (Exception)
                {
                    return 0;
                }
                return Math.Max(_addedFonts.Families.Length - before, 0);
            }
        }

        private static IntPtr Register(Font font)
        {
            lock (_lock)
            {
                IntPtr handle = new IntPtr(++_nextHandle);
                _fonts[handle] = font;
                return handle;
            }
        }

        private static Font SelectedFont(IntPtr hdc)
        {
            User32.DeviceContext dc = User32.GetDeviceContext(hdc);
            if (dc == null)
            {
                return null;
            }
            lock (_lock)
            {
                Font font;
                return _fonts.TryGetValue(dc.SelectedFont, out font) ? font : null;
            }
        }

        private static FontFamily FindFamily(string faceName)
        {
            if (!string.IsNullOrEmpty(faceName))
            {
                lock (_lock)
                {
                    foreach (FontFamily added in _addedFonts.Families)
                    {
                        if (string.Equals(added.Name, faceName, StringComparison.OrdinalIgnoreCase))
                        {
                            return added;
                        }
                    }
                }
                try
                {
                    return new FontFamily(faceName);
                }
                catch (ArgumentException)
                {
                    // Not installed: GDI falls back to another face, so does this.
                }
            }
            return FontFamily.GenericSansSerif;
        }

        /// <summary>
        /// Advance widths, in pixels, of the ANSI (windows-1252) character codes first..last.
        /// </summary>
        private static int[] MeasureWidths(Font font, int first, int last)
        {
            Encoding ansi = Encoding.GetEncoding(1252);
            int[] widths = new int[last - first + 1];
            using (Bitmap bitmap = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(bitmap))
            using (StringFormat format = (StringFormat)StringFormat.GenericTypographic.Clone())
            {
                g.PageUnit = GraphicsUnit.Pixel;
                g.TextRenderingHint = TextRenderingHint.AntiAlias;
                format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
                for (int code = first; code <= last; code++)
                {
                    if (code < 32)
                    {
                        continue;
                    }
                    string text = ansi.GetString(new byte[] { (byte)code });
                    SizeF size = g.MeasureString(text, font, PointF.Empty, format);
                    widths[code - first] = (int)Math.Round(size.Width);
                }
            }
            return widths;
        }
    }
}

using System.Runtime.InteropServices;

namespace NORLETEC.Framework.InteropServices {
    /// <summary>Sizes shared by the font structures.</summary>
    public static class Constants {
        /// <summary>
        /// Bytes set aside for a face name, the Win32 LF_FACESIZE.
        /// </summary>
        public const int LF_FACESIZE = 32;
    }

    /// <summary>
    /// The Win32 LOGFONT (ANSI): five ints, eight bytes and a 32-byte face name, 60 bytes in all,
    /// the size form files store a font in.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    [ComVisible(false)]
    public struct LOGFONT {
        public int lfHeight;
        public int lfWidth;
        public int lfEscapement;
        public int lfOrientation;
        public int lfWeight;
        public byte lfItalic;
        public byte lfUnderline;
        public byte lfStrikeOut;
        public byte lfCharSet;
        public byte lfOutPrecision;
        public byte lfClipPrecision;
        public byte lfQuality;
        public byte lfPitchAndFamily;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Constants.LF_FACESIZE)]
        public string lfFaceName;

        /// <summary>
        /// True when every value, the face name included, is the same.
        /// </summary>
        public bool IsMatch(LOGFONT other) {
            return lfHeight == other.lfHeight
                && lfWidth == other.lfWidth
                && lfEscapement == other.lfEscapement
                && lfOrientation == other.lfOrientation
                && lfWeight == other.lfWeight
                && lfItalic == other.lfItalic
                && lfUnderline == other.lfUnderline
                && lfStrikeOut == other.lfStrikeOut
                && lfCharSet == other.lfCharSet
                && lfOutPrecision == other.lfOutPrecision
                && lfClipPrecision == other.lfClipPrecision
                && lfQuality == other.lfQuality
                && lfPitchAndFamily == other.lfPitchAndFamily
                && string.Equals(lfFaceName, other.lfFaceName);
        }
    }

    /// <summary>
    /// The Win32 TEXTMETRIC: the metrics of the font selected into a DC. Nothing reads any of its
    /// values, so it holds none.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    [ComVisible(false)]
    public struct TEXTMETRIC {
    }
}

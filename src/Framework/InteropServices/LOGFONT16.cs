/*
 * Maps the 16-bit LOGFONT structure with explicit byte offsets: five shorts at 0 through 8, then
 * eight single-byte fields at 10 through 17, for 18 bytes in all. The face name sits in its own
 * struct.
 */
using System.Runtime.InteropServices;

namespace NORLETEC.Framework.InteropServices {
    /// <summary>Large fonts do not behave very well on the printers.</summary>
    [StructLayout(LayoutKind.Explicit)]
    [ComVisible(false)]
    unsafe internal struct LOGFONT16Name {
        /// <summary>
        /// ByValTStr marshals the name inline as a fixed 32-character buffer, which holds up to 31
        /// characters plus the terminator.
        /// </summary>
        public const int LF_FACESIZE = 32;
        [FieldOffset(0)]
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = LF_FACESIZE)]
        public string lfFaceName;
    }

    /// <summary>Large fonts do not behave very well on the printers.</summary>
    [StructLayout(LayoutKind.Explicit)]
    [ComVisible(false)]
    unsafe internal struct LOGFONT16 {
        [FieldOffset(0)]
        public short lfHeight;
        [FieldOffset(2)]
        public short lfWidth;
        [FieldOffset(4)]
        public short lfEscapement;
        [FieldOffset(6)]
        public short lfOrientation;
        [FieldOffset(8)]
        public short lfWeight;
        /// <summary>
        /// lfItalic, lfUnderline and lfStrikeOut are byte flags, where any nonzero value turns the
        /// style on.
        /// </summary>
        [FieldOffset(10)]
        public byte lfItalic;
        [FieldOffset(11)]
        public byte lfUnderline;
        [FieldOffset(12)]
        public byte lfStrikeOut;
        [FieldOffset(13)]
        public byte lfCharSet;
        [FieldOffset(14)]
        public byte lfOutPrecision;
        [FieldOffset(15)]
        public byte lfClipPrecision;
        [FieldOffset(16)]
        public byte lfQuality;
        [FieldOffset(17)]
        public byte lfPitchAndFamily;
    }
}

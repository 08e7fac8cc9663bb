using System;
using System.Collections.Generic;
using System.Globalization;

using NORLETEC.Framework.InteropServices;

namespace NORLETEC.Framework.Forms.Designer {
    /// <summary>
    /// The fonts that FontType numbers stand for. A type's name gives its face and size: HLV is
    /// the form face (its bold sizes the bold face), TIM Times, ARIAL_ the Arial version, the
    /// number the size in points and B, I or C bold, italic or condensed. Heights are in form
    /// units (1/300 inch), negative for a character height, as SetFont2 computes them.
    /// </summary>
    internal sealed class GlobalFontTable {
        const string FormFontName = "NORLETEC Sans Narrow";
        const string BoldFontName = "NORLETEC Sans Bold";
        const string TimesFontName = "Times New Roman";
        const string ArialFontName = "Arial";
        const string FixedFontName = "Courier New";

        private static readonly GlobalFontTable _instance = new GlobalFontTable();
        private readonly Dictionary<int, LOGFONT> _fonts = new Dictionary<int, LOGFONT>();

        public static GlobalFontTable Instance {
            get { return _instance; }
        }

        /// <summary>
        /// The font of a FontType number; a number that is no font type gives the form face at
        /// 8 points.
        /// </summary>
        public LOGFONT this[int fontType] {
            get {
                LOGFONT font;
                if (!_fonts.TryGetValue(fontType, out font)) {
                    font = Create(PointsToHeight(8), 400, 0, FormFontName);
                }
                return font;
            }
        }

        /// <summary>Builds a LOGFONT with the given height, weight, italic flag and face.</summary>
        public static LOGFONT Create(int height, int weight, byte italic, string faceName) {
            return new LOGFONT {
                lfHeight = height,
                lfWeight = weight,
                lfItalic = italic,
                lfCharSet = 0,
                lfQuality = 2,
                lfFaceName = faceName ?? string.Empty
            };
        }

        private GlobalFontTable() {
            foreach (FontType type in Enum.GetValues(typeof(FontType))) {
                _fonts[(int)type] = FromName(type.ToString());
            }
        }

        private static int PointsToHeight(int points) {
            return -(int)((points / 0.24) + 0.5);
        }

        /// <summary>Reads face, size and style from a FontType name such as HLV8BC_BLD_LBL.</summary>
        private static LOGFONT FromName(string name) {
            bool arial = name.StartsWith("ARIAL_", StringComparison.Ordinal);
            if (arial) {
                name = name.Substring("ARIAL_".Length);
            }

            string code = name.Split('_')[0];
            string prefix;
            string face;
            if (code.StartsWith("HLV", StringComparison.Ordinal)) {
                prefix = "HLV";
                face = FormFontName;
            } else if (code.StartsWith("TIM", StringComparison.Ordinal)) {
                prefix = "TIM";
                face = TimesFontName;
            } else if (code.StartsWith("ELITE", StringComparison.Ordinal)) {
                prefix = "ELITE";
                face = FixedFontName;
            } else {
                prefix = "VSM";
                face = FixedFontName;
            }

            string rest = code.Substring(prefix.Length);
            int digits = 0;
            while (digits < rest.Length && char.IsDigit(rest[digits])) {
                digits++;
            }
            int points = digits > 0 ? int.Parse(rest.Substring(0, digits), CultureInfo.InvariantCulture) : 10;
            string styles = rest.Substring(digits);
            bool bold = styles.Contains("B");
            bool italic = styles.Contains("I");

            if (arial) {
                face = ArialFontName;
            } else if (bold && face == FormFontName) {
                face = BoldFontName;
            }

            return Create(PointsToHeight(points), bold ? 700 : 400, (byte)(italic ? 1 : 0), face);
        }
    }
}

namespace NORLETEC.Framework.Forms.Designer {
    /// <summary>Font types and their legacy font names:
    /// HV4_SML_FTR   = 0,  HLV7
    /// HV6C_LRG_FTR  = 1,  HL7_HV7
    /// HV6BC         = 2,
    /// HV7_LRG_HDR   = 3,
	///	HV7BC         = 4,
    /// HV7I          = 5,  HLV7
    /// HV8           = 6,  HLV7_7
    /// HV8C_LABEL    = 7,  HLV8C
    /// HV8B          = 8,
    /// HV8BC_BLD_LBL = 9,
    /// HV8I_ITL_LBL  = 10, HLV8I
    /// HV9C          = 11, HLV9B
    /// HV9B          = 12, HLV9B
    /// HV10C         = 13,
    /// HV10B         = 14,
    /// HV12BC_FRM_TTL= 15, HLV12B
    /// TIM8          = 16,
    /// TIM12         = 17, TIM12_
    /// TIM14         = 19, TIM14_      
    /// TIM12_B       = 20, TIM12B
    /// TIM14_B       = 21, TIM14B
    /// ELITE10_DATA  = 22, SPR7_
    /// VSM10         = 23, VSM10_
    /// HV4BCR_SML_BNR= 25, HLV4_
    /// HV8BCR_LRG_BNR= 26, HLV8_</summary>
    internal enum FontType {
        /// <summary>
        /// The values are stored in forms; gaps such as 18, 24 and 27 to 33 must not be reused for
        /// other fonts.
        /// </summary>
        HLV4_SML_FTR = 0,         // orig_font_01     
        HLV6C_LRG_FTR = 1,        // orig_font_02
        HLV6BC = 2,               // orig_font_02      
        HLV7_LRG_HDR = 3,         // orig_font_03
        HLV7BC = 4,               // orig_font_03
        HLV7I = 5,                // orig_font_03
        HLV8 = 6,                 // orig_font_04
        HLV8C_LABEL = 7,          // orig_font_04
        HLV8B = 8,                // orig_font_04
        HLV8BC_BLD_LBL = 9,       // orig_font_04
        HLV8I_ITL_LBL = 10,       // orig_font_04
        HLV9C = 11,               // orig_font_0301
        HLV9B = 12,               // orig_font_0301
        HLV10C = 13,              // orig_font_05
        HLV10B = 14,              // orig_font_05
        HLV12BC_FRM_TTL = 15,     // orig_font_06
        TIM8 = 16,                // orig_font_07
        TIM12 = 17,               // orig_font_08
        /// <summary>
        /// 18 and 19 are unused here.
        /// </summary>
        TIM12B = 20,              // orig_font_09
        TIM14B = 21,              // orig_font_10
        ELITE10_DATA = 22,        // orig_font_11
        VSM10 = 23,               // orig_font_12
        /// <summary>
        /// Banner fonts sit at 25 and 26.
        /// </summary>
        HLV4BCR_SML_BNR = 25,     // Banner_font_small
        HLV8BCR_LRG_BNR = 26,     // Banner_font_large
        HLV5 = 34,                // orig_font_extra_1
        HLV7C = 35,               // orig_font_extra_1
        HLV4B = 37,               // orig_font_extra_2
        HLV4I = 38,               // orig_font_extra_3
        HLV6IC = 39,              // orig_font_extra_3
        HLV9I = 40,               // orig_font_extra_3
        HLV10I = 41,              // orig_font_extra_3
        HLV11 = 42,               // orig_font_extra_4
        HLV11I = 43,              // orig_font_extra_4
        HLV11B = 44,              // orig_font_extra_4
        HLV12 = 45,               // orig_font_extra_4
        HLV12I = 46,              // orig_font_extra_4
        HLV13 = 47,               // orig_font_extra_5
        HLV13I = 48,              // orig_font_extra_5
        HLV13B = 49,              // orig_font_extra_5
        HLV14 = 50,               // orig_font_extra_6
        HLV14I = 51,              // orig_font_extra_6
        HLV14B = 52,              // orig_font_extra_6 
        TIM8B = 53,               // orig_font_extra_7
        TIM9 = 54,                // orig_font_extra_7
        TIM9B = 55,               // orig_font_extra_7
        TIM10 = 56,               // orig_font_extra_7
        TIM10B = 57,              // orig_font_extra_7
        TIM11 = 58,               // orig_font_extra_7
        TIM11B = 59,              // orig_font_extra_7
        TIM13 = 60,               // orig_font_extra_8
        TIM13B = 61,              // orig_font_extra_8
        TIM14 = 62,               // orig_font_extra_8
        TIM7 = 63,                // orig_font_extra_9
        TIM7B = 64,               // orig_font_extra_9 
        TIM6 = 65,                // orig_font_extra_10
        TIM6B = 66,               // orig_font_extra_10
        /// <summary>
        /// The values from 67 on are Arial versions of the font types listed above them.
        /// </summary>
        ARIAL_HLV4_SML_FTR = 67,  // not an original font/size
        ARIAL_HLV6C_LRG_FTR = 68, // orig_font_0101
        ARIAL_HLV6B = 69,         // not_an_original_font/size
        ARIAL_HLV7_LRG_HDR = 70,  // orig_font_0202
        ARIAL_HLV7BC = 71,        // not an original font/size
        ARIAL_HLV7I = 72,         // orig_font_0206
        ARIAL_HLV8_LABEL = 73,    // orig_font_0401
        ARIAL_HLV8C = 74,         // orig_font_0403
        ARIAL_HLV8B = 75,         // orig_font_0402
        ARIAL_HLV8BC_BLD_LBL = 76,// not an original font/size
        ARIAL_HLV8I_ITL_LBL = 77, // orig_font_0405
        ARIAL_HLV9C = 78,         // orig_font_0302
        ARIAL_HLV9B = 79,         // orig_font_0303  // HLV9B
        ARIAL_HLV10C = 80,        // orig_font_0501
        ARIAL_HLV10B = 81,        // orig_font_0502
        ARIAL_HLV12BC_FRM_TTL = 82, // orig_font_0604
        ARIAL_HLV4BCR_SML_BNR = 83, // orig_font_0102
        ARIAL_HLV8BCR_LRG_BNR = 84, // orig_font_0401
        ARIAL_HLV5 = 85,          // orig_font_0105
        ARIAL_HLV7C = 86,         // orig_font_0201
        ARIAL_HLV4B = 87,         // orig_font_0104
        ARIAL_HLV4I = 88,         // orig_font_0103
        ARIAL_HLV6IC = 89,        // orig_font_0102
        ARIAL_HLV9I = 90,         // orig_font_0301
        ARIAL_HLV10I = 91,        // orig_font_0505 HLV10I
        ARIAL_HLV11 = 92,         // HLV11
        ARIAL_HLV11I = 93,        // HLV11_I
        ARIAL_HLV11B = 94,        // HLV11_B
        ARIAL_HLV12 = 95,         // HLV12
        ARIAL_HLV12I = 96,        // HLV12_I
        ARIAL_HLV13 = 97,         // HLV13
        ARIAL_HLV13I = 98,        // HLV13_I
        ARIAL_HLV13B = 99,        // HLV13_B
        ARIAL_HLV14 = 100,        // HLV14
        ARIAL_HLV14I = 101,        // HLV14_I
        ARIAL_HLV14B = 102 // ARIAL_HLV14B	
    }

    /// <summary>Element index used by this.fontName[] array.</summary>
    public enum BannerType {
        /// <summary>
        /// The sign gives the direction: positive values are horizontal banners, negative ones
        /// vertical.
        /// </summary>
        HorizontalCenter = 1,
        HorizontalBottom = 2,
        HorizontalTop = 3,
        VerticalCenter = -1,
        VerticalBottom = -2,
        VerticalTop = -3
    }

    public enum InversionType {
        Normal = 0,
        /// <summary>
        /// Normal is 0 and Inverse is 100.
        /// </summary>
        Inverse = 100
    }

    public enum JustifyType {
        Centerer = 0,
        /// <summary>
        /// Justify is 0x7FFF, the short maximum; Right and Left use the signs -1 and 1, and
        /// Centerer is zero.
        /// </summary>
        Justify = 0x7FFF,
        Right = -1,
        Left = 1
    }

    public enum BoxType {
        OpenRight = 1,
        OpenLeft = 2,
        Rounded = 3,
        SmallSquare = 4,
        LargeSquare = 5,
        LargeSquareLite = 6,
        SquareFoot = 7,
        RadioButtonThin = 8,
        RadioButtonMedium = 9,
        RadioButtonThick = 10
    }

    public enum LineType {
        /// <summary>
        /// Solid starts at 1, so zero is not a valid line type.
        /// </summary>
        Solid = 1,
        Dotted
    }

    enum FontStyle {
        /// <summary>
        /// Bit flags that may be combined, such as bold with italic giving 3.
        /// </summary>
        styleNormal = 0x00000000,
        styleBold = 0x00000001,
        styleItalic = 0x00000002,
        styleUnderline = 0x00000004,
        styleStikeOut = 0x00000008
    }

    enum OrientationType {
        /// <summary>
        /// The landscape value is 900, the 90 degrees given in tenths of a degree as in a font
        /// escapement.
        /// </summary>
        Landscape = 900,
        Portrait = 0,
    }

    enum FontWarp {
        /// <summary>
        /// Warp runs from -2 to 2, with normal at zero.
        /// </summary>
        warpVeryCondensed = -2,
        warpCondensed = -1,
        warpNormal = 0,
        warpWide = 1,
        warpVeryWide = 2
    }
}

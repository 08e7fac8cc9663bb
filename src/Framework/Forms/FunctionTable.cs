/*
 * Holds a single shared catalogue that maps each FormFunctionId to a name and an ordered list of
 * parameter types. The private constructor fills the catalogue once, when Instance is first
 * called. ParamCount, ParamType and FunctionName all look up an entry through GetFunctionEntry,
 * which throws for an id that was never registered. The ordered types decide how many values a
 * function carries and how each value is read from a stream.
 */
using System;
using System.Collections.Specialized;

//Holds a table to store valid functions and their paramters

namespace NORLETEC.Framework.Forms
{
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class FunctionTableEntry
    {
        public string FunctionName = null;
        public ParameterId[] ParameterId = null;

        public FunctionTableEntry()
        {
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    internal class FunctionTable
    {
        /// <summary>
        /// Each id is added exactly once. ListDictionary.Add throws ArgumentException on a
        /// duplicate key, so registering an id twice would make construction fail.
        /// </summary>
        private FunctionTable()
        {
            FunctionTableEntry fte;

            // IntHMI and IntVMI values are still stored as plain 32-bit integers during
            // serialization; the distinct ids only label the value.
            fte = new FunctionTableEntry();
            fte.FunctionName = "e.HLINE";
            fte.ParameterId = new ParameterId[3];
            fte.ParameterId[0] = ParameterId.IntHMI;
            fte.ParameterId[1] = ParameterId.Int;
            fte.ParameterId[2] = ParameterId.LineType;
            m_FunctionDictionary.Add(FormFunctionId.DrawHLine, fte);

            fte = new FunctionTableEntry();
            fte.FunctionName = "e.VLINE";
            fte.ParameterId = new ParameterId[3];
            fte.ParameterId[0] = ParameterId.IntVMI;
            fte.ParameterId[1] = ParameterId.Int;
            fte.ParameterId[2] = ParameterId.Int;
            m_FunctionDictionary.Add(FormFunctionId.DrawVLine, fte);

            fte = new FunctionTableEntry();
            fte.FunctionName = "e.SHADE";
            fte.ParameterId = new ParameterId[3];
            fte.ParameterId[0] = ParameterId.IntVMI;
            fte.ParameterId[1] = ParameterId.IntHMI;
            fte.ParameterId[2] = ParameterId.Int;
            m_FunctionDictionary.Add(FormFunctionId.DrawShade, fte);

            fte = new FunctionTableEntry();
            fte.FunctionName = "e.LINEBOX";
            fte.ParameterId = new ParameterId[3];
            fte.ParameterId[0] = ParameterId.IntVMI;
            fte.ParameterId[1] = ParameterId.IntHMI;
            fte.ParameterId[2] = ParameterId.Int;
            m_FunctionDictionary.Add(FormFunctionId.DrawLineBox, fte);

            fte = new FunctionTableEntry();
            fte.FunctionName = "e.BOX";
            fte.ParameterId = new ParameterId[1];
            fte.ParameterId[0] = ParameterId.BoxType;
            m_FunctionDictionary.Add(FormFunctionId.DrawBox, fte);

            fte = new FunctionTableEntry();
            fte.FunctionName = "e.TEXT";
            fte.ParameterId = new ParameterId[1];
            fte.ParameterId[0] = ParameterId.String;
            m_FunctionDictionary.Add(FormFunctionId.DrawText, fte);

            // This entry and the BANNEREX entry below differ only at position 1: a FontType
            // integer here, a full LOGFONT record there.
            fte = new FunctionTableEntry();
            fte.FunctionName = "e.BANNER";
            fte.ParameterId = new ParameterId[7];
            fte.ParameterId[0] = ParameterId.BannerType;
            fte.ParameterId[1] = ParameterId.FontType;
            fte.ParameterId[2] = ParameterId.IntVMI;
            fte.ParameterId[3] = ParameterId.IntHMI;
            fte.ParameterId[4] = ParameterId.String;
            fte.ParameterId[5] = ParameterId.JustifyType;
            fte.ParameterId[6] = ParameterId.InversionType;
            m_FunctionDictionary.Add(FormFunctionId.DrawBanner, fte);

            fte = new FunctionTableEntry();
            fte.FunctionName = "e.BANNEREX";
            fte.ParameterId = new ParameterId[7];
            fte.ParameterId[0] = ParameterId.BannerType;
            fte.ParameterId[1] = ParameterId.LogFont;
            fte.ParameterId[2] = ParameterId.IntVMI;
            fte.ParameterId[3] = ParameterId.IntHMI;
            fte.ParameterId[4] = ParameterId.String;
            fte.ParameterId[5] = ParameterId.JustifyType;
            fte.ParameterId[6] = ParameterId.InversionType;
            m_FunctionDictionary.Add(FormFunctionId.DrawBannerEx, fte);

            // Same layout as BANNER but with no font parameter, giving six values.
            fte = new FunctionTableEntry();
            fte.FunctionName = "e.BANNER2";
            fte.ParameterId = new ParameterId[6];
            fte.ParameterId[0] = ParameterId.BannerType;
            fte.ParameterId[1] = ParameterId.IntVMI;
            fte.ParameterId[2] = ParameterId.IntHMI;
            fte.ParameterId[3] = ParameterId.String;
            fte.ParameterId[4] = ParameterId.JustifyType;
            fte.ParameterId[5] = ParameterId.InversionType;
            m_FunctionDictionary.Add(FormFunctionId.DrawBanner2, fte);

            fte = new FunctionTableEntry();
            fte.FunctionName = "e.FONT";
            fte.ParameterId = new ParameterId[2];
            fte.ParameterId[0] = ParameterId.FontType;
            fte.ParameterId[1] = ParameterId.Orientation;
            m_FunctionDictionary.Add(FormFunctionId.SetFont, fte);

            fte = new FunctionTableEntry();
            fte.FunctionName = "e.FONTEX";
            fte.ParameterId = new ParameterId[1];
            fte.ParameterId[0] = ParameterId.LogFont;
            m_FunctionDictionary.Add(FormFunctionId.SetFontEx, fte);

            // The parameters begin with a string and an integer, followed by warp, style and
            // orientation.
            fte = new FunctionTableEntry();
            fte.FunctionName = "e.FONT2";
            fte.ParameterId = new ParameterId[5];
            fte.ParameterId[0] = ParameterId.String;
            fte.ParameterId[1] = ParameterId.Int;
            fte.ParameterId[2] = ParameterId.FontWarp;
            fte.ParameterId[3] = ParameterId.FontStyle;
            fte.ParameterId[4] = ParameterId.Orientation;
            m_FunctionDictionary.Add(FormFunctionId.SetFont2, fte);

            fte = new FunctionTableEntry();
            fte.FunctionName = "e.ABS";
            fte.ParameterId = new ParameterId[2];
            fte.ParameterId[0] = ParameterId.Int;
            fte.ParameterId[1] = ParameterId.Int;
            m_FunctionDictionary.Add(FormFunctionId.SetAbs, fte);

            fte = new FunctionTableEntry();
            fte.FunctionName = "e.HABS";
            fte.ParameterId = new ParameterId[1];
            fte.ParameterId[0] = ParameterId.IntHMI;
            m_FunctionDictionary.Add(FormFunctionId.SetHAbs, fte);

            fte = new FunctionTableEntry();
            fte.FunctionName = "e.VABS";
            fte.ParameterId = new ParameterId[1];
            fte.ParameterId[0] = ParameterId.IntVMI;
            m_FunctionDictionary.Add(FormFunctionId.SetVAbs, fte);

            fte = new FunctionTableEntry();
            fte.FunctionName = "e.HREL";
            fte.ParameterId = new ParameterId[1];
            fte.ParameterId[0] = ParameterId.IntHMI;
            m_FunctionDictionary.Add(FormFunctionId.SetHRel, fte);

            fte = new FunctionTableEntry();
            fte.FunctionName = "e.VREL";
            fte.ParameterId = new ParameterId[1];
            fte.ParameterId[0] = ParameterId.IntVMI;
            m_FunctionDictionary.Add(FormFunctionId.SetVRel, fte);

            // JUMP, JUMPH and JUMPV share the same two-parameter layout: an IntHMI followed by an
            // IntVMI.
            fte = new FunctionTableEntry();
            fte.FunctionName = "e.JUMP";
            fte.ParameterId = new ParameterId[2];
            fte.ParameterId[0] = ParameterId.IntHMI;
            fte.ParameterId[1] = ParameterId.IntVMI;
            m_FunctionDictionary.Add(FormFunctionId.Jump, fte);

            fte = new FunctionTableEntry();
            fte.FunctionName = "e.JUMPH";
            fte.ParameterId = new ParameterId[2];
            fte.ParameterId[0] = ParameterId.IntHMI;
            fte.ParameterId[1] = ParameterId.IntVMI;
            m_FunctionDictionary.Add(FormFunctionId.JumpH, fte);

            fte = new FunctionTableEntry();
            fte.FunctionName = "e.JUMPV";
            fte.ParameterId = new ParameterId[2];
            fte.ParameterId[0] = ParameterId.IntHMI;
            fte.ParameterId[1] = ParameterId.IntVMI;
            m_FunctionDictionary.Add(FormFunctionId.JumpV, fte);

            fte = new FunctionTableEntry();
            fte.FunctionName = "e.SAVE";
            // A null list makes ParamCount return 0 for this id. ParamType must not be called for
            // it, because indexing the null array throws.
            fte.ParameterId = null;
            m_FunctionDictionary.Add(FormFunctionId.Save, fte);

            fte = new FunctionTableEntry();
            fte.FunctionName = "e.SETLMARGIN";
            fte.ParameterId = new ParameterId[1];
            fte.ParameterId[0] = ParameterId.IntLMargin;
            m_FunctionDictionary.Add(FormFunctionId.SetLMargin, fte);

            fte = new FunctionTableEntry();
            fte.FunctionName = "e.HMI";
            fte.ParameterId = new ParameterId[1];
            fte.ParameterId[0] = ParameterId.IntHMI;
            m_FunctionDictionary.Add(FormFunctionId.SetHMI, fte);

            fte = new FunctionTableEntry();
            fte.FunctionName = "e.VMI";
            fte.ParameterId = new ParameterId[1];
            fte.ParameterId[0] = ParameterId.IntVMI;
            m_FunctionDictionary.Add(FormFunctionId.SetVMI, fte);

            fte = new FunctionTableEntry();
            fte.FunctionName = "e.CR";
            fte.ParameterId = null;
            m_FunctionDictionary.Add(FormFunctionId.SetCR, fte);

            fte = new FunctionTableEntry();
            fte.FunctionName = "e.CRLF";
            fte.ParameterId = null;
            m_FunctionDictionary.Add(FormFunctionId.SetCRLF, fte);

            fte = new FunctionTableEntry();
            fte.FunctionName = "e.LF";
            fte.ParameterId = null;
            m_FunctionDictionary.Add(FormFunctionId.SetLF, fte);

            fte = new FunctionTableEntry();
            fte.FunctionName = "e.CHARSPACING";
            fte.ParameterId = new ParameterId[1];
            fte.ParameterId[0] = ParameterId.Int;
            m_FunctionDictionary.Add(FormFunctionId.CharSpacing, fte);

            fte = new FunctionTableEntry();
            fte.FunctionName = "e.ABSCHARSPACING";
            fte.ParameterId = new ParameterId[1];
            fte.ParameterId[0] = ParameterId.Int;
            m_FunctionDictionary.Add(FormFunctionId.AbsCharSpacing, fte);

            // This entry has no function name and ten parameters: a string, two IntHMI/IntVMI
            // pairs, a justify type and four integers.
            fte = new FunctionTableEntry();
            fte.FunctionName = "";
            fte.ParameterId = new ParameterId[10];
            fte.ParameterId[0] = ParameterId.String;
            fte.ParameterId[1] = ParameterId.IntHMI;
            fte.ParameterId[2] = ParameterId.IntVMI;
            fte.ParameterId[3] = ParameterId.IntHMI;
            fte.ParameterId[4] = ParameterId.IntVMI;
            fte.ParameterId[5] = ParameterId.JustifyType;
            fte.ParameterId[6] = ParameterId.Int;
            fte.ParameterId[7] = ParameterId.Int;
            fte.ParameterId[8] = ParameterId.Int;
            fte.ParameterId[9] = ParameterId.Int;
            m_FunctionDictionary.Add(FormFunctionId.DrawDesignField, fte);

            fte = new FunctionTableEntry();
            // Takes a Bitmap parameter, while INSERTBMPBYFILE below takes a String.
            fte.FunctionName = "e.INSERTBMP";
            fte.ParameterId = new ParameterId[1];
            fte.ParameterId[0] = ParameterId.Bitmap;
            m_FunctionDictionary.Add(FormFunctionId.InsertBMP, fte);

            fte = new FunctionTableEntry();
            fte.FunctionName = "e.INSERTBMPBYFILE";
            fte.ParameterId = new ParameterId[1];
            fte.ParameterId[0] = ParameterId.String;
            m_FunctionDictionary.Add(FormFunctionId.InsertBMPByFile, fte);

            fte = new FunctionTableEntry();
            fte.FunctionName = "e.CLEARFIELD";
            fte.ParameterId = new ParameterId[1];
            fte.ParameterId[0] = ParameterId.String;
            m_FunctionDictionary.Add(FormFunctionId.ClearField, fte);
        }

        /// <summary>
        /// Returns the length of the entry's type list. For example, DrawBanner gives 7, and Save
        /// gives 0 because its list is null.
        /// </summary>
        public int ParamCount(FormFunctionId Func)
        {
            FunctionTableEntry fte = GetFunctionEntry(Func);

            if (fte.ParameterId == null)
                return 0;

            return fte.ParameterId.Length;
        }

        /// <summary>
        /// An nParam outside the entry's list throws IndexOutOfRangeException.
        /// </summary>
        public ParameterId ParamType(FormFunctionId Func, int nParam)
        {
            FunctionTableEntry fte = GetFunctionEntry(Func);

            return fte.ParameterId[nParam];
        }

        public string FunctionName(FormFunctionId Func)
        {
            FunctionTableEntry fte = GetFunctionEntry(Func);

            return fte.FunctionName;
        }

        /// <summary>
        /// The ListDictionary indexer returns null for a missing key, so an unregistered id ends in
        /// ArgumentNullException here.
        /// </summary>
        protected FunctionTableEntry GetFunctionEntry(FormFunctionId Func)
        {
            FunctionTableEntry fte = (FunctionTableEntry)m_FunctionDictionary[Func];

            if (fte == null)
            {
                throw new ArgumentNullException("Function Table Entry object is null!");
            }

            return fte;
        }

        /// <summary>
        /// The table is created on the first call and the same instance is returned on every later
        /// call.
        /// </summary>
        public static FunctionTable Instance()
        {
            if (m_Instance == null)
                m_Instance = new FunctionTable();

            return m_Instance;
        }

        private static FunctionTable m_Instance;

        /// <summary>
        /// Holds 33 entries keyed by FormFunctionId; ListDictionary finds a key by linear search.
        /// </summary>
        protected ListDictionary m_FunctionDictionary = new ListDictionary();
    }
}

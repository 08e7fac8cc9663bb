using System;
using System.Collections.Generic;

using NORLETEC.Framework.InteropServices;
namespace NORLETEC.Framework.FileSystem
{
    /// <summary>
    /// ReferenceCount reuses negative values as markers: -1 is the addendum font and -2 the
    /// addendum header font.
    /// </summary>
    public class ReportFontInfo
    {
        public Int16 ReferenceCount { get; set; }
        public LOGFONT LogFont { get; set; }
        public System.Drawing.Color Color { get; set; }
    }
	/// <summary>
	/// A global collection os fix fonts in a report
	/// </summary>
	internal class FontInfo : IFontInfo
	{
		private const int AddendumRefCount = -1;
		private const int AddendumHeaderRefCount = -2;
		private const int NonExistingFont = -3;

		private IList<ReportFontInfo> _fontInfos = new List<ReportFontInfo>();

		/// <summary>
		/// Gets a FixFontInfo Count
		/// </summary>
		public int Count { get { return _fontInfos.Count; } }

		/// <summary>
		/// Gets a AddendumFont
		/// </summary>
		public ReportFontInfo AddendumFont { get; private set; }

		/// <summary>
		/// Gets a AddendumHeaderFont
		/// </summary>
		public ReportFontInfo AddendumHeaderFont { get; private set; }

		/// <summary>
		/// Gets a FixFontInfo by index
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public ReportFontInfo this[int index] { get { return _fontInfos[index]; } }

		/// <summary>
		/// Add a LogFont to the Documents list, return its index.
		/// </summary>
		/// <param name="fontInfo">FixFontInfo struct to add to the list</param>
		/// <returns>the index to the fix font Info</returns>
		public int Add(ReportFontInfo fontInfo)
		{
			int index = -1;

			// check to see if this is the "magic" font used for stamped on text...
			if (string.IsNullOrEmpty(fontInfo.LogFont.lfFaceName))
			{
				return -1;
			}

			// find if there is an existing font that matches
			int foundIndex = GetExistingFontIndex(fontInfo);

			// if there wasn't an exact match, add it 
			if (NonExistingFont == foundIndex)
			{
				_fontInfos.Add(fontInfo);

				// save its index
				index = _fontInfos.Count - 1;
			}
			// While there are ReferenceCounts of 0,-1 and -2 in the report,  
			// the encountering of a -1 or -2 signifies the start of the addendum
			else if (AddendumRefCount == fontInfo.ReferenceCount && null == AddendumFont)
			{
				AddendumFont = fontInfo;
			}
			// While there are ReferenceCounts of 0,-1 and -2 in the report,  
			// the encountering of a -1 or -2 signifies the start of the addendum
			else if (AddendumHeaderRefCount == fontInfo.ReferenceCount && null == AddendumHeaderFont)
			{
				AddendumHeaderFont = fontInfo;
			}
			else
			{
				index = foundIndex;
			}

			return index;
		}

		private int GetExistingFontIndex(ReportFontInfo fontInfo)
		{
			for (int i = 0; i < _fontInfos.Count; i++)
			{
				var tempFontInfo = _fontInfos[i];

				// Every LOGFONT field and the colour must be equal. Only the face name ignores
				// case.
				if (tempFontInfo.Color == fontInfo.Color &&
					tempFontInfo.LogFont.lfHeight == fontInfo.LogFont.lfHeight &&
					tempFontInfo.LogFont.lfWidth == fontInfo.LogFont.lfWidth &&
					tempFontInfo.LogFont.lfEscapement == fontInfo.LogFont.lfEscapement &&
					tempFontInfo.LogFont.lfOrientation == fontInfo.LogFont.lfOrientation &&
					tempFontInfo.LogFont.lfWeight == fontInfo.LogFont.lfWeight &&
					tempFontInfo.LogFont.lfItalic == fontInfo.LogFont.lfItalic &&
					tempFontInfo.LogFont.lfUnderline == fontInfo.LogFont.lfUnderline &&
					tempFontInfo.LogFont.lfStrikeOut == fontInfo.LogFont.lfStrikeOut &&
					tempFontInfo.LogFont.lfCharSet == fontInfo.LogFont.lfCharSet &&
					tempFontInfo.LogFont.lfOutPrecision == fontInfo.LogFont.lfOutPrecision &&
					tempFontInfo.LogFont.lfClipPrecision == fontInfo.LogFont.lfClipPrecision &&
					tempFontInfo.LogFont.lfQuality == fontInfo.LogFont.lfQuality &&
					tempFontInfo.LogFont.lfPitchAndFamily == fontInfo.LogFont.lfPitchAndFamily &&
					string.Equals(tempFontInfo.LogFont.lfFaceName, fontInfo.LogFont.lfFaceName, StringComparison.OrdinalIgnoreCase))
				{
					return i;
				}
			}

			return NonExistingFont;
		}
	}
}

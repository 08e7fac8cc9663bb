using System;
using System.Collections.Generic;
using System.Drawing;

namespace NORLETEC.Framework.Forms
{
	/// <summary>
	/// One glyph per stock form icon. The art is not part of the code base, so each glyph is a
	/// blank 16x16 placeholder image.
	/// </summary>
	internal sealed class StockFormIconImageList
	{
		private static readonly StockFormIconImageList _instance = new StockFormIconImageList();
		private readonly Dictionary<StockFormIcon, Image> _images = new Dictionary<StockFormIcon, Image>();

		private StockFormIconImageList()
		{
			foreach (StockFormIcon icon in Enum.GetValues(typeof(StockFormIcon)))
			{
				_images[icon] = new Bitmap(16, 16);
			}
		}

		public static StockFormIconImageList Instance
		{
			get { return _instance; }
		}

		/// <summary>
		/// An icon number outside the list gives the generic glyph.
		/// </summary>
		public Image this[StockFormIcon icon]
		{
			get
			{
				Image image;
				return _images.TryGetValue(icon, out image) ? image : _images[StockFormIcon.Generic];
			}
		}
	}
}

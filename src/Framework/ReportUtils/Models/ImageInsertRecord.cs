/*
 * LayoutInsertRecord groups the images for one occurrence of a layout. Each image's Position picks
 * its layout slot, and its MetaData values pair with that slot's tags by index.
 */
using System.Collections.Generic;
using System.Drawing;

namespace NORLETEC.Framework.ReportUtils.Models
{
	internal class LayoutInsertRecord
	{
        public string LayoutId { get; set; }
        public int Position { get; set; }
        public List<ImageInsertRecord> Records { get; set; }
	}

    internal class ImageInsertRecord
    {
        public Bitmap Data { get; set; }
        public string Label { get; set; }
        public int Position { get; set; }
        public List<string> MetaData { get; set; }
    }

}

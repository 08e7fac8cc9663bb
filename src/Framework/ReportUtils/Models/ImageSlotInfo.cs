using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NORLETEC.Framework.ReportUtils.Models
{
	[KnownType(typeof(MappedTagInfo))]
    internal class ImageSlotInfo
	{
		public ImageSlotInfo()
		{
			RedirectorPath = new MappedTagInfo();
		}

		public string Label { get; set; }
		/// <summary>
		/// Created here so it is never null by default. MetaDataTags is not created, so it starts
		/// out null.
		/// </summary>
		public MappedTagInfo RedirectorPath { get; set; }
		/// <summary>
		/// The image writer puts a pack entry's storage name in a copy of the slot, not here.
		/// </summary>
		public string RedirectorValue { get; set; }
		public List<MappedTagInfo> MetaDataTags { get; set; }
		public int PageIndex { get; set; }
	}
}

using System.Drawing;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace NORLETEC.Framework.FileSystem {
	/// <summary>
	/// Each image and thumbnail has both a stream and an Image. The Image members are hidden from
	/// COM, so COM callers see only the streams.
	/// </summary>
	internal interface IRedirectedImageData : IRedirectedData {
		/// <summary>
		/// Image CompoundStream object.
		/// </summary>
		ICompoundStream ImageStream { get; set; }

		/// <summary>
		/// Image.
		/// </summary>
		[ComVisible(false)]
		Image Image { get; set; }

		/// <summary>
		/// Thumbnail CompoundStream object.
		/// </summary>
		ICompoundStream ThumbnailStream { get; set; }

		/// <summary>
		/// Thumbnail.
		/// </summary>
		[ComVisible(false)]
		Image Thumbnail { get; set; }

		/// <summary>
		/// Flag to tell the user whether they sent in an image or thumbnail that is supported by .NET.
		/// </summary>
		bool UnsupportedImage { get; }

		/// <summary>
		/// Flag to tell the user whether they sent in an image or thumbnail that is supported by .NET.
		/// </summary>
		bool UnsupportedThumbnail { get; }
	}
}

/*
 * Wraps a native image-conversion library in a disposable class: the constructor initializes the
 * library and Dispose finalizes it, so conversions belong between the two. The byte-array overload
 * stages data through two temporary files, runs the file-based conversion, loads the output as an
 * in-memory Image, and deletes both files whether or not conversion succeeded.
 */
using System;
using System.IO;
using System.Drawing;

using System.Runtime.InteropServices;

namespace NORLETEC.Framework.Utilities
{
	/// <summary>
	/// Summary description for NORLETECLegacyImageConverter.
	/// </summary>
	internal class NORLETECLegacyImageConverter : IDisposable
	{
		[DllImport("NORLETEC.LegacyImageConverter.dll")]
		private static extern int IC_Initialize();
		
		[DllImport("NORLETEC.LegacyImageConverter.dll")]
		private static extern int IC_Finalize();
		
		[DllImport("NORLETEC.LegacyImageConverter.dll")]
		private static extern int IC_ConvertImage(string sourceImageFilename, string destImageFilename);

		public NORLETECLegacyImageConverter()
		{
			IC_Initialize();
		}
		~NORLETECLegacyImageConverter()
		{
			Dispose(false);
		}

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		protected virtual void Dispose(bool disposing)
		{
			if( disposing)
			{
				IC_Finalize();
			}
		}

		public bool ConvertImage(string sourceImageFilename, string destImageFilename)
		{
			// Only a native result of 1 counts as success; any other value returns false.
			return (1 == IC_ConvertImage(sourceImageFilename, destImageFilename));
		}

		public Image ConvertImage(byte[] sourceBytes)
		{
			// Stays null if conversion fails, so callers receive null instead of an exception.
			Image retVal = null;
			// GetTempFileName creates each file empty, so the destination path already exists when
			// the native call writes to it.
			string sourceImageFilename = System.IO.Path.GetTempFileName();
			string destImageFilename = System.IO.Path.GetTempFileName();
			try
			{
				File.WriteAllBytes(sourceImageFilename, sourceBytes);
				if (ConvertImage(sourceImageFilename, destImageFilename))
				{
					byte[] destBytes = File.ReadAllBytes(destImageFilename);

					// A Bitmap built from a stream needs that stream for its whole lifetime, so a copy
					// is returned and the stream and the source bitmap are disposed here.
					using (Stream stream = new MemoryStream(destBytes))
					using (Bitmap bitmap = new Bitmap(stream))
					{
						retVal = new Bitmap(bitmap);
					}
				}
			}
			finally
			{
                if (!String.IsNullOrEmpty(sourceImageFilename))
				    File.Delete(sourceImageFilename);
                if (!String.IsNullOrEmpty(destImageFilename))
				    File.Delete(destImageFilename);
			}
			return retVal;
		}
	}//end class
}// end Namespace

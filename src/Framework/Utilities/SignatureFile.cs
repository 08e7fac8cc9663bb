using System;
using System.IO;
using System.Drawing;

namespace NORLETEC.Framework.Utilities
{
	/// <summary>
	/// Contains the data representation of a signature stored in the DB.
	/// </summary>
	internal class SignatureFile : IDisposable
	{
		/// <summary>
		/// Gets the complete Security Record object.
		/// </summary>
		public SecurityRecord Record { get; private set; }

		/// <summary>
		/// Gets or sets the image representing the signature image.
		/// </summary>
		public System.Drawing.Image Image { get; set; }

		/// <summary>
		/// Initializes a new instance of the SignatureFile class using the given filename to get the data.
		/// </summary>
		/// <param name="filename">the name of the file to get the data.</param>
		public SignatureFile( string filename )
		{
			// The file stays open only while Load runs, because the image is read fully into
			// memory.
			using( FileStream fs = new FileStream( filename, FileMode.Open ) )
			{
				Load( fs );
			}
		}

		/// <summary>
		/// Initializes a new instance of the SignatureFile class using the given stream as the data.
		/// </summary>
		/// <param name="stream">the stream holding the data.</param>
		public SignatureFile( Stream stream )
		{
			Load( stream );
		}


		/// <summary>
		/// Initializes a new instance of the SignatureFile class using the given string data.
		/// </summary>
		/// <param name="fileId"></param>
		/// <param name="version"></param>
		/// <param name="companyId"></param>
		/// <param name="name"></param>
		/// <param name="password"></param>
		/// <param name="image"></param>
		public SignatureFile( string fileId, byte version, string companyId, string name, string password, System.Drawing.Image image )
		{
			// The given image becomes owned by this object and is disposed with it.
			this.Record = new SecurityRecord( fileId, version, companyId, name, password );
			this.Image = image;
		}

		/// <summary>
		/// Initializes a new instance of the SignatureFile class using the given byte array data.
		/// </summary>
		/// <param name="fileId"></param>
		/// <param name="version"></param>
		/// <param name="companyId"></param>
		/// <param name="name"></param>
		/// <param name="password"></param>
		/// <param name="image"></param>
		public SignatureFile( string fileId, byte version, string companyId, string name, byte[] password, System.Drawing.Image image )
		{
			this.Record = new SecurityRecord( fileId, version, companyId, name, password );
			this.Image = image;
		}

		/// <summary>
		/// Implements the class finalizer for the SignatureFile class.
		/// </summary>
		~SignatureFile()
		{
			Dispose(false);
		}

		/// <see cref="IDisposable.Dispose"/>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <see cref="IDisposable.Dispose"/>
		public virtual void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( Image != null )
				{
					Image.Dispose();
					// Clearing the reference makes a second Dispose call do nothing.
					Image = null;
				}
			}
		}

		/// <summary>
		/// Load the SecurityRecord portion of the signature, then the PCX image data.
		/// </summary>
		/// <param name="stream">the signature's data stream.</param>
		public void Load( Stream stream )
		{
			this.Record = new SecurityRecord();
			Record.Load( stream );

			// The security record fills the first 204 bytes (4 + 1 + 7 + 32 + 5 passwords of 32, as
			// SecurityRecord writes it), and everything after it is image data. A 10,204-byte stream
			// gives 10,000 image bytes. A stream shorter than 204 bytes gives a negative size, and the
			// array allocation throws. The stream must support Length.
			int capacity = (int)(stream.Length - 204);
			byte[] imageBytes = new byte[capacity];

			stream.Read(imageBytes, 0, capacity);
			try
			{
				using( System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(imageBytes))
				using( System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap( memoryStream ))
				{
					// A Bitmap built from a stream needs that stream for its whole lifetime.
					// Copying it lets the MemoryStream and the source bitmap be disposed here.
					Image = new Bitmap( bitmap );
				}
			}
			catch( System.Exception )
			{
				// Any failure of the common-format decoder, not only an unknown format, falls back
				// to PCX.
				PcxConverter converter = new PcxConverter(imageBytes);
				Image = converter.PcxImage;
			}
		}

		/// <summary>
		/// method to challenge the entered password with the one attached to the signature.
		/// </summary>
		/// <param name="password">the password to challenge with</param>
		public bool ChallengePassword(string password)
		{
			return ChallengePassword(0, password);
		}

		/// <summary>
		/// method to challenge the entered password with the one attached to the signature.
		/// ignore the case of the submitted string
		/// </summary>
		/// <param name="password">the password to challenge with</param>
		public bool ChallengePasswordIgnoreCase(string password)
		{
			return Record.ChallengePasswordIgnoreCase(0, password);
		}

		/// <summary>
		/// method to challenge the entered password with the one attached to the signature.
		/// </summary>
		/// <param name="index">index where to start</param>
		/// <param name="password">the password to challenge with</param>
		public bool ChallengePassword(int index, string password)
		{
			return Record.ChallengePassword(index, password);
		}

		/// <summary>
		/// Serialize the signature's information (vs. "Save as to file").
		/// </summary>
		/// <param name="memoryStream"></param>
		public void Save(System.IO.MemoryStream memoryStream)
		{
			// The record is written first and the image after it, the same order Load reads them
			// in.
			Record.Save(memoryStream);

			byte[] bytes = new byte[0];

			using(MemoryStream localStream = new MemoryStream())
			{
				// Saving always uses PNG, so saved data loads through the Bitmap path, not the PCX
				// fallback.
				Image.Save(localStream, System.Drawing.Imaging.ImageFormat.Png);
				// ToArray still returns the contents after Close.
				localStream.Close();
				bytes = localStream.ToArray();
			}
			memoryStream.Write(bytes, 0, bytes.Length);
		}
	}
}

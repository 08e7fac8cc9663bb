using System;
using System.Windows.Forms;

namespace NORLETEC.Framework.Utilities
{
	/// <summary>
	/// Utility class for working with RTF text
	/// </summary>
	internal class RtfUtilities : IDisposable
	{
		/// <summary>
		/// The threaded procedure to retrieve the Text property from the rich text box.
		/// </summary>
		/// <returns>the value of the Text property</returns>
		private delegate String GetProc();
		/// <summary>
		/// The threaded procedure to set the value of Rtf on the rich text box.
		/// </summary>
		/// <param name="value">text to set</param>
		private delegate void SetProc(String value);

		/// <summary>
		/// Each instance owns one RichTextBox that serves a single conversion and is disposed with
		/// the instance.
		/// </summary>
		private RichTextBox _richTextBox = new RichTextBox();

		/// <summary>
		/// Private, so instances come only from Strip and Wrap, which always dispose them.
		/// </summary>
		private RtfUtilities()
		{

		}

		/// <summary>
		/// Implement the class finalizer for the RtfUtilities class.
		/// </summary>
		~RtfUtilities()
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
		public virtual void Dispose(bool disposing)
		{
			// The finalizer passes false, so the control is disposed only through Dispose(), never
			// from the finalizer thread.
			if (disposing)
			{
				_richTextBox.Dispose();
			}
		}

		/// <summary>
		/// Strip all the RTF off of a string
		/// </summary>
		/// <param name="rtf">RTF text to strip</param>
		/// <returns>stripped text</returns>
		public static string Strip(string rtf)
		{
			// The using block disposes the control even when the Rtf setter throws on text that is
			// not valid RTF.
			using (RtfUtilities rtfUtilities = new RtfUtilities())
			{
				return rtfUtilities.StripImpl(rtf); 
			}
		}

		/// <summary>
		/// Wrap a plain string with RTF
		/// </summary>
		/// <param name="text">text to wrap</param>
		/// <returns>text wrapped with RTF</returns>
		public static string Wrap(string text)
		{
			using (RtfUtilities rtfUtilities = new RtfUtilities())
			{
				return rtfUtilities.WrapImpl(text);
			}
		}

		private String StripImpl(string rtf)
		{
			if( _richTextBox.InvokeRequired )
			{
				// Thunk to the UI thread if this is running on a non-UI thread.
				// The Rtf setter will throw a cross-thread exception. 
				// We need a custom delegate to access a setter, built-in delegates don't have them
				_richTextBox.Invoke( new SetProc( ( String s ) => { _richTextBox.Rtf = rtf; } ) );

				// Now, thunk back to the non-UI thread to retrieve the Text value that was set.
				return (String)_richTextBox.Invoke( new GetProc( () => { return _richTextBox.Text; } ) );
			}
			// The control parses the RTF, and Text then returns the content without formatting.
			_richTextBox.Rtf = rtf;
			return _richTextBox.Text;
		}

		private String WrapImpl(string text)
		{
			if( _richTextBox.InvokeRequired )
			{
				// Thunk to the UI thread if this is running on a non-UI thread.
				// The Text setter will throw a cross-thread exception. 
				// We need a custom delegate to access a setter, built-in delegates don't have them
				_richTextBox.Invoke( new SetProc( ( String s ) => { _richTextBox.Text = text; } ) );

				// Now, thunk back to the non-UI thread to retrieve the Rtf value that was set.
				return (String)_richTextBox.Invoke( new GetProc( () => { return _richTextBox.Rtf; } ) );
			}
			// The control builds a complete RTF document around the plain text, and Rtf reads it
			// back.
			_richTextBox.Text = text;
			return _richTextBox.Rtf;
		}
	}
}

using System;
using System.Runtime.InteropServices;


namespace NORLETEC.Framework.FileSystem
{
	/// <summary>
	/// Summary description for PakEntry.
	/// </summary>
	internal class PakEntry : IPakEntry
	{
		#region Constructors
		public PakEntry()
		{ }

		public PakEntry(string completeEntry)
		{
			// completeEntry must not be null, because ParseCompleteEntry calls IndexOf on it.
			ParseCompleteEntry(completeEntry, out _Moniker, out _CommandLineText);
		}

		public PakEntry(string moniker, string commandLineText)
		{
			_Moniker = moniker;
			_CommandLineText = commandLineText;
		}
		#endregion

		#region Variables
		private string _Moniker = string.Empty;
		private string _CommandLineText = string.Empty;
		#endregion

		// From IPakEntry
		public string CompleteEntry
		{
			get
			{
				// With no command line, the comma is dropped, so "abc," re-saves as "abc".
				if (string.IsNullOrEmpty(_CommandLineText))
				{
					return _Moniker;
				}

				return string.Format("{0},{1}", _Moniker, _CommandLineText);
			}
		}

		// From IPakEntry
		public string Moniker
		{
			get
			{
				return _Moniker;
			}

			set
			{
				_Moniker = value;
			}
		}

		// From IPakEntry
		public string CommandLineText
		{
			get
			{
				return _CommandLineText;
			}

			set
			{
				_CommandLineText = value;
			}
		}

		// From IPakEntry
		public bool IsForm
		{
			get
			{
				return (false == IsAttachment);
			}
		}

		// From IPakEntry
		public bool IsAttachment
		{
			get
			{
				// A moniker starting with '.' marks an attachment; everything else, including an
				// empty moniker, counts as a form.
				if (Moniker.Length > 0 && '.' == Moniker[0])
				{
					return true;
				}
				return false;
			}
		}

		// From IPakEntry
		public string GetCmdArgument(int index)
		{
			// Arguments are split on every comma with no quoting. A negative index throws.
			var args = CommandLineText.Split(',');
			if (index >= args.Length)
			{
				return string.Empty;
			}
			return args[index];
		}

		public override string ToString()
		{
			return CompleteEntry;
		}

		/// <summary>
		/// ParseCompleteEntry takes a ini entry in the form of moniker[,command line] and 
		/// puts it into the arguments. In the case of ",commandLine" the moniker will be an empty string,
		/// and the commandLine will contain the command line text.
		/// </summary>
		/// <param name="completeEntry">A moniker and/or a comma separated command line</param>
		/// <param name="entryMoniker">the out value that contains the moniker</param>
		/// <param name="entryCommandLine">the out value that contains the command line</param>
		public static void ParseCompleteEntry(string completeEntry, out string entryMoniker, out string entryCommandLine)
		{
			entryMoniker = string.Empty;
			entryCommandLine = string.Empty;

			// Only the first comma splits. For example, "F1,a,b" gives moniker "F1" and command
			// line "a,b".
			int index = completeEntry.IndexOf(',');
			if (-1 != index)
			{
				entryMoniker = completeEntry.Substring(0, index);
				entryCommandLine = completeEntry.Substring(index + 1);
			}
			else
			{
				// if there is no comma, there is no command line, so put the entire 
				// string in the moniker
				entryMoniker = completeEntry;
			}
		}
	}


}

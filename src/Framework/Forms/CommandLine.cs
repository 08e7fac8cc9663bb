/*
 * Splits a comma-separated command string into parameters that callers reach by count and index.
 * Parse keeps the input text and rebuilds the list on each call, so a later Parse replaces earlier
 * parameters instead of adding to them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace NORLETEC.Framework.Forms
{
	[ComVisible(false)]
	internal class CommandLine : ICommandLine
	{
		private const string Separator = ",";
		private string _Original = string.Empty;
		private List<string> _Params = new List<string>();

		public CommandLine()
		{
		}

		public CommandLine(string cmdLine)
		{
			Parse(cmdLine);
		}

		public override string ToString()
		{
			return string.Empty;
		}
		#region ICommandLine Members

		public int Count
		{
			get { return _Params.Count; }
		}

		public string this[int param]
		{
			get
			{
				if (param < 0 && param < _Params.Count)
				{
					throw new ArgumentOutOfRangeException("param");
				}
				return _Params[param];
			}
		}

		public void Parse(string cmdLine)
		{
			if (cmdLine == null)
			{
				throw new ArgumentNullException("cmdLine");
			}
			if (cmdLine.Length == 0)
			{
				throw new ArgumentException("cmdLine can't be empty.");
			}

			_Original = cmdLine;

			_Params.Clear();
			// Empty pieces are kept: "a,,b" gives "a", "", "b" and ",a" gives "", "a", but a
			// trailing comma adds nothing, since "a," leaves an empty remainder and ends the loop.
			int nIndex = cmdLine.IndexOf(Separator);
			while (cmdLine.Length > 0)
			{
				if (-1 == nIndex)
				{
					_Params.Add(cmdLine);
					cmdLine = string.Empty;
				}
				else
				{
					// extract the item
					_Params.Add(cmdLine.Substring(0, nIndex));
					// remove the item from the original string
					cmdLine = cmdLine.Substring(nIndex + 1);
				}
				// update the index for the next loop
				nIndex = cmdLine.IndexOf(Separator);
			}
		}

		#endregion
	}
}

/*
 * Holds the header and the name, description, command-line, keyword and common-root strings read
 * from the start of a form file. Form.LoadFormHeader copies these values into the Form being
 * loaded.
 */
using System.Collections.Generic;

namespace NORLETEC.Framework.Forms
{
    class FormPeekInfo : IFormPeekInfo
    {
        #region IFormPeekInfo Members

        public IFormHeader FormHeader { get; internal set; }

        public string Name { get; internal set; }

        public string Description { get; internal set; }

        public string CommandLine { get; internal set; }

        public string Keywords { get; internal set; }

        public string CommonRoot { get; internal set; }

        public string ActualCommandLine { get; internal set; }

		/// <summary>
		/// Uses the text before the first comma, as Form.FormId does. For example, "AB12,3" gives
		/// "AB12"; a command line with no comma is returned whole, and an empty one gives empty.
		/// </summary>
		public string FormId
		{
			get
			{
				if (CommandLine.Length == 0)
				{
					return string.Empty;
				}

				int nComma = CommandLine.IndexOf(',');
				if (-1 == nComma)
				{
					return CommandLine;
				}

				return CommandLine.Substring(0, nComma);
			}
		}

		public List<string> TagPaths { get; internal set; }

		public List<IField> RawFields { get; internal set; }

		#endregion
    }
}

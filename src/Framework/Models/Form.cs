/*
 * Holds the catalog description of one form: its identity, classification, display names, icon,
 * data folder, launch command line and search terms. The constructor sets every string to empty
 * text and creates an empty search-term list, so no property starts null.
 */
using NORLETEC.Framework.Forms;
using System;
using System.Collections.Generic;

namespace NORLETEC.Framework.Models
{
	internal class Form
	{
		public String Id { get; set; }
		public FormClassifications Classification { get; set; }

		public String ShortName { get; set; }
		public String LongName { get; set; }
		public String Description { get; set; }

		public StockFormIcon Icon { get; set; }
		public String DataFolder { get; set; }

		public String CommandLine { get; set; }

		public List<String> SearchTerms { get; set; }


		public Form()
		{
			Id = String.Empty;
			Classification = FormClassifications.None;
			ShortName = String.Empty;
			LongName = String.Empty;
			Description = String.Empty;
			Icon = StockFormIcon.Generic;
			DataFolder = String.Empty;
			CommandLine = String.Empty;
			SearchTerms = new List<String>();
		}
	}
}

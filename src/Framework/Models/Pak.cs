/*
 * Describes a pak by its description, its primary form name and its member forms, all initialized
 * to non-null values.
 */
using System;
using System.Collections.Generic;

namespace NORLETEC.Framework.Models
{
	internal class Pak
	{
		public String Description { get; set; }
		public String PrimaryForm { get; set; }
		public List<PakForm> PakForms { get; set; }

		public Pak()
		{
			Description = String.Empty;
			PrimaryForm = String.Empty;
			PakForms = new List<PakForm>();
		}
	}
}

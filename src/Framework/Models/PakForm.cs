/*
 * Describes one form entry in a pak. Name and Classification start empty, and Order and
 * ReplicatedCount start at zero.
 */
using System;

namespace NORLETEC.Framework.Models
{
	internal class PakForm
	{
		public String Name { get; set; }
		public String Classification { get; set; }
		public Int32 Order { get; set; }
		public Int32 ReplicatedCount { get; set; }

		public PakForm()
		{
			Name = String.Empty;
			Classification = String.Empty;
		}
	}
}

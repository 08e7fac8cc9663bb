/*
 * Groups a pak list and a form list; both are created empty, so callers can add without null
 * checks.
 */
using System.Collections.Generic;

namespace NORLETEC.Framework.Models
{
	internal class NorletecFormsPool
	{
		public List<Pak> PaksPool { get; set; }

		public List<Form> FormsPool { get; set; }

		public NorletecFormsPool()
		{
			PaksPool = new List<Pak>();
			FormsPool = new List<Form>();
		}
	}
}

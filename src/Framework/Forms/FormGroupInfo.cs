/*
 * Records one form group and the lowest and highest group iteration among a form's fields, as
 * filled in by Form.FormGroupInfos from field tag names.
 */
using System.Diagnostics;

namespace NORLETEC.Framework.Forms
{
	[DebuggerDisplay("{FormGroup} [{MinimumIteration} to {MaximumIteration}]")]
	class FormGroupInfo : IFormGroupInfo
	{
		public FormGroupInfo()
		{
			FormGroup = FormGroup.Invalid;
			// -1 means no iteration seen yet, so the first iteration sets both bounds.
			MinimumIteration = -1;
			MaximumIteration = -1;
		}

		public FormGroup FormGroup { get; set; }

		public int MinimumIteration { get; set; }

		public int MaximumIteration { get; set; }

		public override string ToString()
		{
			return
				string.Format(
					"{0}: [{1} to {2}]",
					FormGroup,
					MinimumIteration,
					MaximumIteration);
		}
	}
}

/*
 * Summary of one form file: its id, its command line and its replicated flag.
 */
namespace NORLETEC.Framework.ReportUtils.Models
{
	internal class FormInfo
	{
		public string FormId { get; set; }
		public string CommandLine { get; set; }
		public bool IsReplicable { get; set; }
	}
}

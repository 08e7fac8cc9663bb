/*
 * Declares one review result: rule level and ids, dates, response flags, type and text,
 * acknowledgement state and text, and the user response with item and current data.
 */
namespace NORLETEC.Framework.FileSystem {
	public interface IRMResult {
		RMRuleLevels RuleLevel { get; set; }
		int RuleId { get; set; }
		int RuleIdEx { get; set; }
		string DlrDate { get; set; }
		string PlaylistDate { get; set; }
		int Reserved1 { get; set; }
		int Reserved2 { get; set; }
		short ResponseFlags { get; set; }
		short ResponseType { get; set; }
		string ResponseText { get; set; }
		bool HasAcknowledgement { get; }
		string AcknowledgementText { get; set; }
		bool Acknowledged { get; set; }
		bool UserResponseRequired { get; set; }
		string UserResponseText { get; set; }
		string ResponseItemData { get; set; }
		string ResponseCurrentData { get; set; }
		string DlrName { get; set; }
	}
}

/*
 * Extends the ini file contract with typed settings: form and file ids, the pak entry list, the
 * picklist, several needs flags, the last rule and checklist files used, and a save call.
 */
namespace NORLETEC.Framework.FileSystem {
	public interface IConfigIniFile : IIniFile {
		bool Dirty { get; }
		IPakEntryList PakEntryList { get; }

		string Primary { get; set; }
		string MainForm { get; set; }
		string FileId { get; set; }
		string PakName { get; set; }

		string Picklist { get; set; }

		bool NeedsFormatFlags { get; set; }
		bool NeedsCompanyInfo { get; set; }
		bool UpdateAddenda { get; set; }
		bool NeedsTOC { get; set; }
		bool PostConvertImport { get; set; }
		bool VITOrderAccept { get; set; }

		string LastRuleFileDescription { get; set; }
		string LastRuleFile { get; set; }

		string LastChecklistFileDescription { get; set; }
		string LastChecklistRuleFile { get; set; }

		bool HasReviewMaster { get; }

		void Save();
	}
}

using System;
using System.IO;
using System.Text.RegularExpressions;


namespace NORLETEC.Framework.FileSystem
{
	/// <summary>
	/// The Configuration File provided backward compatibility.
	/// </summary>
	internal class ConfigIniFile : IniFile, IConfigIniFile, IIniFile
	{
		#region Constants
		public const string DefaultIniFileName = @"\CONFIGURATION\CONFIG.INI";
		public const string OptionsSection = "Options";
		public const string PackSection = "Pack";
		public const string ReviewMasterSection = "Review Master";
		public const string ReviewMasterChecklistSection = "Review Master CHECKLIST";

		public const string PrimaryEntry = "Primary";
		public const string OrderEntry = "Order";
		public const string LastRunDescriptionEntry = "LastRunDescription";
		public const string LastRunFileEntry = "LastRunFile";
		public const string FileIdEntry = "FileID";
		public const string PakNameEntry = "Pak Name";
		public const string PicklistEntry = "Picklist";
		public const string NeedsFormatFlagsEntry = "NeedsFormatFlags";
		public const string NeedsCompanyInfoEntry = "NeedsCompanyInfo";
		public const string UpdateAddendaEntry = "UpdateAddenda";
		public const string NeedsTOCEntry = "NeedsTOC";
		public const string PostConvertImportEntry = "PostConvertImport";
		public const string VITOrderAcceptEntry = "VITOrderAccept";
		#endregion

		#region Member Variables
		// place holders for each of the pac file commands
		private PakEntryList _pakEntryList;
		#endregion

		#region Constructor
		public ConfigIniFile()
		{
			// The parameterless constructor builds an empty pack list and does not read any file.
			_pakEntryList = new PakEntryList(this);
		}

		/// <summary>
		/// Loads the config.ini fron the rapidFile as a Memory stream.
		/// </summary>
		/// <param name="rapidFile"></param>
		public ConfigIniFile(ICompoundFile rapidFile)
			: this(rapidFile, DefaultIniFileName)
		{ }

		public ConfigIniFile(ICompoundFile rapidFile, string iniFilename)
			: base(rapidFile, iniFilename)
		{
			Initialize();
		}
		#endregion

		/// <summary>
		/// Rebuilds the pack list in the order listed by Options/Order. For example, "3,1" yields
		/// Pack/3 then Pack/1. A number with no Pack entry adds an empty entry.
		/// </summary>
		private void Initialize()
		{
			_pakEntryList = new PakEntryList(this);

			string order = base.GetValue(OptionsSection, OrderEntry, string.Empty);

			Regex regex = new Regex("[0-9]+");
			MatchCollection matches = regex.Matches(order);
			foreach (Match match in matches)
			{
				string number = match.Value;
				string entry = base.GetValue(PackSection, number, string.Empty);
				_pakEntryList.Add(new PakEntry(entry));
			}
			// Loading is not a change, so the list is marked clean after filling it.
			_pakEntryList.Dirty = false;
		}

		#region IConfigIniFile Members

		public IPakEntryList PakEntryList
		{
			get
			{
				return _pakEntryList;
			}
		}

		public string Primary
		{
			get
			{
				return GetValue(OptionsSection, PrimaryEntry);
			}

			set
			{
				WriteValue(OptionsSection, PrimaryEntry, value);
			}
		}

		// From IRapidIniFile
		public string MainForm
		{
			get
			{
				return Primary;
			}

			set
			{
				Primary = value;
			}
		}

		public string FileId
		{
			get
			{
				return GetValue(OptionsSection, FileIdEntry);
			}

			set
			{
				WriteValue(OptionsSection, FileIdEntry, value);
			}
		}

		public string PakName
		{
			get
			{
				return GetValue(OptionsSection, PakNameEntry);
			}

			set
			{
				WriteValue(OptionsSection, PakNameEntry, value);
			}
		}

		public string Picklist
		{
			get
			{
				return GetValue(OptionsSection, PicklistEntry);
			}

			set
			{
				WriteValue(OptionsSection, PicklistEntry, value);
			}
		}

		public bool NeedsFormatFlags
		{
			get
			{
				string temp = GetValue(OptionsSection, NeedsFormatFlagsEntry, "0");
				// Only the exact string "1" means true; "true" or " 1" read as false.
				if ("1" == temp)
				{
					return true;
				}
				return false;
			}

			set
			{
				WriteValue(OptionsSection, NeedsFormatFlagsEntry, value ? "1" : "0");
			}
		}

		public bool NeedsCompanyInfo
		{
			get
			{
				string temp = GetValue(OptionsSection, NeedsCompanyInfoEntry, "0");
				if ("1" == temp)
				{
					return true;
				}
				return false;
			}

			set
			{
				WriteValue(OptionsSection, NeedsCompanyInfoEntry, value ? "1" : "0");
			}
		}

		public bool UpdateAddenda
		{
			get
			{
				string temp = GetValue(OptionsSection, UpdateAddendaEntry, "0");
				if ("1" == temp)
				{
					return true;
				}
				return false;
			}

			set
			{
				WriteValue(OptionsSection, UpdateAddendaEntry, value ? "1" : "0");
			}
		}

		public bool NeedsTOC
		{
			get
			{
				string temp = GetValue(OptionsSection, NeedsTOCEntry, "0");
				if ("1" == temp)
				{
					return true;
				}
				return false;
			}

			set
			{
				WriteValue(OptionsSection, NeedsTOCEntry, value ? "1" : "0");
			}
		}

		public bool PostConvertImport
		{
			get
			{
				string temp = GetValue(OptionsSection, PostConvertImportEntry, "0");
				if ("1" == temp)
				{
					return true;
				}
				return false;
			}

			set
			{
				WriteValue(OptionsSection, PostConvertImportEntry, value ? "1" : "0");
			}
		}

		public bool VITOrderAccept
		{
			get
			{
				string temp = GetValue(OptionsSection, VITOrderAcceptEntry, "0");
				if ("1" == temp)
				{
					return true;
				}
				return false;
			}

			set
			{
				WriteValue(OptionsSection, VITOrderAcceptEntry, value ? "1" : "0");
			}
		}

		// same as GetValue( ReviewMasterSection, "Last Run Description", string.Empty )
		public string LastRuleFileDescription
		{
			get
			{
				return GetValue(ReviewMasterSection, LastRunDescriptionEntry, string.Empty);
			}

			set
			{
				WriteValue(ReviewMasterSection, LastRunDescriptionEntry, value);
			}
		}

		// same as GetValue( ReviewMasterSection, "Last Run File", string.Empty )
		public string LastRuleFile
		{
			get
			{
				return GetValue(ReviewMasterSection, LastRunFileEntry, string.Empty);
			}

			set
			{
				WriteValue(ReviewMasterSection, LastRunFileEntry, value);
			}
		}

		// same as GetValue( ReviewMasterChecklistSection, "Last Run Description", string.Empty )
		public string LastChecklistFileDescription
		{
			get
			{
				return GetValue(ReviewMasterChecklistSection, LastRunDescriptionEntry, string.Empty);
			}

			set
			{
				WriteValue(ReviewMasterChecklistSection, LastRunDescriptionEntry, value);
			}
		}

		// same as GetValue( ReviewMasterChecklistSection, "Last Run File", string.Empty )
		public string LastChecklistRuleFile
		{
			get
			{
				return GetValue(ReviewMasterChecklistSection, LastRunFileEntry, string.Empty);
			}

			set
			{
				WriteValue(ReviewMasterChecklistSection, LastRunFileEntry, value);
			}
		}

		// same as IniFile.SafeGetValue( ReviewMasterSection, "Last Run Description", string.Empty ).Length > 0
		public bool HasReviewMaster
		{
			get
			{
				// Assumes GetValue never returns null here, because the default is an empty
				// string.
				return (0 != LastRuleFileDescription.Length);
			}
		}
		#endregion



		#region IniFile overrides
		/// <summary>
		/// gets a bool that indicates whether the rapid file has been changed.
		/// </summary>
		public override bool Dirty
		{
			get
			{
				// Pack list edits live only in memory until Save, so they count toward Dirty
				// separately.
				return base.Dirty || _pakEntryList.Dirty;
			}
		}

		/// <summary>
		/// Saves/resave the member INI file to the permanent storage, using
		/// the original filename or the specified filename
		/// </summary>
		public override void Save()
		{
			if (_pakEntryList.Dirty)
			{
				// The Pack section is rewritten from scratch, renumbering entries 1..n in list
				// order. Old numbering is discarded.
				EraseSection(PackSection);

				int index = 1;
				string orderString = string.Empty;

				foreach (PakEntry pakEntry in _pakEntryList)
				{
					base.WriteValue(PackSection, index.ToString(), pakEntry.ToString());
					// The Order value keeps a trailing comma, for example "1,2,3,". Initialize
					// only extracts digit runs, so this round-trips.
					orderString += string.Format("{0},", index);
					++index;
				}

				base.WriteValue(OptionsSection, OrderEntry, orderString);
				_pakEntryList.Dirty = false;
			}

			// Base save runs last so the rewritten Pack and Order values are included.
			base.Save();
		}

		/// <summary>
		/// Writes a value to rapid file
		/// </summary>
		/// <param name="sectionName">The name of the section where the value will be set</param>
		/// <param name="key">The key where the value will be written</param>
		/// <param name="value">The value to write</param>
		public override void WriteValue(string sectionName, string key, bool value)
		{
			WriteValue(sectionName, key, value.ToString());
		}

		/// <summary>
		/// Writes a value to rapid file
		/// </summary>
		/// <param name="sectionName">The name of the section where the value will be set</param>
		/// <param name="key">The key where the value will be written</param>
		/// <param name="value">The value to write</param>
		public override void WriteValue(string sectionName, string key, int value)
		{
			WriteValue(sectionName, key, value.ToString());
		}

		/// <summary>
		/// Writes a value to rapid file
		/// </summary>
		/// <param name="sectionName">The name of the section where the value will be set</param>
		/// <param name="key">The key where the value will be written</param>
		/// <param name="value">The value to write</param>
		public override void WriteValue(string sectionName, string key, string value)
		{
			int index = -1;
			// A numeric key in the Pack section goes to the in-memory list, not the ini data; key
			// "1" maps to index 0.
			if (IsPossiblePackEntry(sectionName, key, ref index))
			{
				// Writing beyond the end pads with empty entries. A key such as "0" or a negative
				// number gives a negative index and the indexer throws.
				while (index >= _pakEntryList.Count)
				{
					_pakEntryList.Add(new PakEntry(string.Empty));
				}
				_pakEntryList[index] = new PakEntry(value);
			}
			else
			{
				base.WriteValue(sectionName, key, value);
			}
		}

		/// <summary>
		/// Get a value from a RapidFile
		/// </summary>
		/// <param name="sectionName">The name of the section where the value will be read from</param>
		/// <param name="key">The key where the value will be read from</param>
		/// <returns></returns>
		public override string GetValue(string sectionName, string key)
		{
			return GetValue(sectionName, key, string.Empty);
		}


		/// <summary>
		/// Get a value from a RapidFile
		/// </summary>
		/// <param name="sectionName">The name of the section where the value will be read from</param>
		/// <param name="key">The key where the value will be read from</param>
		/// <param name="defaultValue">The default value to return if the key does not exist.</param>
		/// <returns>the value contained in the specified RapidFile, or the specified default value if none was found.</returns>
		public override bool GetValue(string sectionName, string key, bool defaultValue)
		{
			bool value = defaultValue;
			// If parsing fails, TryParse sets value to false, not to defaultValue.
			bool.TryParse(GetValue(sectionName, key, defaultValue.ToString()), out value);
			return value;
		}

		/// <summary>
		/// Get a value from a RapidFile
		/// </summary>
		/// <param name="sectionName">The name of the section where the value will be read from</param>
		/// <param name="key">The key where the value will be read from</param>
		/// <param name="defaultValue">The default value to return if the key does not exist.</param>
		/// <returns>the value contained in the specified RapidFile, or the specified default value if none was found.</returns>
		public override int GetValue(string sectionName, string key, int defaultValue)
		{
			int result = defaultValue;
			// If parsing fails, TryParse sets result to 0, not to defaultValue.
			int.TryParse(GetValue(sectionName, key, defaultValue.ToString()), out result);
			return result;
		}

		/// <summary>
		/// Get a value from a RapidFile
		/// </summary>
		/// <param name="sectionName">The name of the section where the value will be read from</param>
		/// <param name="key">The key where the value will be read from</param>
		/// <param name="defaultValue">The default value to return if the key does not exist.</param>
		/// <returns>the value contained in the specified RapidFile, or the specified default value if none was found.</returns>
		public override string GetValue(string sectionName, string key, string defaultValue)
		{
			string value = defaultValue;

			int index = -1;
			if (IsPossiblePackEntry(sectionName, key, ref index))
			{
				// Pack keys outside the list return defaultValue; negative indexes compare below
				// Count and will throw in the indexer.
				if (index < _pakEntryList.Count)
				{
					value = _pakEntryList[index].CompleteEntry;
				}
			}
			else
			{
				value = base.GetValue(sectionName, key, defaultValue);
			}

			return value;
		}

		/// <summary>
		/// Is Possible PakEntry?
		/// </summary>
		/// <param name="sectionName">The name of the section where the value will be read from</param>
		/// <param name="key">The key where the value will be written</param>
		/// <param name="index">the out index to be read/written</param>
		/// <returns>true if the parameters are to be considered for pak entries</returns>
		private bool IsPossiblePackEntry(string sectionName, string key, ref int index)
		{
			// The section name comparison ignores case.
			bool isPackSection = (0 == string.Compare(PackSection, sectionName, true));
			bool isIndex = int.TryParse(key, out index);
			// Pack keys are 1-based in the file but 0-based in the list, so the parsed number is
			// decremented even when parsing failed.
			--index;
			return (isPackSection && isIndex);
		}
		#endregion


	}

}

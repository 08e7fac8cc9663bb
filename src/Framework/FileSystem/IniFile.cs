using System.Collections.Generic;
using NORLETEC.Framework;
using System.Text;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace NORLETEC.Framework.FileSystem {
	public abstract class LicensedObject {}
	public class IniFile : LicensedObject, IIniFile {
		private string _iniFilename = String.Empty;

		private ICompoundFile _rapidFile = null;
		private Dictionary<string, IniFileSection> _sections = null;
		private bool _dirty;

		#region Constructors

		/// <summary>
		///    Constructor
		/// </summary>
		public IniFile() {
			// Section names match case-insensitively under the current culture.
			_sections = new Dictionary<string, IniFileSection>(StringComparer.CurrentCultureIgnoreCase);
		}
		public IniFile(ICompoundFile rapidFile, string iniFilename) :
			this() {
			Open(rapidFile, iniFilename);

		}
		#endregion

		#region IIniFile Members

		public virtual bool Dirty {
			get { return _dirty; }
		}
		public void Open(ICompoundFile rapidFile, string iniFilename) {
			if (null == rapidFile)
				throw new ArgumentNullException();

			if (string.IsNullOrEmpty(iniFilename))
				throw new ArgumentException();

			_rapidFile = rapidFile;
			_iniFilename = iniFilename;

			Initialize();

		}

		public virtual void Save() {
			// Serializes all sections, with a fresh timestamp line, for writing back into the
			// compound file.
			_rapidFile.WriteStream(new NORLETECCompoundStream(_iniFilename, this.ToString()));
			_dirty = false;
		}


		public string[] GetSections() {
			// Order follows the dictionary, not the file's original section order.
			var sections = new string[_sections.Keys.Count];
			_sections.Keys.CopyTo(sections, 0);

			return sections;
		}

		/// <summary>
		/// Returns null when the section is absent; wizardIni is not used.
		/// </summary>
		public string[] GetKeys(IIniFile wizardIni, string sectionName) {
			string[] keys = null;

			if (_sections.ContainsKey(sectionName)) {
				keys = _sections[sectionName].Keys;
			}

			return keys;
		}

		public virtual bool GetValue(string sectionName, string key, bool defaultValue) {
			bool retVal = defaultValue;
			// Falls back to the default when the key is missing or the stored text is not
			// "True"/"False" in any case.
			if (!Boolean.TryParse(GetValue(sectionName, key, defaultValue.ToString()), out retVal)) {
				retVal = defaultValue;
			}

			return retVal;
		}

		public virtual int GetValue(string sectionName, string key, int defaultValue) {
			int retVal = defaultValue;
			if (!Int32.TryParse(GetValue(sectionName, key, defaultValue.ToString()), out retVal)) {
				retVal = defaultValue;
			}

			return retVal;
		}

		public virtual string GetValue(string sectionName, string key) {
			return GetValue(sectionName, key, string.Empty);
		}

		public virtual string GetValue(string sectionName, string key, string defaultValue) {
			string retVal = defaultValue;
			if (_sections.ContainsKey(sectionName)) {
				IniFileSection section = _sections[sectionName];

				if (section.ContainsKey(key)) {
					retVal = section[key];
				}

			}
			return retVal;
		}
		public virtual void WriteValue(string sectionName, string key, bool value) {
			WriteValue(sectionName, key, value.ToString());

		}

		public virtual void WriteValue(string sectionName, string key, int value) {
			WriteValue(sectionName, key, value.ToString());
		}

		public virtual void WriteValue(string sectionName, string key, string value) {
			IniFileSection section = null;

			if (_sections.ContainsKey(sectionName)) {
				section = _sections[sectionName];
			}
			else {
				// Writing to a missing section creates it, so WriteValue never fails on an unknown
				// section.
				section = _sections[sectionName] = new IniFileSection(sectionName);
			}

			section[key] = value;

			_dirty = true;

		}

		/// <summary>
		/// Erasing a missing section is a no-op and leaves Dirty unchanged.
		/// </summary>
		public void EraseSection(string sectionName) {
			if (_sections.ContainsKey(sectionName)) {
				_sections.Remove(sectionName);
				_dirty = true;
			}
		}

		/// <summary>
		/// Erases the entries of a section and keeps the section; a missing section is a no-op.
		/// </summary>
		public void EraseEntry(string sectionName) {
			if (_sections.ContainsKey(sectionName)) {
				_sections[sectionName] = new IniFileSection(_sections[sectionName].Name);
				_dirty = true;
			}
		}

		#endregion
		#region Object Overrides

		public override string ToString() {
			StringBuilder output = new StringBuilder();

			output.Append(string.Format("//Last Updated:  {0} {1}\r\n",
				DateTime.Now.ToLongDateString(),
				DateTime.Now.ToLongTimeString()));

			foreach (IniFileSection section in _sections.Values) {
				output.Append(section.ToString());
			}

			return output.ToString();
		}


		#endregion

		/// <summary>
		/// Given a compound file and a stream for a .ini file
		/// in the format sSection="xxx" and sSetting="yyy",
		/// strings it into a table attaching methods to the sections strings 
		/// to accomplish a find/set on query the data.
		/// </summary>
		private void Initialize() {
			//Added this code 3/1/2011 to allow for
			//a non-existent file to still open otherwise
			//we throw an error.  Given that we have to
			//create the stream we're done with this anyway.
			var iniText = string.Empty;
			// An empty or null stream still opens, giving an empty file instead of an error.
			byte[] rawData =
 _rapidFile.ReadStream(_iniFilename).RawData;
			if ((rawData != null) && (rawData.Length > 0)) {
				// Read with the default code page that Save writes with, so non-ASCII text
				// survives a load and save.
				iniText = Encoding.Default.GetString(rawData);
			}


			//Create the dictionary with a case insensitive comparer
			_sections = new Dictionary<string, IniFileSection>(StringComparer.CurrentCultureIgnoreCase);
			if (false == string.IsNullOrEmpty(iniText)) {
				// Each match is one line; CR and LF are stripped afterwards, so CRLF and LF
				// endings both work.
				Regex lineEndRegex = new Regex(@"^(.*?)$", RegexOptions.Multiline);
				Regex lineClearRegex = new Regex(@"\r|\n");
				Regex sectionMatch = new Regex(@"^\s*\[(.*?)\]");
				Regex removeSectionBrackets = new Regex(@"\[|\]");
				Regex keyValueSplit = new Regex(@"(.*?)=(.*?)");
				Regex findValue = new Regex(@"=(.*?)$");
				Regex findKey = new Regex(@"^(.*?)=");

				IniFileSection currentSection = null;

				//Process the lines in the .INI file one-by-one
				var lines = lineEndRegex.Matches(iniText);
				foreach (Match lineMatch in lines) {
					var lineString = lineClearRegex.Replace(lineMatch.Value, string.Empty);

					//Make sure it's not an empty line...
					if (!string.IsNullOrEmpty(lineString) &&
							(lineString != "\r")) {
						var sectionNameMatch = sectionMatch.Match(lineString);

						if (sectionNameMatch.Success) {
							// The whole line minus brackets becomes the name, so "[A] x" yields "A
							// x".
							var sectionName = removeSectionBrackets.Replace(lineString, string.Empty);

							// A repeated section header merges its keys into the earlier section.
							if (_sections.ContainsKey(sectionName)) {
								currentSection = _sections[sectionName];
							}
							else {
								currentSection = new IniFileSection(sectionName);
								_sections.Add(sectionName, currentSection);
							}
						}

						// A section line containing '=' is also parsed as a key inside that
						// section.
						var keyValuePair = keyValueSplit.Match(lineString);
						if (keyValuePair.Success) {
							// Key is the text before the first '='; value is everything after it,
							// e.g. "a=b=c" gives key "a", value "b=c".
							string key = findValue.Replace(lineString, string.Empty);
							string value = findKey.Replace(lineString, string.Empty);

							// Key lines before any section header are dropped.
							if (null != currentSection) { //Fix per SAP bug 275a
								currentSection.Add(key, value);
							}
						}
					}
				} //for each match (lines) in the ini file.
			}
			// Loading does not count as a change; Dirty is set only by writes and erases.
			_dirty = false;
		}
	}
}

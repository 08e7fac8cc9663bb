using System.Collections.Generic;
using System.Runtime.Serialization;
using NORLETEC.Framework.Extensions;
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using NORLETEC.Framework.Utilities;

namespace NORLETEC.Framework.Forms.Sky
{
    [System.Diagnostics.DebuggerDisplay("Id: {Info.FormId}")]
    public class FormDefinition
    {
        [IgnoreDataMember]
        List<FieldEle> _fields;

        private static readonly System.Text.Encoding _encoding = System.Text.Encoding.GetEncoding("windows-1252");
        private static readonly Regex _tokenRegex = new Regex(@"@@(?<value>(\d+))@@", System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.Compiled);

        /// <summary>
        /// Construct a form definition
        /// </summary>
        public FormDefinition() : this(new FormDefinitionInfo())
        {
        }

        /// <summary>
        /// Construct a form defintion
        /// </summary>
        /// <param name="info">form level information</param>
        public FormDefinition(FormDefinitionInfo info)
        {
            Info = info;
            Pages = new List<PageDefinition>();
            TagDataPaths = new List<string>();
        }

        /// <summary>
        /// Form level information
        /// </summary>
        public FormDefinitionInfo Info { get; set; }

        /// <summary>
        /// List of pages that make up the form
        /// </summary>
        public List<PageDefinition> Pages { get; set; }

        /// <summary>
        /// List of items to whitelist for data retrieval
        /// </summary>
        public List<string> TagDataPaths { get; set; }

        /// <summary>
        /// List of all fields on the form
        /// </summary>
        [IgnoreDataMember]
        public IEnumerable<FieldEle> AllFields
        {
            get
            {
                // Built lazily once and cached; pages added after the first read are not included.
                if (null == _fields)
                {
                    _fields = new List<FieldEle>();
                    foreach (var page in Pages)
                    {
                        _fields.AddRange(page.Fields);
                    }
                }
                return _fields;
            }
        }

        /// <summary>
        /// Flag determined if any field is a photo form
        /// </summary>
        public bool IsPhotoForm
        {
            get
            {
                return AllFields.Any((f) => f.Type.IsImage && !f.Type.IsLogo);
            }
        }

        /// <summary>
        /// Flag determined if any field is a map form
        /// </summary>
        public bool IsMapForm
        {
            get
            {
                return AllFields.Any((f) => f.Type.IsMap && !f.Type.IsLogo);
            }
        }

        /// <summary>
        /// Flag determined if any field is a sketch form
        /// </summary>
        public bool IsSketchForm
        {
            get
            {
                return AllFields.Any((f) => f.Type.IsSketch);
            }
        }

        /// <summary>
        /// Adds a page to the form
        /// </summary>
        /// <param name="page"></param>
        public void Add(PageDefinition page)
        {
            page.Parent = this;
            Pages.Add(page);
        }

        /// <summary>
        /// Serialize instance
        /// </summary>
        /// <returns>Json string</returns>
        public string Serialize()
        {
            return Serialize(this);
        }

        /// <summary>
        /// Serialize a form object
        /// </summary>
        public static string Serialize(FormDefinition formDef)
        {
            // The JSON text is escaped, not the object, so the live object stays as it is and the
            // JSON reader turns the escapes back into the characters on load.
            return EscapeSpecialCharacters(formDef.SerialToJSON());
        }

        /// <summary>
        /// Load a form from a file.
        /// </summary>
        public static FormDefinition FromFile(string filename)
        {
            // The path passes through the sanitizer before it is read, so the file that is read
            // can differ from the name passed in.
            return Deserialize(File.ReadAllText(SecurityUtilities.SanitizeFileOrDirectoryName(filename)));
        }

        /// <summary>
        /// Deserialize json to an instance of FormDefinition
        /// </summary>
        public static FormDefinition Deserialize(string json)
        {
            FormDefinition formDef = json.DeserialFromJSON<FormDefinition>();
            // Parent links are excluded from the JSON and must be restored here before any code
            // walks up from a page, section or subsection.
            foreach (var page in formDef.Pages)
            {
                page.Parent = formDef;
                foreach (var section in page.Sections)
                {
                    section.Parent = page;
                    foreach (var sub in section.SubSections)
                    {
                        sub.Parent = section;
                    }
                }
                foreach (var text in page.Elements.Where((e) => e is TextEle).Cast<TextEle>())
                {
                    // After each replacement the text is searched again from the start, because
                    // Replace has changed the string. Markers with no digits between them, as in
                    // "@@@@", are no token and stay as they are.
                    Match match = _tokenRegex.Match(text.Text);
                    while (match.Success)
                    {
                        try
                        {
                            string value = match.Groups["value"].Value;
                            // A value above 255 wraps when cast to a byte, for example 300 becomes
                            // 44.
                            int number = int.Parse(value);
                            string character = _encoding.GetString(new byte[] { (byte)number });
                            text.Text = text.Text.Replace(match.Value, character);
                        }
                        finally
                        {
                            match = _tokenRegex.Match(text.Text);
                        }
                    }
                }
            }
            return formDef;
        }

        private static bool IsSpecialCharacter(char chr)
        {
            return chr > '\u007F';
        }

        /// <summary>
        /// Replace all non-ascii characters with their JSON escape (\u####)
        /// where #### is the hexidecimal number
        /// </summary>
        /// <param name="s">string in which we will replace the special character</param>
        /// <returns>string containing the replacement characters</returns>
        private static string EscapeSpecialCharacters(string s)
        {
            // Each character above U+007F becomes \u and its four-digit hex code, for example
            // é (0xE9) becomes \u00E9. The index skips past the inserted text so it is not
            // scanned again. Non-ASCII characters occur only inside JSON strings, where the JSON
            // reader decodes the escape.
            for (int i = 0; i < s.Length; i++)
            {
                if (IsSpecialCharacter(s[i]))
                {
                    int number = s[i];
                    string replacement = string.Format(@"\u{0:X4}", number);
                    s = s.Remove(i, 1);
                    s = s.Insert(i, replacement);
                    i += replacement.Length - 1;
                }
            }
            return s;
        }
    }
}

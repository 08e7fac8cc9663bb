/*
 * Parses the whole text of a CSV stream or file once, at construction, into a list of line
 * entries, each holding the values of one line. Parse walks the text one character at a time. It
 * builds the current value in a StringBuilder and collects the line's values in a list. It hands
 * each finished line to EndLine, which adds the last value, drops the header once if one is
 * wanted, and stores the rest. LineEntryList then only returns the stored lines.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace NORLETEC.Framework.Utilities.CSV
{
    /// <summary>
    /// A line of a CSV file.
    /// </summary>
    internal class CSVLineEntry : ICSVLineEntry
    {
        public CSVLineEntry(IList<string> items)
        {
            Items = items;
        }

        public IList<string> Items { get; private set; }
    }

    /// <summary>
    /// Reads comma separated values: a value in double quotes may hold commas, line breaks and
    /// doubled quotes (""), which stand for one quote. Empty lines are skipped. The whole input
    /// is read when the reader is made.
    /// </summary>
    internal class CSVReader : ICSVReader
    {
        private const char Separator = ',';
        private const char Quote = '"';

        private readonly List<ICSVLineEntry> _lineEntries = new List<ICSVLineEntry>();

        public CSVReader(Stream stream)
            : this(stream, false)
        {
        }

        /// <summary>
        /// With skipHeader set, the first line is taken as a header and left out of LineEntryList.
        /// </summary>
        public CSVReader(Stream stream, bool skipHeader)
        {
            // A byte order mark picks the encoding, otherwise Encoding.Default is used; disposing
            // the reader also closes the stream, including the FileStream opened by the file-name
            // constructors.
            using (StreamReader reader = new StreamReader(stream, Encoding.Default, true))
            {
                Parse(reader.ReadToEnd(), skipHeader);
            }
        }

        public CSVReader(string fileName)
            : this(fileName, false)
        {
        }

        public CSVReader(string fileName, bool skipHeader)
            : this(new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read), skipHeader)
        {
        }

        public IList<ICSVLineEntry> LineEntryList
        {
            get { return _lineEntries; }
        }

        private void Parse(string text, bool skipHeader)
        {
            List<string> items = new List<string>();
            StringBuilder value = new StringBuilder();
            bool inQuotes = false;
            // Set by any quote, separator or other character, so a line holding only `""` gives
            // one empty value and a line holding `,` gives two, while a bare line break gives
            // nothing.
            bool lineHasText = false;
            // Starts true when no header is wanted, so EndLine stores the first line directly.
            bool headerSkipped = !skipHeader;

            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (inQuotes)
                {
                    if (c == Quote)
                    {
                        // A doubled quote inside quotes adds one quote, so `"a""b"` gives a"b; a
                        // single quote closes the quoted part, and any text after it joins the
                        // same value, so `"ab"c` gives abc.
                        if (i + 1 < text.Length && text[i + 1] == Quote)
                        {
                            value.Append(Quote);
                            i++;
                        }
                        else
                        {
                            inQuotes = false;
                        }
                    }
                    else
                    {
                        value.Append(c);
                    }
                    continue;
                }

                // A quote anywhere in a value starts quoting and is itself dropped, so `a"b,c"`
                // gives the single value ab,c.
                if (c == Quote)
                {
                    inQuotes = true;
                    lineHasText = true;
                }
                else if (c == Separator)
                {
                    items.Add(value.ToString());
                    value.Length = 0;
                    lineHasText = true;
                }
                else if (c == '\r' || c == '\n')
                {
                    // CR LF counts as one break, and a lone CR or LF also ends a line, so two LFs
                    // in a row make an empty line that EndLine drops.
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    {
                        i++;
                    }
                    EndLine(items, value, lineHasText, ref headerSkipped);
                    // A fresh list is needed because EndLine stores the list itself in the entry,
                    // and reusing it would change lines already stored.
                    items = new List<string>();
                    lineHasText = false;
                }
                else
                {
                    value.Append(c);
                    lineHasText = true;
                }
            }

            // Ends the last line even without a trailing break; text inside an unclosed quote
            // still becomes the last value.
            EndLine(items, value, lineHasText, ref headerSkipped);
        }

        private void EndLine(List<string> items, StringBuilder value, bool lineHasText, ref bool headerSkipped)
        {
            if (!lineHasText)
            {
                return;
            }

            // Separators added the earlier values and this adds the final one: "a,b" gives [a, b]
            // and "a," gives [a, ""].
            items.Add(value.ToString());
            value.Length = 0;

            // The header is the first line with text, so empty lines before it don't count.
            if (!headerSkipped)
            {
                headerSkipped = true;
                return;
            }

            _lineEntries.Add(new CSVLineEntry(items));
        }
    }
}

/*
 * Holds one INI section as a name plus its key/value pairs and can write itself back out as INI
 * text. Keys match ignoring case under the current culture, so "Order" and "ORDER" name the same
 * entry. Adding or setting an existing key replaces its value. ToString emits the bracketed
 * header, one key=value line per pair, and a closing blank line.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

namespace NORLETEC.Framework.FileSystem
{
    /// <summary>
    /// IniFileSection
    /// </summary>
    [ComVisible(false)]
    internal class IniFileSection
    {
        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }

        private Dictionary<string, string> _valueDict;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">name</param>
        public IniFileSection(string name)
        {
            this.Name = name;
            // With this comparer, a later write that uses different casing overwrites the value
            // but keeps the key spelling that was stored first.
            this._valueDict = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Index
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string this[string key]
        {
            get
            {
                // A missing key throws KeyNotFoundException rather than returning null, so readers
                // should test ContainsKey first.
                return this._valueDict[key];
            }
            set
            {
                this._valueDict[key] = value;
            }
        }

        /// <summary>
        /// Keys
        /// </summary>
        public string[] Keys
        {
            get
            {
                var keys = new string[this._valueDict.Keys.Count];
                // The keys are copied into a fresh array, so callers may keep or change the result
                // without touching the section.
                this._valueDict.Keys.CopyTo(keys, 0);
                return keys;
            }
        }

        /// <summary>
        /// Add an item to the collection
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="value">value</param>
        public void Add(string key, string value)
        {
            // This has the same effect as the indexer setter: a duplicate key replaces the value
            // instead of throwing as Dictionary.Add would.
            if (this._valueDict.ContainsKey(key))
            {
                this._valueDict[key] = value;
            }
            else
            {
                this._valueDict.Add(key, value);
            }
        }

        /// <summary>
        /// ContainsKey
        /// </summary>
        /// <param name="key">key</param>
        /// <returns></returns>
        public bool ContainsKey(string key)
        {
            return this._valueDict.ContainsKey(key);
        }

        /// <summary>
        /// To string
        /// </summary>
        /// <returns>string</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            // For example, a section named Pack holding 1=A,B renders as
            // "[Pack]\r\n1=A,B\r\n\r\n".
            sb.Append(string.Format("[{0}]\r\n", this.Name));
            foreach (var pair in this._valueDict)
            {
                sb.Append(string.Format("{0}={1}\r\n", pair.Key, pair.Value));
            }
            sb.Append("\r\n");

            return sb.ToString();
        }

    }
}

/*
 * Loads settings from a text file of key=value lines into the matching public properties, found by
 * reflection on the exact key name. The constructor reads the whole file at once, and keys that
 * name no property are ignored. Only bool, int, long and string properties can be filled.
 * Properties absent from the file keep their defaults: null for strings, false or zero otherwise.
 */
using System;
using System.IO;
using System.Reflection;

namespace DalneZo.Models
{
    public class Session
    {
        public string FilePath { get; set; }

        public string Uid { get; set; }

        public string Pwd { get; set; }

        public string ApplicationName { get; set; }

        public string ReportFilePath { get; set; }

        public string ApiUrl { get; set; }

        public string ApiTokenEndpoint { get; set; }

        public string ApiToken { get; set; }

        public string ApiClient { get; set; }

        public string ApiCustomerClient { get; set; }

        public string XmlApiUrl { get; set; }

        public string LogFolder { get; set; }

        public bool LogActivity { get; set; }

        public bool LogXML { get; set; }

        public string ApiAccessToken { get; set; }

        public string IconPath { get; set; }

        public long Window { get; set; }

        public string DalneZoToken { get; set; }

        public int Top { get; set; }

        public int Left { get; set; }

        public int Height { get; set; }

        public int Width { get; set; }

        /// <summary>
        /// Each line is split at its first '=', so a value may itself contain '='. A line without
        /// '=', such as a blank line, is skipped.
        /// </summary>
        public Session(string path)
        {

            FilePath = path;
            foreach (var str in File.ReadAllLines(path))
            {
                if (!str.Contains("="))
                {
                    continue;
                }
                // Key is the text before the first '=', and Val starts one character after it:
                // "Pwd=a=b" gives Key "Pwd" and Val "a=b".
                var Key = str.Split('=')[0];
                var Val = str.Substring(Key.Length + 1);
                // GetProperty matches the name case-sensitively, so a key such as "uid" or " Uid"
                // finds no property and the line is skipped.
                PropertyInfo Prop = GetType().GetProperty(Key);

                if (null == Prop)
                {
                    continue;
                }
                bool b;
                int i;
                long l;

                // A typed value that fails to parse is skipped below, so the property keeps its
                // default.
                if (Prop.PropertyType == typeof(bool) && Boolean.TryParse(Val, out b))
                {
                    Prop.SetValue(this, b);
                    continue;
                }

                if (Prop.PropertyType == typeof(int) && Int32.TryParse(Val, out i))
                {
                    Prop.SetValue(this, i);
                    continue;
                }

                if (Prop.PropertyType == typeof(long) && Int64.TryParse(Val, out l))
                {
                    Prop.SetValue(this, l);
                    continue;
                }

                // Reaching this line means either a bool, int or long value failed to parse, or
                // the property has some other type; only a string property gets past it.
                if (Prop.PropertyType != typeof(string))
                {
                    continue;
                }

                // The value is stored untrimmed, so surrounding spaces stay, and "Uid=" stores an
                // empty string.
                Prop.SetValue(this, Val);
            }
        }
    }
}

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
        /// Each line is split on '=' and only the first two pieces are used, so a value that itself
        /// contains '=' is cut at that sign. A line without '=' makes index 1 throw, which aborts
        /// the whole load.
        /// </summary>
        public Session(string path)
        {

            FilePath = path;
            foreach (var str in File.ReadAllLines(path))
            {
                var Key = str.Split('=')[0];
                var Val = str.Split('=')[1];
                // The key must match a property name exactly, case included. Unknown keys are
                // skipped, and a later duplicate key overwrites an earlier one.
                PropertyInfo Prop = GetType().GetProperty(Key);

                if (null == Prop)
                {
                    continue;
                }
                bool b;
                int i;
                long l;

                // When a typed value fails to parse, control falls through to the string
                // assignment below. SetValue then throws because the property is not a string.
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

                // Everything not handled above is stored as the raw text, with no trimming of
                // spaces around '='.
                Prop.SetValue(this, Val);
            }
        }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Web;

namespace NORLETEC.Framework.Utilities
{
    class SecurityUtilities
    {
        public static string SanitizeFileOrDirectoryName(string inputString)
        {
            // Null or empty input is returned unchanged.
            if (!String.IsNullOrEmpty(inputString))
            {
                // We have to decode our string as not doing so could introduce path traversal attacks (e.g. %5C = '\').
                inputString = HttpUtility.UrlDecode(inputString);
                // The removals repeat until nothing changes, as a removal can join the text around it
                // into a new forbidden sequence.
                string previous;
                do
                {
                    previous = inputString;
                    // Example of repeated removal: "....//" becomes "../" after the first pass and
                    // "" after the second.
                    inputString = inputString.Replace(".rem", String.Empty).Replace(".soap", String.Empty).Replace(".bat", String.Empty).Replace(".exe", String.Empty);

                    // Remove all caught up directory traversal techniques.
                    inputString = inputString.Replace("..%5C", String.Empty).Replace(@"..\", String.Empty).Replace(@"..\", String.Empty).Replace("../", String.Empty);

                    // This removes trailing nulls from our strings.
                    inputString = inputString.Replace("\0", String.Empty);
                } while (inputString != previous);

                // Strip illegal characters from the file name and path.
                string fileName = Path.GetFileNameWithoutExtension(inputString);  // We don't want to scrub the file extension.
                // Only the file name without its extension is scrubbed, so directory parts and the
                // extension keep their characters.
                char[] illegalCharacters = Path.GetInvalidFileNameChars();
                string scrubbedFileName = illegalCharacters.Aggregate(fileName, (current, c) => current.Replace(c.ToString(), String.Empty));
                if (!string.Equals(fileName, scrubbedFileName))
                {
                    // Replace swaps every occurrence of fileName in the path, not only the last
                    // segment.
                    inputString = inputString.Replace(fileName, scrubbedFileName);
                }
            }
            return inputString;
        }
    }
}

/*
 * Reads only the leading part of a saved form so that its identity and, on request, its tag paths
 * and raw fields can be inspected without building a full form. The file-name overloads open the
 * file and hand the stream to the stream overloads, which all end in the three-argument stream
 * Load. That method validates the header, reads five strings in a fixed order, and then walks
 * forward through the page data to reach the tag path table and the field records. The optional
 * steps depend on one another because tag paths sit before the fields in the stream.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using NORLETEC.Framework.Utilities;

namespace NORLETEC.Framework.Forms
{
    internal static class FormPeekInfoFactory
    {
        public static IFormPeekInfo Load(string formFilename, bool loadTagPaths)
        {
            return Load(formFilename, loadTagPaths, false);
        }

        /// <summary>
        /// The name is passed through SecurityUtilities.SanitizeFileOrDirectoryName before opening.
        /// The file is opened read-only while other readers are still allowed, and the using block
        /// closes it once the summary has been read.
        /// </summary>
        public static IFormPeekInfo Load(string formFilename, bool loadTagPaths, bool loadRawFields)
        {
            using (FileStream stream = new FileStream(SecurityUtilities.SanitizeFileOrDirectoryName(formFilename), FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return Load(stream, loadTagPaths, loadRawFields);
            }
        }

        public static IFormPeekInfo Load(Stream stream, bool loadTagPaths)
        {
            return Load(stream, loadTagPaths, false);
        }

        /// <summary>
        /// The reads follow the file layout exactly: header, then name, description, command line,
        /// keywords and common root. Changing the order would misread every later value.
        /// CommandLine and ActualCommandLine start out as the same string.
        /// </summary>
        public static IFormPeekInfo Load(Stream stream, bool loadTagPaths, bool loadRawFields)
        {
            FormObject formObject = new FormObject();
            FormPeekInfo peekInfo = new FormPeekInfo();

            peekInfo.FormHeader = LoadHeader(stream);

            peekInfo.Name = formObject.ReadString(stream);
            peekInfo.Description = formObject.ReadString(stream);
            peekInfo.CommandLine = peekInfo.ActualCommandLine = formObject.ReadString(stream);
            peekInfo.Keywords = formObject.ReadString(stream);
            peekInfo.CommonRoot = formObject.ReadString(stream);

            // Raw fields come after the tag path table in the stream, and their names need those
            // paths. So asking only for raw fields still reads the tag paths and fills TagPaths.
            if (loadTagPaths == true || loadRawFields == true)
            {
                peekInfo.TagPaths = LoadTagPaths(stream);

                if (loadRawFields == true)
                {
                    peekInfo.RawFields = LoadFields(stream, peekInfo.TagPaths);
                }
            }

            return peekInfo;
        }

        private static List<IField> LoadFields(Stream stream, List<string> tagPaths)
        {
            List<IField> fields = new List<IField>();

            // The first four bytes are used as the number of field records that follow.
            stream.Read(m_DWordBuffer, 0, 4); // Total Field Size

            int nFields = BitConverter.ToInt32(m_DWordBuffer, 0);

            for (int i = 0; i < nFields; i++)
            {
                int pathIndex = 0;

                Field field = new Field();
                
                // Each Field.Read consumes one field record and reports through pathIndex which
                // tag path it belongs to.
                field.Read(stream, out pathIndex);

                // The field's path index selects its tag path, which becomes a prefix. For
                // example, path "Invoice" and name "Total" give "Invoice\Total". An index of -1
                // means the stored name is already the full tag, as in Form.LoadFields; an index
                // past the list throws ArgumentOutOfRangeException.
                if (-1 != pathIndex)
                    field.TagName = tagPaths[pathIndex] + "\\" + field.TagName;

                fields.Add(field);
            }

            return fields;
        }

        /// <summary>
        /// There is no direct jump to the tag path table, so the page data is consumed first. The
        /// method reads a page count, skips one 4-byte value per page, and fully loads each page
        /// only to advance the stream. It then reads a one-byte count and that many strings.
        /// </summary>
        private static List<string> LoadTagPaths(Stream stream)
        {
            List<string> tagPaths = new List<string>();

            byte[] buffer = new byte[4];

            int pageCount = 0;

            stream.Read(buffer, 0, 4);
            pageCount = BitConverter.ToInt32(buffer, 0);

            for (int i = 0; i < pageCount; i++)
            {
                // These per-page values are read and discarded; they only move the stream forward.
                stream.Read(buffer, 0, 4);
            }

            for (int i = 0; i < pageCount; i++)
            {
                // The page has no parent form and is dropped after loading; only its effect on the
                // stream position matters.
                Page page = new Page(null, i, "NewPage");
                page.Load(stream);
            }

            FormObject formObject = new FormObject();

            // The count is a single unsigned byte, so at most 255 tag paths are read.
            int tagPathCount = (byte)formObject.ReadByte(stream);

            for (int i = 0; i < tagPathCount; i++)
            {
                tagPaths.Add(formObject.ReadString(stream));
            }

            return tagPaths;
        }

        /// <summary>
        /// Reads as many bytes as the expected header text, decodes them with the system default
        /// encoding and compares the result. A mismatch raises FormException. One filler byte is
        /// then skipped before FormHeader.Load reads the rest.
        /// </summary>
        private static FormHeader LoadHeader(Stream stream)
        {
            Byte[] bytes = new Byte[FormHeader.FormHeaderText.Length];

            stream.Read(bytes, 0, FormHeader.FormHeaderText.Length); //Read Text Header

            string headerText = System.Text.Encoding.Default.GetString(bytes);

            if (string.Compare(headerText, FormHeader.FormHeaderText) != 0)
                throw new FormException("Form is not a valid form file.");

            // The header buffer is reused, so only its first byte is overwritten by the filler.
            stream.Read(bytes, 0, 1); // Respective filler 00

            FormHeader header = new FormHeader();

            header.Load(stream);

            return header;
        }

        /// <summary>
        /// This one static 4-byte buffer is shared by every LoadFields call.
        /// </summary>
        private static byte[] m_DWordBuffer = new byte[4];
    }
}

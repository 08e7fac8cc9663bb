/*
 * Writes one tag value into a report file, using the matching form field's flags and format when a
 * definition is available. The tag path is parsed for its form and iteration, the form definition
 * comes from the factory, and the field is found by full tag name. When either is missing, the
 * value is written as plain tag data, or rejected if the tag must exist.
 */
using System;
using System.Linq;
using NORLETEC.Framework.FileSystem;
using NORLETEC.Framework.Forms.Sky;
using NORLETEC.Framework.Tags;

namespace NORLETEC.Framework.ReportUtils
{
    internal class TagWriter : ITagWriter
    {
        public IFormDefinitionFactory FormDefinitionFactory { get; private set; }

        public IReportFile ReportFile { get; private set; }

        public TagWriter(IFormDefinitionFactory factory, IReportFile reportFile)
        {
            FormDefinitionFactory = factory;
            ReportFile = reportFile;
        }

        public void WriteTagData(string tagPath, string tagData)
        {
            // The two-argument form always validates the tag against its form.
            WriteTagData(tagPath, tagData, true);
        }

        /// <summary> Writes an arbitrary piece of <param name="tagData" /> to <param name="tagPath"/>. </summary>
        /// <param name="tagMustExist">If <paramref name="tagMustExist"/> is true (default), the tag will be validated against the appropriate form definition</param>
        public void WriteTagData(string tagPath, string tagData, bool tagMustExist)
        {
            try
            {
                var tagNameDescr = new TagNameDescriptor(tagPath);

                // Paths containing @ are rejected before any lookup.
                if (TagContainsReplaceables(tagPath))
                {
                    throw new InvalidOperationException(string.Format("Unable to write tag '{0}', tag contains replaceables.", tagPath));
                }

                var formDef = FormDefinitionFactory.GetFormDefinition(tagNameDescr.FormName, tagNameDescr.FormIteration);

                if (formDef == null)
                {
                    // Non-conforming tags pass even when validation is requested and fall through
                    // to the plain write below.
                    if (tagMustExist && !tagNameDescr.IsNonConformingTag)
                    {
                        throw new InvalidOperationException(string.Format("Unable to write tag '{0}', form file not found.", tagPath));
                    }
                }

                if (formDef == null)
                {
                    ReportFile.WriteTagData(tagPath, tagData);
                    return;
                }

                // The match is made against the path exactly as given, before any \DATA\ prefix is
                // added.
                var field = formDef.AllFields.FirstOrDefault(f => 0 == string.Compare(f.TagName, tagPath, StringComparison.CurrentCultureIgnoreCase));

                if (field == null)
                {
                    if (tagMustExist)
                    {
                        throw new InvalidOperationException(string.Format("Unable to write tag '{0}', field not found on form.", tagPath));
                    }
                }

                if (field == null)
                {
                    ReportFile.WriteTagData(tagPath, tagData);
                    return;
                }

                // Adds \DATA\ only when the path does not already start with it, ignoring case.
                if (tagPath.IndexOf(@"\DATA\", StringComparison.CurrentCultureIgnoreCase) != 0)
                {
                    tagPath = @"\DATA\" + tagPath;
                }

                var stream = new NORLETECCompoundStream
                {
                    Name = tagPath,
                    TagData = tagData,
                    Flags = (ushort)field.Flags,
                    FlagsEx = (ushort)((int)field.Flags >> 16),
                    Format = (ushort)field.Format,
                    FormatEx = (ushort)((int)field.Format >> 16)
                };
                ReportFile.WriteStream(stream);
            }
            catch (InvalidOperationException)
            {
                // Validation failures keep their own message; any other exception is wrapped, with
                // the tag path in the message and the original as the inner exception.
                throw;
            }
            catch (Exception e)
            {
                throw new InvalidOperationException(string.Format("Exception occured writing tag '{0}'.", tagPath), e);
            }
        }

        private bool TagContainsReplaceables(string tagPath)
        {
            return -1 != tagPath.IndexOf("@");
        }
    }
}

/*
 * Decodes the binary rule-result stream stored under a tag into an RMResultList, one record at a
 * time. Each record has a fixed part (an Int16 level, four Int32 values and two Int16 values, 22
 * bytes), then response text read char by char in the default encoding until a newline or the end
 * of the stream. This is the layout RMResultWriter.WriteRmResultList produces. BuildRmResultList
 * also fills in response and acknowledgement details from INI data keyed by rule id, while
 * BuildClResultList keeps the two reserved values instead.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using NORLETEC.Framework.Tags;

namespace NORLETEC.Framework.FileSystem
{
    internal class RMResultReader
    {
        #region Interface

        static public IRMResultList BuildClResultList(IReportFile rapidFile, ITagNameDescriptor tagNameDescriptor)
        {
            var resultList = new RMResultList();

            string clResultTagName = rapidFile.NormalizeClResultTagName(tagNameDescriptor.TagDataPath);

            int tagDataLength = rapidFile.GetStreamLength(clResultTagName);
            // A missing or empty stream (length 0 or less) returns an empty list without any read.
            if (tagDataLength > 0)
            {
                ICompoundStream resultStream = rapidFile.ReadStream(clResultTagName);
                var reader = new BinaryReader(new MemoryStream(resultStream.RawData), Encoding.Default);
                // Records are read until the position reaches the end. A stream that ends inside a
                // record's 22-byte fixed part makes BinaryReader throw EndOfStreamException.
                while (reader.BaseStream.Position < reader.BaseStream.Length)
                {
                    IRMResult result = new RMResult();
                    result.RuleLevel = (RMRuleLevels)reader.ReadInt16();
                    result.RuleId = reader.ReadInt32();
                    result.RuleIdEx = reader.ReadInt32();
                    result.Reserved1 = reader.ReadInt32();//m_reserved
                    result.Reserved2 = reader.ReadInt32();//m_reserved1
                    result.ResponseFlags = reader.ReadInt16();
                    result.ResponseType = reader.ReadInt16();

                    // A record may end right after its fixed part, which leaves ResponseText
                    // unassigned. Otherwise the newline is consumed but not added, so the next
                    // pass starts at the next record; for example, a fixed part followed by "OK\n"
                    // gives the text "OK".
                    if (reader.BaseStream.Position != reader.BaseStream.Length)
                    {
                        char curChar = reader.ReadChar();
                        while ('\n' != curChar)
                        {
                            result.ResponseText += curChar;
                            // The last record has no newline after it, so reaching the end of the
                            // stream ends its text instead.
                            if (reader.BaseStream.Position == reader.BaseStream.Length)
                            {
                                break;
                            }

                            curChar = reader.ReadChar();
                        }
                    }

                    resultList.Add(result);
                }
            }

            return resultList;
        }

        public static IRMResultList BuildRmResultList(IReportFile rapidFile, ITagNameDescriptor tagNameDescriptor)
        {
            var resultList = new RMResultList();

            string rmResultTagName = rapidFile.NormalizeRMResultTagName(tagNameDescriptor.TagDataPath);

            int tagDataLength = rapidFile.GetStreamLength(rmResultTagName);
            if (tagDataLength > 0)
            {
                ICompoundStream resultStream = rapidFile.ReadStream(rmResultTagName);
                var reader = new BinaryReader(new MemoryStream(resultStream.RawData), Encoding.Default);
                while (reader.BaseStream.Position < reader.BaseStream.Length)
                {
                    IRMResult result = new RMResult();
                    result.RuleLevel = (RMRuleLevels)reader.ReadInt16();
                    result.RuleId = reader.ReadInt32();
                    result.RuleIdEx = reader.ReadInt32();
                    // The two reserved Int32 values are read only to move past them.
                    reader.ReadInt32();
                    reader.ReadInt32();
                    result.ResponseFlags = reader.ReadInt16();
                    result.ResponseType = reader.ReadInt16();

                    if (reader.BaseStream.Position != reader.BaseStream.Length)
                    {
                        char curChar = reader.ReadChar();
                        while ('\n' != curChar)
                        {
                            result.ResponseText += curChar;
                            if (reader.BaseStream.Position == reader.BaseStream.Length)
                            {
                                break;
                            }

                            curChar = reader.ReadChar();
                        }
                    }

                    // Each rule id has its own response INI. Integer flags count as set only when
                    // they equal exactly 1, and missing keys fall back to 0 or empty text.
                    string responsePath = rapidFile.AnalysisInfo.BuildResponsePath(tagNameDescriptor.TagDataPath, result.RuleId);
                    IIniFile responseIni = new IniFile(rapidFile, responsePath);
                    result.Acknowledged = 1 == responseIni.GetValue("Response", "ItemChecked", 0);
                    // The acknowledgement text is looked up by the response type's decimal string;
                    // for example, type 301 reads key "301" in the ACKNOWLEGEMENT section.
                    result.AcknowledgementText = rapidFile.AlternateTextIni.GetValue("ACKNOWLEGEMENT", result.ResponseType.ToString(), string.Empty);
                    result.UserResponseRequired = 1 == responseIni.GetValue("Response", "ResponseRequired", 0);
                    result.ResponseItemData = responseIni.GetValue("Response", "ItemData", string.Empty);
                    result.ResponseCurrentData = responseIni.GetValue("Response", "CurrentData", string.Empty);

                    string userResponsePath = rapidFile.AnalysisInfo.BuildUserResponsePath(tagNameDescriptor.TagDataPath, result.RuleId);
                    result.UserResponseText = rapidFile.ReadTagData(userResponsePath);

                    resultList.Add(result);
                }
            }

            return resultList;
        }

        #endregion Interface

    }
}

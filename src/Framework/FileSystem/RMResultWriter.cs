/*
 * Writes the results of a rule run into a report. The constructor records the run's rule set name
 * and file in the default config INI and seeds alternate text. WriteRmResultList appends binary
 * result records to a tag's stream and saves per-rule acknowledgement INI data, and
 * FinalizeAnalysis stores totals, a pass/fail marker and a fixed-size binary header. The two share
 * counter state: each written record raises a per-level count, so FinalizeAnalysis must run after
 * every WriteRmResultList call of the run. The record layout mirrors what RMResultReader decodes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using NORLETEC.Framework.Tags;

namespace NORLETEC.Framework.FileSystem
{
    internal class RMResultWriter
    {
        public IReportFile Report { get; private set; }
        public string RuleSetName { get; private set; }
        public string RuleFilename { get; private set; }

        /// <summary>
        /// Both the config INI and the alternate text INI are saved here, so these values are
        /// stored even if no results are written afterwards.
        /// </summary>
        public RMResultWriter(IReportFile report, string ruleSetName, string ruleFilename)
        {
            Report = report;
            RuleSetName = ruleSetName;
            RuleFilename = ruleFilename;

            Report.RmDir("\\ANALYSIS");

            IIniFile configIni = Report.DefaultConfigIniFile;

            configIni.WriteValue("Review Master", "LastRunDescription", ruleSetName);
            configIni.WriteValue("Review Master", "LastRunFile", ruleFilename);

            Report.DefaultConfigIniFile.Save();

            // Set some default alternate text.
            string altTextPath = string.Format(AlternateTextPathTmpl, ruleSetName);
            IIniFile altTextIni = new IniFile(report, altTextPath);
            // These lines seed the heading for level key "3" and the acknowledgement for response
            // type 301. FinalizeAnalysis can overwrite HEADING keys through its override
            // dictionary. The reader looks up the ACKNOWLEGEMENT section by that exact spelling,
            // so the section name must match on both sides.
            altTextIni.WriteValue("HEADING", "3", "Compliance - These items need to be addressed for the report to be Compliant with Industry Guidelines.");
            altTextIni.WriteValue("ACKNOWLEGEMENT", "301", "The appraiser acknowledges that this rule is not applicable to the report or is addressed in the body of the report.");

            altTextIni.Save();
        }

        /// <summary>
        /// Each template takes the rule set name, so each rule set's totals are stored under its
        /// own ANALYSIS subpath.
        /// </summary>
        public static readonly string WarningTagTmpl = "\\ANALYSIS\\{0}\\RM_WARNING_COUNT";
        public static readonly string ErrorTagTmpl = "\\ANALYSIS\\{0}\\RM_ERROR_COUNT";
        public static readonly string InfoTagTmpl = "\\ANALYSIS\\{0}\\RM_INFORMATION_COUNT";
        public static readonly string CustomTagTmpl = "\\ANALYSIS\\{0}\\RM_CUSTOM_MESSAGE_COUNT";
        public static readonly string AckMsgTagTmpl = "\\ANALYSIS\\{0}\\RM_RESPONSE_ACK_MESSAGE_COUNT";

        public static readonly string PassedYesTagTmpl = "\\ANALYSIS\\{0}\\RM_PASSED_YES_X";
        public static readonly string PassedNoTagTmpl = "\\ANALYSIS\\{0}\\RM_PASSED_NO_X";

        public static readonly string HeaderTagTmpl = "\\ANALYSIS\\{0}\\HEADER";
        public static readonly string AlternateTextPathTmpl = "\\ANALYSIS\\{0}\\RM_ALTERNATE_TEXT";

        /// <summary>
        /// These are the header layout sizes: a 32-byte name field and 20 trailing fill bytes, with
        /// six Int16 values between them, 64 bytes in all.
        /// </summary>
        public const int MaxRuleSetNameLength = 32;
        public const int HeaderFillLength = 20;

        public const int RulePassedYesValue = 1;
        public const int RulePassedNoValue = 0;

        #region Interface

        public void WriteRmResultList(ITagNameDescriptor tagNameDescriptor, IRMResultList resultList)
        { 
            // Any existing stream for the tag is read first, so repeated calls on the same tag add
            // records rather than replace them.
            string rmResultTagName = Report.NormalizeRMResultTagName(tagNameDescriptor.TagDataPath, RuleSetName);

            int tagDataLength = Report.GetStreamLength(rmResultTagName);

            ICompoundStream resultStream = null;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                if (tagDataLength > 0)
                {
                    resultStream = Report.ReadStream(rmResultTagName);
                    if (resultStream.RawData != null)
                    {
                        memoryStream.Write(resultStream.RawData, 0, resultStream.RawData.Length);
                        // The earlier records end without a newline, so one separates them from this call's.
                        memoryStream.WriteByte(10);
                    }
                }

                // Chars are written in the default code page, which RMResultReader reads them with.
                using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream, System.Text.Encoding.Default))
                {
                    // With an empty list and existing data, the stored stream becomes the old data
                    // plus the separator newline, which the reader consumes as the last record's
                    // terminator.
                    for (int i = 0; i < resultList.Count; i++)
                    {
                        IRMResult result = resultList[i];
                        // The fields are written in the order RMResultReader reads them. The two
                        // zero Int32 values fill the reserved slots that BuildClResultList returns
                        // as Reserved1 and Reserved2.
                        binaryWriter.Write((Int16)result.RuleLevel);
                        binaryWriter.Write(result.RuleId);
                        binaryWriter.Write(result.RuleIdEx);
                        binaryWriter.Write(0);
                        binaryWriter.Write(0);
                        binaryWriter.Write(result.ResponseFlags);
                        binaryWriter.Write(result.ResponseType);
                        string responseText = result.ResponseText;

                        // DO NOT use the binaryWriter.Write(string). It will first write the length of the string
                        // then write the string without termination.
                        for (int j = 0; j < responseText.Length; j++)
                        {
                            // Each char is encoded one at a time with no length prefix. The text
                            // must not contain a newline, because the reader would end the record
                            // there.
                            char c = responseText[j];
                            binaryWriter.Write(c);
                        }

                        // A newline separates records, and none follows the last one in this call;
                        // a later call on the same tag writes one before its records.
                        if(i != resultList.Count - 1)
                            binaryWriter.Write((byte)10);

                        // Write response info
                        WriteAcknowledgement(tagNameDescriptor, result);

                        // An unknown rule level throws here. That happens after the record's bytes
                        // and acknowledgement are written but before the stream is stored, so none
                        // of this call's records reach the tag, while INI files already saved for
                        // earlier results stay saved.
                        TallyCounts(result.RuleLevel);
                    }
                    // The stream is rewound to its start before it becomes the new tag data. The
                    // old tag is then deleted and the combined old-plus-new stream written in its
                    // place, still inside the BinaryWriter's using block so the memory stream is
                    // not yet disposed.
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    resultStream = new NORLETECCompoundStream(rmResultTagName, memoryStream);
                    Report.DeleteTag(rmResultTagName);
                    Report.WriteStream(resultStream);
                }
            }
        }

        /// <summary>
        /// The passed argument selects which of the two tags gets the "X"; the other tag is not
        /// written.
        /// </summary>
        public void FinalizeAnalysis(IDictionary<RMRuleLevels, string> ruleLevelHeaderOverrides, bool passed)
        {
            Report.WriteTagData(string.Format(WarningTagTmpl, RuleSetName), _warningCount.ToString(), FieldFlags.ReviewResults, FieldFormat.Left);
            Report.WriteTagData(string.Format(ErrorTagTmpl, RuleSetName), _errorCount.ToString(), FieldFlags.ReviewResults, FieldFormat.Left);
            Report.WriteTagData(string.Format(InfoTagTmpl, RuleSetName), _infoCount.ToString(), FieldFlags.ReviewResults, FieldFormat.Left);
            Report.WriteTagData(string.Format(CustomTagTmpl, RuleSetName), _customCount.ToString(), FieldFlags.ReviewResults, FieldFormat.Left);
            Report.WriteTagData(string.Format(AckMsgTagTmpl, RuleSetName), _ackMsgCount.ToString(), FieldFlags.ReviewResults, FieldFormat.Left);

            if (passed)
            {
                Report.WriteTagData(string.Format(PassedYesTagTmpl, RuleSetName), "X", FieldFlags.ReviewResults, FieldFormat.Left);
            }
            else
            {
                Report.WriteTagData(string.Format(PassedNoTagTmpl, RuleSetName), "X", FieldFlags.ReviewResults, FieldFormat.Left);
            }

            // This zero-filled buffer supplies the padding for both the name field and the
            // trailing fill.
            byte[] spaceBuffer = new byte[MaxRuleSetNameLength];
            byte[] buffer = null;

            using (MemoryStream stream = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    // Truncation replaces RuleSetName itself. The header and alternate text paths
                    // below, and any later call on this writer, use the shortened name, while the
                    // count tags above used the full one.
                    if (RuleSetName.Length > MaxRuleSetNameLength)
                    {
                        RuleSetName = RuleSetName.Substring(0, MaxRuleSetNameLength);
                    }

                    // Write rulename
                    writer.Write(System.Text.Encoding.ASCII.GetBytes(RuleSetName));

                    // Write the blanks to fill out the name
                    writer.Write(spaceBuffer, 0, MaxRuleSetNameLength - RuleSetName.Length);

                    // Write the counts
                    writer.Write((Int16)_warningCount);
                    // Each count is cast to Int16, which keeps only its low 16 bits. The passed
                    // value is the third Int16, between the error and information counts.
                    writer.Write((Int16)_errorCount);
                    writer.Write((Int16)(passed ? RulePassedYesValue : RulePassedNoValue));
                    writer.Write((Int16)_infoCount);
                    writer.Write((Int16)_customCount);
                    writer.Write((Int16)_ackMsgCount);

                    // Fill the rest with blanks
                    writer.Write(spaceBuffer, 0, HeaderFillLength);
                    // Worked size: the name "Default" gives 7 ASCII bytes plus 25 zero bytes, then
                    // 12 bytes of values and 20 fill bytes, 64 in all. ASCII encoding turns each
                    // non-ASCII char into '?', so the name field stays one byte per char.
                    buffer = new byte[stream.Length];
                    stream.Seek(0, SeekOrigin.Begin);
                    stream.Read(buffer, 0, buffer.Length);
                }
            }
            Report.WriteAllBytes(string.Format(HeaderTagTmpl, RuleSetName), buffer);

            // Write the tag overrides
            if (ruleLevelHeaderOverrides.Count > 0) 
            {
                IIniFile altTextIni = new IniFile(Report, string.Format(AlternateTextPathTmpl, RuleSetName));
                foreach(RMRuleLevels key in ruleLevelHeaderOverrides.Keys) {
                    altTextIni.WriteValue("HEADING", ((int)key).ToString(), ruleLevelHeaderOverrides[key]);
                }
                
                altTextIni.Save();
            }
        }

        #endregion // Interface

        #region Utilities

        /// <summary>
        /// Only results with an acknowledgement get a response INI, one per rule id under the rule
        /// set name. ItemChecked is always written as "1" or "0", while ItemData and CurrentData
        /// are skipped when null or empty.
        /// </summary>
        private void WriteAcknowledgement(ITagNameDescriptor tagNameDescriptor, IRMResult result)
        {
            if (result.HasAcknowledgement)
            {
                string responseFilename = Report.AnalysisInfo.BuildResponsePath(RuleSetName, tagNameDescriptor.TagDataPath, result.RuleId);
                IIniFile responseIni = new IniFile(Report, responseFilename);

                responseIni.WriteValue("Response", "ItemChecked", result.Acknowledged ? "1" : "0");
                if (!string.IsNullOrEmpty(result.ResponseItemData))
                {
                    responseIni.WriteValue("Response", "ItemData", result.ResponseItemData);
                }
                if (!string.IsNullOrEmpty(result.ResponseCurrentData))
                {
                    responseIni.WriteValue("Response", "CurrentData", result.ResponseCurrentData);
                }
                responseIni.Save();
            }
        }

        /// <summary>
        /// Each case maps one rule level to its counter, and any other value throws
        /// ArgumentOutOfRangeException. A new level therefore needs a counter here and a place in
        /// FinalizeAnalysis.
        /// </summary>
        private void TallyCounts(RMRuleLevels level)
        {
            switch (level)
            {
                case (RMRuleLevels.Warning):
                    _warningCount++;
                    break;

                case (RMRuleLevels.Error):
                    _errorCount++;
                    break;

                case (RMRuleLevels.Information):
                    _infoCount++;
                    break;

                case (RMRuleLevels.Custom):
                    _customCount++;
                    break;

                case (RMRuleLevels.AckResponse):
                    _ackMsgCount++;
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion // Utilities

        #region Data

        /// <summary>
        /// These per-writer totals start at zero and are never reset, so they cover every
        /// WriteRmResultList call on this instance.
        /// </summary>
        private int _warningCount;
        private int _errorCount;
        private int _infoCount;
        private int _customCount;
        private int _ackMsgCount;

        #endregion // Data
    }
}

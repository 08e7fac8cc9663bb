/*
 * Writes a sketch into a report file. The raw sketch bytes go to a single drawings stream, and
 * each preview image gets a redirector tag on a fixed floor-plan page plus its own drawings stream
 * holding the image. Subclasses differ only in the tag-name prefix, from which every sketch tag
 * name is built. Write first makes sure the report's pak configuration lists the sketch form, then
 * writes the raw data and previews, and returns errors for preview problems instead of throwing.
 */
using System;
using System.Collections.Generic;
using NORLETEC.Framework.FileSystem;
using NORLETEC.Framework.ReportUtils.Models;

namespace NORLETEC.Framework.ReportUtils
{
    internal abstract class SketchWriter
    {
        /// <summary>
        /// Upper bound per Write call; a longer list writes no previews at all.
        /// </summary>
        private const int MaxSketches = 6;

        private const string SketchFormId = "SKETCH";

        private const string SketchFormCmdLine = "FLOORPLANPAGE1,%PRIMARY%,Company_Logo_1";

        private const string RedirectorTagNameTempl = @"\DATA\FLOORPLANPAGE1\DRAW_FILE.{0}";

        public abstract string SketchTagNameBase { get; }

        /// <summary>
        /// SketchTagName already has 1 filled in, so the later string.Format with 1 finds no
        /// placeholder; with prefix P the name is \DRAWINGS\P1.
        /// </summary>
        private string DataTagNameTempl { get { return @"\DRAWINGS\" + SketchTagName; } }

        private string DrawingsTagNameTempl { get { return @"\DRAWINGS\WMF\" + SketchTagNameTmpl; } }

        protected string SketchTagNameTmpl { get { return SketchTagNameBase + "{0}"; } }

        protected string SketchTagName { get { return string.Format(SketchTagNameTmpl, 1); } }

        private IList<Error> _errors;

        private IReportFile _report;

        public bool MatchesRedirectorValue(string redirectorValue)
        {
            // Guards Substring against short values; the test is a case-insensitive prefix match,
            // so an empty prefix matches any value.
            if (redirectorValue.Length < SketchTagNameBase.Length) return false;
            var prefix = redirectorValue.Substring(0, SketchTagNameBase.Length);
            if (string.Compare(prefix, SketchTagNameBase, StringComparison.OrdinalIgnoreCase) == 0) return true;
            return false;
        }

        public SketchWriter(IReportFile reportFile)
        {
            _report = reportFile;
        }

        /// <summary>
        /// _errors is replaced on each call, so only this call's errors are returned; null data
        /// skips the raw stream, but previews are still written.
        /// </summary>
        public IEnumerable<Error> Write(byte[] data, List<byte[]> images)
        {
            _errors = new List<Error>();
            VerifyFormExists(_report, SketchFormId, SketchFormCmdLine);
            if (data != null)
            {
                WriteRawSketch(data);
            }

            for (var i = 0; i < images.Count; i++)
            {
                // Checked inside the loop, so with seven images the first pass records one error
                // and breaks before any preview is written.
                if (images.Count > MaxSketches)
                {
                    _errors.Add(new Error { Description = "To many images sent to sketch writer" });
                    break;
                }
                // A failing preview is recorded with its zero-based index, and the loop moves on
                // to the next image.
                try
                {
                    WriteSketchPreview(images[i], i);
                }
                catch (Exception e)
                {
                    _errors.Add(new Error
                    {
                        Description = string.Format("Unhandled exception writing image preview # {0}", i),
                        Exception = e
                    });
                }
            }
            return _errors;
        }

        private void WriteRawSketch(byte[] data)
        {
            var dataTagName = string.Format(DataTagNameTempl, 1);
            var sketchStreamData = new NORLETECCompoundStream(dataTagName, data);
            _report.WriteStream(sketchStreamData);
        }

        private void WriteSketchPreview(byte[] image, int i)
        {
            // Numbering is one-based: for i = 0 and prefix P, the redirector
            // \DATA\FLOORPLANPAGE1\DRAW_FILE.1 holds the text P1, and the image bytes go to
            // \DRAWINGS\WMF\P1.
            var redirectorTag = string.Format(RedirectorTagNameTempl, i + 1);
            var sketchDataTag = string.Format(SketchTagNameTmpl, i + 1);
            var redirectorStream = new NORLETECCompoundStream
            {
                Name = redirectorTag,
                TagData = sketchDataTag,
                Flags = (ushort)FieldFlags.Drawing,
                Format = (ushort)FieldFormat.Left
            };

            // The redirector carries the sketch tag name as its data, not image bytes, and is
            // written as a tag stream.
            var tagInfo = new TagInfo { DataStream = redirectorStream };

            _report.WriteTagInfo(redirectorTag, tagInfo, TagOptions.TagStream);

            var drawingsTag = string.Format(DrawingsTagNameTempl, i + 1);

            var drawingsStreamData = new NORLETECCompoundStream(drawingsTag, image);
            _report.WriteStream(drawingsStreamData);
        }

        /// <summary> Finds the form with id <param name="formId"> in pak.ini associated with <param name="reportFile"> </summary>
        public bool ContainsForm(IReportFile reportFile, string formId)
        {
            return reportFile.DefaultConfigIniFile.PakEntryList.ContainsEntryByMoniker(formId);
        }

        /// <summary> Ensures the form with id <param name="formId"> and command line <param name="commandLine"> in pak.ini associated with <param name="reportFile"> </summary>
        public void VerifyFormExists(IReportFile reportFile, string formId, string commandLine)
        {
            // An existing entry is left as is and nothing is saved, so repeated Write calls change
            // the config at most once.
            if (ContainsForm(reportFile, formId)) return;
            // %PRIMARY% becomes the report's main form name before the entry is added and the
            // config is saved.
            commandLine = commandLine.Replace("%PRIMARY%", reportFile.DefaultConfigIniFile.MainForm);
            reportFile.DefaultConfigIniFile.PakEntryList.Add(new PakEntry(formId, commandLine));
            reportFile.DefaultConfigIniFile.Save();
        }
    }

    internal class DesktopSketchWriter : SketchWriter
    {
        public override string SketchTagNameBase { get { return "eServices.NORLETEC Sketch.Sketch."; } }

        public DesktopSketchWriter(IReportFile reportFile)
            : base(reportFile)
        {
        }
    }

    internal class Apex3SketchWriter : SketchWriter
    {
        public override string SketchTagNameBase { get { return "eServices.Apex 3.Sketch."; } }

        public Apex3SketchWriter(IReportFile reportFile)
            : base(reportFile)
        {
        }
    }

    internal class Apex4SketchWriter : SketchWriter
    {
        public override string SketchTagNameBase { get { return "eServices.Apex Medina.Sketch."; } }

        public Apex4SketchWriter(IReportFile reportFile)
            : base(reportFile)
        {
        }
    }

    internal class Apex5SketchWriter : SketchWriter
    {
        public override string SketchTagNameBase { get { return "eServices.ApexV5.Sketch."; } }

        public Apex5SketchWriter(IReportFile reportFile)
            : base(reportFile)
        {
        }
    }

    internal class Apex6SketchWriter : SketchWriter
    {
        public override string SketchTagNameBase { get { return "eServices.ApexV6.Sketch."; } }

        public Apex6SketchWriter(IReportFile reportFile)
            : base(reportFile)
        {
        }
    }

    internal class UnknownSketchWriter : SketchWriter
    {
        public override string SketchTagNameBase { get { return _sketchTagNameBase; } }

        protected string _sketchTagNameBase = string.Empty;

        public UnknownSketchWriter(IReportFile reportFile, string sketchTagNameBase)
            : base(reportFile)
        {
            // With an empty prefix every redirector value matches, and sketch tag names reduce to
            // the number alone.
            _sketchTagNameBase = sketchTagNameBase;
        }
    }
}

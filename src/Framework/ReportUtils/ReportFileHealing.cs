/*
 * Repairs report files in place. ReportFileHealer opens a report by file name, stores it in Report
 * and disposes it after the subclass finishes. SketchHealer runs four passes in a fixed order. It
 * deletes floor-plan tags whose bytes after a 16-byte header fall outside 32..127. It scans the
 * WMF drawings for preview paths and the ".1" redirect name. It rewrites a corrupt floor-plan draw
 * file with that name, then tries to decode each preview. ReplicatedFormHealer reorders the "Pack"
 * entries of the config ini so the pages of each replicated form sit in instance order within the
 * positions they already hold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Drawing;
using NORLETEC.Framework.FileSystem;
using NORLETEC.Framework.Forms.Sky;

namespace NORLETEC.Framework.ReportUtils
{
    #region ReportFileHealer -------------------------

    /// <summary>
    /// Subclasses call base.Heal first, because every pass reads the report through Report.
    /// </summary>
    abstract class ReportFileHealer : IReportFileHealer
    {
        public IReportFile Report { get; protected set; }



        public void Heal(string reportFilename)
        {
            using (var report = new ReportFile(reportFilename))
            {
                Heal(report);
            }
        }



        public virtual void Heal(IReportFile report)
        {
            Report = report;
        }

    }

    #endregion


    #region SketchHealer ------------------------

    class SketchHealer : ReportFileHealer
    {
        public string Redirector1Value { get; private set; }


        public IList<string> PreviewImages { get; private set; }


        public SketchHealer()
        {
            Redirector1Value = string.Empty;
            PreviewImages = new List<string>();
        }


        /// <summary>
        /// The order is required: GiveDrawingsTheLovingTouch sets Redirector1Value, and the
        /// floor-plan pass writes that value. It also fills PreviewImages, which the metafile pass
        /// reads.
        /// </summary>
        public override void Heal(IReportFile report)
        {
            base.Heal(report);

            CleanCorruptRedirects();
            GiveDrawingsTheLovingTouch();
            GiveFloorPlanPageTheLovingTouch();
            GiveMetafilesTheLovingTouch();
        }


        /// <summary>
        /// A tag is marked bad when any byte after the first 16 lies outside 32..127. Bad tags are
        /// only collected during the FindFirst/FindNext walk. They are deleted afterwards by full
        /// path, once the directory is reset to root.
        /// </summary>
        void CleanCorruptRedirects()
        {

            try
            {
                var badTags = new List<string>();

                if(!Report.ChDir(@"\DATA\FLOORPLANPAGE1"))
                {
                    return;
                }

                var file = Report.FindFirst("*", FindFirstFlags.File);
                while (!string.IsNullOrEmpty(file))
                {
                    var data = Report.ReadAllBytes(file);
                    // Files shorter than 16 bytes are never checked, and a file of exactly 16
                    // bytes yields an empty loop.
                    if(data.Length >= 16)
                    {
                        for (int i = 16; i < data.Length; i++)
                        {
                            if (data[i] < 32 || data[i] > 127)
                            {
                                badTags.Add(@"\DATA\FLOORPLANPAGE1\" + file);
                                break;
                            }
                        }
                    }

                    file = Report.FindNext();
                }

                Report.ChDir(@"\");

                foreach (var tag in badTags)
                {
                    Report.DeleteTag(tag);
                }
            }
            finally
            {
                // The finally block restores the root directory even after an early return or an
                // exception, so the next pass starts from root.
                Report.ChDir(@"\");
            }

        }



        /// <summary>
        /// Every name made only of characters in 32..127 becomes a preview path. Only the last name
        /// with other characters is deleted. Redirector1Value takes the last name ending in ".1",
        /// whatever its characters. The deletion uses the bare name while the current directory is
        /// still \DRAWINGS\WMF.
        /// </summary>
        void GiveDrawingsTheLovingTouch()
        {
            try
            {
                string zeroFile = string.Empty;
                var gotDrawDir = Report.ChDir(@"\DRAWINGS\WMF");
                if (!gotDrawDir)
                {
                    return;
                }


                var file = Report.FindFirst("*", FindFirstFlags.File);

                while (!string.IsNullOrEmpty(file))
                {
                    if (file.Any(c => c < 32 || c > 127))
                    {
                        zeroFile = file;
                    }
                    else
                    {
                        PreviewImages.Add(@"\DRAWINGS\WMF\" + file);
                    }


                    if (file.EndsWith(".1"))
                    {
                        Redirector1Value = file;
                    }

                    file = Report.FindNext();


                }

                if (!string.IsNullOrEmpty(zeroFile))
                {
                    Report.DeleteTag(zeroFile);
                }
            }
            finally
            {
                Report.ChDir(@"\");
            }

        }



        /// <summary>
        /// Data that is missing or no longer than 16 bytes is left alone. Otherwise the same byte
        /// test as above applies. On corruption the tag is overwritten with Redirector1Value, which
        /// is still empty if no ".1" drawing was found.
        /// </summary>
        void GiveFloorPlanPageTheLovingTouch()
        {
            var info = Report.ReadTagInfo(@"FLOORPLANPAGE1\DRAW_FILE.1", TagOptions.TagStream);
            if (info.DataStream.RawData == null)
            {
                return;
            }

            if (info.DataStream.RawData.Length <= 16)
            {
                return;
            }

            var bytesCorruptData = info
                .DataStream
                .RawData
                .Skip(16).Take(info.DataStream.RawData.Length - 16);
            var isCorrupt = bytesCorruptData.Any(b => b < 32 || b > 127);

            if (isCorrupt)
            {
                Report.WriteTagData(@"FLOORPLANPAGE1\DRAW_FILE.1",
                     Redirector1Value, FieldFlags.Drawing, FieldFormat.Center);
            }



        }



        /// <summary>
        /// Null or empty data is skipped. Each preview is decoded as a Bitmap first and through
        /// Image.FromStream second.
        /// </summary>
        void GiveMetafilesTheLovingTouch()
        {
            foreach (string file in PreviewImages)
            {
                var data = Report.ReadAllBytes(file);
                if (data == null || data.Length == 0)
                {
                    continue;
                }
                using (var ms = new MemoryStream(Report.ReadAllBytes(file)))
                {
                    try
                    {
                        var img = new Bitmap(ms);
                    }
                    catch (Exception)
                    {
                        try
                        {
                            // The stream is rewound because the failed Bitmap attempt may have
                            // moved its position.
                            ms.Position = 0;
                            var imgData = System.Drawing.Image.FromStream(ms);
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                    }
                }
            }
        }



    }

    #endregion




    #region ReplicatedFormHealer ---------------------------

    class ReplicatedFormHealer : ReportFileHealer
    {
        
        IList<PakEntryInfo> _pakEntryInfos;
        public IFormDefinitionFactory FormDefFactory { get; private set; }


        public ReplicatedFormHealer(IFormDefinitionFactory formDefFactory)
        {
            FormDefFactory = formDefFactory;
        }


        /// <summary>
        /// Only entries with a non-zero instance are grouped, by form id. Example: a form at pack
        /// positions 2, 5 and 7 with instances 3, 1 and 2 gets its instance-1 entry written at 2,
        /// instance 2 at 5 and instance 3 at 7. The ini is saved once after all groups are written.
        /// </summary>
        public override void Heal(IReportFile report)
        {
            base.Heal(report);

            if (!ContainsReplicatedForms())
            {
                return;
            }

            BuildPakEntryInfos();

            var dirtyPageGroups = _pakEntryInfos.Where(p => 0 != p.OriginalInstance).GroupBy(e => e.FormId);

            foreach (var dirtyPageGroup in dirtyPageGroups)
            {
                var positions = dirtyPageGroup.Select(p => p.PackPosition).ToList();
                var entriesInOrder = dirtyPageGroup.OrderBy(p => p.OriginalInstance).ToList();
                for (int i = 0; i < entriesInOrder.Count; i++)
                {
                    ((IIniFile)report.DefaultConfigIniFile).WriteValue(
                        "Pack", positions[i].ToString(), entriesInOrder[i].PakEntry.CompleteEntry);
                }
            }

            report.DefaultConfigIniFile.Save();


        }



        /// <summary>
        /// True when any moniker, compared case-insensitively, appears more than once in the pack
        /// list.
        /// </summary>
        bool ContainsReplicatedForms()
        {
            return Report.DefaultConfigIniFile.PakEntryList
                .GroupBy(e => e.Moniker.ToUpper())
                .SelectMany(g => g.Skip(1))
                .Any();
        }



        /// <summary>
        /// Pack positions are numbered from 1 in list order, and each entry's form definition is
        /// looked up by its moniker.
        /// </summary>
        private void BuildPakEntryInfos()
        {
            _pakEntryInfos = new List<PakEntryInfo>();
            var position = 1;
            foreach (IPakEntry e in Report.DefaultConfigIniFile.PakEntryList)
            {
                var entryInfo = new PakEntryInfo 
                {
                    PackPosition = position++,
                    PakEntry = e,
                    FormDef = FormDefFactory.GetFormDefinition(e.Moniker)
                };

                entryInfo.AdjustedInstance = entryInfo.OriginalInstance;
                _pakEntryInfos.Add(entryInfo);
            }
        }



        [System.Diagnostics.DebuggerDisplay("Pos: {PackPosition}, Inst: {OriginalInstance}, {FormId}, AdjInst: {AdjustedInstance}")]
        class PakEntryInfo
        {
            public int PackPosition { get; set; }
            public IPakEntry PakEntry { get; set; }
            public FormDefinition FormDef { get; set; }
            public bool IsReplicated
            {
                get
                {
                    return FormDef != null && FormDef.Info.IsReplicated;
                }
            }
            public string FormId
            {
                get
                {
                    return FormDef != null ? FormDef.Info.FormId : "(null formdef)";
                }
            }
            public string[] DesignCmdLineArgs
            {
                get
                {
                    return FormDef.Info.DesignCommandLine.Split(new[] { ',' },
                        StringSplitOptions.RemoveEmptyEntries);
                }
            }
            public int AdjustedInstance { get; set; }
            /// <summary>
            /// Non-replicated entries report 0. Otherwise argument 1 of the design command line
            /// minus "%NUM%" gives a prefix, and that prefix is removed from the entry's first
            /// argument before parsing. Example: design argument "PG%NUM%" and entry argument "PG3"
            /// give 3. Text that does not parse gives 0.
            /// </summary>
            public int OriginalInstance
            {
                get
                {
                    if (!IsReplicated)
                    {
                        return 0;
                    }

                    var instanceToken = DesignCmdLineArgs[1].Replace("%NUM%", string.Empty);
                    var instanceString = instanceToken.Length == 0 ? PakEntry.GetCmdArgument(0) : PakEntry.GetCmdArgument(0).Replace(instanceToken, string.Empty);
                    var value = 0;
                    int.TryParse(instanceString, out value);

                    return value;
                }
            }
        }
    }

    #endregion
}

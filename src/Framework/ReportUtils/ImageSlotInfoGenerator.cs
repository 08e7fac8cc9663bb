/*
 * Builds the image layout of a form: the form id, its design command line, its replication flag
 * and one slot per image or map field, taken in field order. For each slot, a neighbouring
 * non-graphic field supplies a metadata base path. Every field whose tag contains that path is
 * attached to the slot as a metadata tag. Slot labels come from positional arguments of the parsed
 * design command line, and a tag name already seen reuses its earlier label. TagExtensions
 * supplies the base path, which is a tag name without its last segment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NORLETEC.Framework.Forms.Sky;
using NORLETEC.Framework.ReportUtils.Models;
using NORLETEC.Framework.Forms;

namespace NORLETEC.Framework.ReportUtils
{
    #region ImageSlotInfoGenerator -----------------------------------------------

    /// <summary>
    /// Keeps only the factory as instance state, so one generator can serve many forms one call at
    /// a time.
    /// </summary>
    class ImageSlotInfoGenerator : IImageSlotInfoGenerator
    {
        readonly IFormDefinitionFactory _factory;

        static Regex _tokenRegex = new Regex("@(?<num>\\d+)");



        public ImageSlotInfoGenerator(IFormDefinitionFactory factory)
        {
            _factory = factory;
        }



        /// <summary>
        /// The factory resolves the definition from the id and instance, and the overload below
        /// does the work.
        /// </summary>
        public ImageLayoutInfo GetImageLayoutInfo(string formId, int instance)
        {
            
            var formDef = _factory.GetFormDefinition(formId, instance);
            return GetImageLayoutInfo(formDef);
        }



        /// <summary>
        /// A null definition yields null rather than an empty layout.
        /// </summary>
        public ImageLayoutInfo GetImageLayoutInfo(FormDefinition formDef)
        {
            if (formDef == null) return null;
            var info = new ImageLayoutInfo();
            info.FormId = formDef.Info.FormId;
            info.CommandLine = formDef.Info.DesignCommandLine;
            info.IsReplicatable = formDef.Info.IsReplicated;
            info.ImageSlots = BuildImageSlotsEx(formDef);

            return info;
        }

        /// <summary>
        /// Walks every field in order and turns each image or map field into one slot. imageCount
        /// starts at 1 and rises once per slot.
        /// </summary>
        List<ImageSlotInfo> BuildImageSlotsEx(FormDefinition form)
        {
            List<ImageSlotInfo> slots = new List<ImageSlotInfo>();
            int imageCount = 1;
            ICommandLine commandLine = new CommandLine();
            // Parsed once per form; GetInfoLabel reads its arguments by position for every slot.
            commandLine.Parse(form.Info.DesignCommandLine);


            // Computed once for the whole form, because both scan methods refuse a neighbour whose
            // base path equals it.
            var firstTagBasePath = GetFirstTagBasePath(form.AllFields);

            var allFields = form.AllFields.ToList();
            // Only the keys matter; it is a case-insensitive set of base paths already claimed by
            // earlier slots. The scan methods reject claimed paths, so the Add calls below cannot
            // hit a duplicate key.
            IDictionary<string, object> usedMetaPaths= new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);

            for(int i=0; i< allFields.Count; i++)
            {
                if (IsValidGraphicField(allFields[i]))
                {
                    string metaBasePath = string.Empty;
                    string candidatePath;



                    // The field before the image wins; the field after it is only tried when the
                    // backward candidate is rejected. If both are rejected, the slot gets no
                    // metadata.
                    var gotMetaBak = ShouldScanForMetaBackward(allFields, usedMetaPaths, i, firstTagBasePath, out candidatePath);
                    if (gotMetaBak)
                    {
                        metaBasePath = candidatePath;
                        usedMetaPaths.Add(metaBasePath, null);
                    }
                    else
                    {
                        var gotMetaFore = ShouldScanForMetaForward(allFields, usedMetaPaths, i, firstTagBasePath, out candidatePath);
                        if (gotMetaFore)
                        {
                            metaBasePath = candidatePath;
                            usedMetaPaths.Add(metaBasePath, null);
                        }
                    }


                    var info = new ImageSlotInfo();
                    info.Label = string.Empty;
                    info.MetaDataTags = new List<MappedTagInfo>();

                    var field = allFields[i];

                    info.RedirectorPath.TagName = field.TagName;
                    info.RedirectorPath.Flags = (uint)field.Flags;
                    info.RedirectorPath.Format = (uint)field.Format;

                    // Runs before slots.Add(info), so the search for an earlier slot with the same
                    // tag never finds the current slot.
                    GetInfoLabel(slots, field, info, commandLine, imageCount);

                    if (!string.IsNullOrEmpty(metaBasePath))
                    {
                        // Matching is a case-insensitive substring test, not a prefix test.
                        // Example: base path "\DATA\PHOTO1" matches both "\DATA\PHOTO1\CAPTION"
                        // and "\DATA\PHOTO10\CAPTION".
                        var tags = allFields.Where(f => f.TagName.ToUpper().Contains(metaBasePath.ToUpper()));
                        foreach(var t in tags)
                        {
                            info.MetaDataTags.Add(new MappedTagInfo { TagName = t.TagName, Flags = (uint)t.Flags, Format=(uint)t.Format });
                        }
                    }

                    slots.Add(info);
                    imageCount++;

                }
            }


            return slots;
        }

        string GetFirstTagBasePath(IEnumerable<FieldEle> allFields)
        {
            var firstNonOptionField = allFields.FirstOrDefault(f => !f.TagName.ToUpper().Contains("\\OPTIONS\\") && f.GetTabBasePath() != "@1");
            if (firstNonOptionField != null)
            {
                return firstNonOptionField.GetTabBasePath();
            }

            // A form without fields has no base path.
            return allFields.Select(f => f.GetTabBasePath()).FirstOrDefault() ?? string.Empty;

           
        }

        /// <summary>
        /// Rejects the candidate when the current field is the first one, when the previous field
        /// is itself graphic, when its base path is the company-info group, when the path is
        /// already claimed, or when it equals the form's first base path. On some rejections
        /// metaBasePath is left non-empty, but the caller reads it only when true is returned.
        /// </summary>
        private bool ShouldScanForMetaBackward(IList<FieldEle> allFields, IDictionary<string, object> usedMetaPaths, int currentIndex, string firstTagBasePath, out string metaBasePath)
        {
            metaBasePath = string.Empty;
            if (currentIndex == 0)
            {
                return false;
            }


            if (IsValidGraphicField(allFields[currentIndex-1]))
            {
                return false;
            }

            metaBasePath = allFields[currentIndex - 1].GetTabBasePath();
            // This equality check is ordinal and case-sensitive, while the final comparison
            // against firstTagBasePath ignores case.
            if ("\\SECURITY\\COMPANYINFO" == metaBasePath)
            {
                
                return false;
            }

            if (usedMetaPaths.ContainsKey(metaBasePath))
            {
                return false;
            }

            return 0 != string.Compare(firstTagBasePath, metaBasePath, StringComparison.OrdinalIgnoreCase);


        }

        /// <summary>
        /// Mirrors the backward scan using the next field. The last field has no forward neighbour.
        /// </summary>
        private bool ShouldScanForMetaForward(IList<FieldEle> allFields,IDictionary<string,object> usedMetaPaths, int currentIndex, string firstTagBasePath, out string metaBasePath)
        {
            metaBasePath = string.Empty;
            if (currentIndex == allFields.Count-1)
            {
                return false;
            }


            if (IsValidGraphicField(allFields[currentIndex + 1]))
            {
                return false;
            }

            metaBasePath = allFields[currentIndex + 1].GetTabBasePath();
            if ("\\SECURITY\\COMPANYINFO" == metaBasePath)
            {

                return false;
            }

            if(usedMetaPaths.ContainsKey(metaBasePath))
            {
                return false;
            }

            return 0 != string.Compare(firstTagBasePath, metaBasePath, StringComparison.OrdinalIgnoreCase);


        }

        /// <summary>
        /// Groups fields by page, section and subsection instead of by flat field order. Inside a
        /// subsection that has images or maps, each image or map field opens a new slot. Later text
        /// fields attach to that slot until the next graphic field appears. A slot is stored when
        /// the next graphic field opens or when the subsection ends.
        /// </summary>
        List<ImageSlotInfo> BuildImageSlots(FormDefinition form)
        {
            List<ImageSlotInfo> slots = new List<ImageSlotInfo>();
            int imageCount = 1;
            ICommandLine commandLine = new CommandLine();
            commandLine.Parse(form.Info.DesignCommandLine);

            foreach (var page in form.Pages)
            {
                foreach (var section in page.Sections)
                {
                    foreach (var subSection in section.SubSections)
                    {
                        if (subSection.HasImages || subSection.HasMaps)
                        {
                            ImageSlotInfo info = null;

                            foreach (var field in subSection.Fields)
                            {
                                
                                // Any field whose lower-cased tag contains "company_logo.1" is
                                // skipped before any type checks.
                                if(field.TagName.ToLower().IndexOf("company_logo.1")!=-1)
                                {
                                    continue;
                                }

                                
                                if (field.Type.IsImage || field.Type.IsMap)
                                {
                                    if (info != null)
                                    {
                                        // Slots without a redirector tag name are dropped instead
                                        // of stored.
                                        if(!string.IsNullOrEmpty(info.RedirectorPath.TagName))
                                        slots.Add(info);
                                    }


                                    info = new ImageSlotInfo();
                                    info.Label = string.Empty;
                                    info.MetaDataTags = new List<MappedTagInfo>();
                                    info.RedirectorPath.TagName = field.TagName;
                                    info.RedirectorPath.Flags = (uint)field.Flags;
                                    info.RedirectorPath.Format = (uint)field.Format;
                                    GetInfoLabel(slots, field, info, commandLine, imageCount);
                                    imageCount++;
                                }
                                // Text fields that come before the first graphic field of a
                                // subsection are ignored, because info is still null.
                                if (field.Type.IsAnyText && info != null)
                                {
                                    info.MetaDataTags.Add( new MappedTagInfo
                                    {
                                        TagName = field.TagName,
                                        Flags = (uint)field.Flags,
                                        Format = (uint)field.Format
                                    });
                                }
                            }


                            if(info != null && !string.IsNullOrEmpty(info.RedirectorPath.TagName))
                            slots.Add(info);

                        }
                    }
                }
            }

            return slots;
        }



        /// <summary>
        /// Acts only on image or map fields and sets PageIndex, Label and RedirectorValue. The
        /// company logo tag gets a fixed label. A tag name already used by an earlier slot copies
        /// that slot's label. Otherwise the label is the command-line argument reached by counting
        /// past the distinct earlier tags.
        /// </summary>
        void GetInfoLabel(List<ImageSlotInfo> slots, FieldEle field, ImageSlotInfo info, ICommandLine commandLine, int imageCount)
        {
            
            if (field.Type.IsImage || field.Type.IsMap)
            {
                info.PageIndex = field.PageIndex;
                // Holds distinct earlier tag names in first-seen order; only their count is used
                // below.
                var earlierTags = new List<string>();
                
                if (field.TagName.ToUpper() == @"\SECURITY\COMPANYINFO\COMPANY_LOGO.1")
                {
                    info.Label = info.RedirectorValue = "COMPANY_LOGO_1"; return;
                }

                foreach (var t in slots)
                {
                    if (t.RedirectorPath.TagName == field.TagName)
                    {
                        info.Label = t.Label;
                        info.RedirectorValue = t.RedirectorValue;
                        return;
                    }
                    else
                    {
                        if (-1 == earlierTags.IndexOf(t.RedirectorPath.TagName))
                            earlierTags.Add(t.RedirectorPath.TagName);
                    }
                }

                // argIndex moves past one argument for each earlier distinct tag plus this one. It also
                // skips "%PRIMARY%" and "COMPANY_LOGO_1" entries. Only on the first pass does it
                // skip leading form-level arguments.
                int argIndex = 0;
                // Worked example with arguments "F,%PRIMARY%,A,B". The first slot steps to index
                // 1, skips %PRIMARY% to 2 and gets "A". The second slot advances once more to 3
                // and gets "B". The third slot reaches 4, runs past the arguments and gets
                // "F%NUM%_PHOTO_3".
                for (int i = 0; i < earlierTags.Count + 1; i++)
                {
                    // Extra skips apply only on the first pass, and only when argument 1 is not
                    // %PRIMARY%. With "F,F%NUM%,A", argument 1 ends with %NUM%, so argIndex
                    // becomes 1, then 2 after the increment, and the label is "A".
                    if (i == 0 && commandLine.Count >= 2 && commandLine[1].ToUpper() != "%PRIMARY%")//警示:如果模板内变量为%PRIMARY%
                    {
                        if (commandLine.Count >= 3 && commandLine[2].ToUpper() != "%PRIMARY%")
                        {
                            if (commandLine[0] == commandLine[1])
                            {
                                argIndex++;
                            }
                            else if (commandLine[1].ToUpper().EndsWith("%NUM%"))
                            {
                                argIndex++;
                            }
                            else if (commandLine[1].ToUpper().Contains("PAGE"))
                            {
                                argIndex++;
                            }
                        }
                        else if (commandLine.Count >= 4)
                        {
                            {
                                // A logo in argument 3 pushes the first photo argument to index 4,
                                // otherwise it is index 3. Example: with 5 arguments and a logo at
                                // index 3, argIndex becomes 3 here, then 4 after the increment below.
                                int firstPhotoArg = commandLine[3].ToUpper() == "COMPANY_LOGO_1" || commandLine[3].ToUpper() == "ATIV_LOGO" ? 4 : 3;
                                // If the computed photo index is past the end, argIndex stays 0
                                // and the normal increment alone applies.
                                if (firstPhotoArg < commandLine.Count)
                                    argIndex = firstPhotoArg - 1;
                            }
                        }
                    }

                    argIndex++;
                    // argIndex + 1 <= Count is the bounds check; it is equivalent to argIndex <
                    // Count.
                    if (argIndex + 1 <= commandLine.Count && commandLine[argIndex].ToUpper() == "%PRIMARY%")
                    {
                        argIndex++;
                    }

                    // Checked after the %PRIMARY% skip, so the sequence "%PRIMARY%,COMPANY_LOGO_1"
                    // is skipped as a pair.
                    if (argIndex + 1 <= commandLine.Count && commandLine[argIndex].ToUpper() == "COMPANY_LOGO_1")
                    {
                        argIndex++;
                    }
                }
                string label;
                // When the arguments run out, the label is argument 0 followed by "%NUM%_PHOTO_n",
                // where n is the number of distinct earlier tags plus one.
                if (argIndex >= commandLine.Count)
                    label = commandLine[0] + string.Format("%NUM%_PHOTO_{0}", earlierTags.Count + 1);
                else
                    label = commandLine[argIndex];
                info.Label = info.RedirectorValue = label;
            }
        }

        /// <summary>
        /// A field counts as graphic when it is either an image or a map.
        /// </summary>
        bool IsValidGraphicField(FieldEle field)
        {
            return field.Type.IsImage || field.Type.IsMap;
        }

    }

    #endregion

    #region TagExtensions -----------------------------------------------

    /// <summary>
    /// Derives group paths from backslash-separated tag names.
    /// </summary>
    static class TagExtensions
    {
        public static string GetTabBasePath(this FieldEle field)
        {
            return GetTagBasePath(field.TagName);
        }


        /// <summary>
        /// Returns everything before the last backslash, and empty for a null or empty name or one
        /// without a backslash. Example: "\DATA\PHOTO1\CAPTION" gives "\DATA\PHOTO1". A top-level
        /// "\NAME" gives "" because the backslash is at index 0.
        /// </summary>
        public static string GetTagBasePath(this string tagname)
        {
            if(string.IsNullOrEmpty(tagname))
            {
                return string.Empty;
            }

            int last = tagname.LastIndexOf('\\');
            
            //security companyinfo.company_name... remove the last column ;

            if(-1 == last)
            {
                return string.Empty;
            }
            return tagname.Substring(0, last);
        }



    }

    #endregion

}

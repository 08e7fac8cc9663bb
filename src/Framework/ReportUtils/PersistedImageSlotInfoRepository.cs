/*
 * Builds, once in the constructor, an in-memory list of image layouts for the forms named in the
 * manifest, then answers lookups against it by form id. Each form definition is fetched through
 * the forms client and passed to ProcessForm, which derives slots from the form's image and map
 * fields via BuildImageSlots and keeps the layout only when at least one slot results. Forms that
 * fail to download or process are dropped without an error, so a lookup for them returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NORLETEC.Framework.Forms;
using NORLETEC.Framework.Forms.Sky;
using NORLETEC.Framework.ReportUtils.Models;
using NORLETEC.Framework.SOA;
using NORLETEC.Framework.Tags;

namespace NORLETEC.Framework.ReportUtils
{
    /// <summary> Obtains information about the image slots based on the form/Sky file.  </summary>
    [Obsolete("This class is obsolete and should not be needed or used.")]
    internal class PersistedImageSlotInfoRepository : IImageSlotInfoRepository
    {
        public IFormsServiceRestClient FormsClient { get; set; }

        public IFormsManifest FormsManifest { get; set; }

        public IList<ImageLayoutInfo> Infos { get; set; }

        public PersistedImageSlotInfoRepository(IFormsServiceRestClient formsClient, IFormsManifest formsManifest)
        {
            FormsClient = formsClient;
            FormsManifest = formsManifest;

            Infos = new List<ImageLayoutInfo>();
            foreach (var formName in formsManifest.FormNames)
            {
                // GetFormPeekInfo turns any exception into null, so one unreachable form does not
                // stop the rest from loading.
                var formDef = GetFormPeekInfo(formName);
                if (formDef == null) continue;
                ProcessForm(formDef);
            }
        }

        public ImageLayoutInfo GetLayoutInfo(string formId)
        {
            // Ordinal and case-insensitive; the first match wins, and null comes back when none
            // match.
            return Infos.FirstOrDefault(p => string.Compare(formId, p.FormId, StringComparison.OrdinalIgnoreCase) == 0);
        }

        private void ProcessForm(FormDefinition formDefinition)
        {
            // Any exception while building the layout is swallowed, and that form is left out of
            // Infos.
            try
            {
                var imageInfo = new ImageLayoutInfo
                {
                    FormId = formDefinition.Info.FormId,
                    CommandLine = formDefinition.Info.DesignCommandLine,
                    IsReplicatable = formDefinition.Info.IsReplicated,
                    ImageSlots = BuildImageSlots(formDefinition)
                };

                // These three ids are marked replicatable whatever their definition info says.
                if (string.Compare("bpoemap", formDefinition.Info.FormId, StringComparison.CurrentCultureIgnoreCase) == 0
                    || string.Compare("bpoeimage", formDefinition.Info.FormId, StringComparison.CurrentCultureIgnoreCase) == 0
                    || string.Compare("bpopht3", formDefinition.Info.FormId, StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    imageInfo.IsReplicatable = true;
                }

                if (imageInfo.ImageSlots.Count > 0)
                {
                    Infos.Add(imageInfo);
                }
            }
            catch (Exception)
            {
            }
        }

        private List<ImageSlotInfo> BuildImageSlots(FormDefinition formDefinition)
        {
            var imgSlots = new List<ImageSlotInfo>();
            if (!formDefinition.AllFields.Any(f => f.Type.IsImage || f.Type.IsMap))
            {
                return imgSlots;
            }

            var commandLine = new CommandLine();
            commandLine.Parse(formDefinition.Info.DesignCommandLine);

            var imageCounter = 1;//skip the first cmdLine param.  ARC always treats the first cmdLine param as unusable.

            ImageSlotInfo currentImageSlot = null;

            foreach (var field in formDefinition.AllFields)
            {
                // A substring test on the lowercased name; clearing currentImageSlot keeps the
                // following text fields off the previous image.
                if (-1 != field.TagName.ToLower().IndexOf("company_logo.1"))
                {
                    //assumes the logo shows up on worksheet forms but is not used
                    //skip it so the preview for the next image doesn't end up listing the Company_Logo tag as part of its location.
                    currentImageSlot = null;
                    continue;
                }

                if (IsValidGraphicField(field))
                {
                    currentImageSlot = new ImageSlotInfo
                    {
                        Label = string.Empty,
                        MetaDataTags = new List<MappedTagInfo>(),
                    };
                    currentImageSlot.RedirectorPath.TagName = field.TagName;
                    currentImageSlot.RedirectorPath.Flags = (uint)field.Flags;
                    currentImageSlot.RedirectorPath.Format = (uint)field.Format;

                    // Images read the entry one past the counter. With four entries the first
                    // image gets entry 2, the second gets entry 3, and a third falls back to the
                    // last entry, 3.
                    if (field.Type.IsImage)
                    {
                        if (imageCounter + 1 < commandLine.Count)
                        {
                            currentImageSlot.Label = currentImageSlot.RedirectorValue = commandLine[imageCounter + 1];
                        }
                        else
                        {
                            currentImageSlot.Label = currentImageSlot.RedirectorValue = commandLine[commandLine.Count - 1];
                        }
                    }
                    else if (field.Type.IsMap)
                    {
                        // Maps always use entry 1 and keep an empty label, yet still advance
                        // imageCounter, so a map uses up an image position.
                        currentImageSlot.RedirectorValue = commandLine[1];
                    }

                    // A slot with an empty tag name is not added but stays current, so text fields
                    // after it are collected into a slot that is discarded.
                    if (!string.IsNullOrEmpty(currentImageSlot.RedirectorPath.TagName))
                    {
                        imgSlots.Add(currentImageSlot);
                    }
                    imageCounter++;
                }

                // Text fields that follow a graphic field, up to the next graphic field or logo,
                // become its metadata tags in field order.
                if (currentImageSlot != null && field.Type.IsAnyText)
                {
                    currentImageSlot.MetaDataTags.Add(new MappedTagInfo
                    {
                        TagName = field.TagName,
                        Flags = (uint)field.Flags,
                        Format = (uint)field.Format
                    });
                }
            }

            return imgSlots;
        }

        private bool IsValidGraphicField(FieldEle field)
        {
            return field.Type.IsImage || field.Type.IsMap;
        }

        private FormDefinition GetFormPeekInfo(string formName)
        {
            try
            {
                return FormsClient.GetFormDefinition(formName);
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}

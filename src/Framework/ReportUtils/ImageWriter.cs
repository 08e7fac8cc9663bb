/*
 * Writes image insert records into a report file: for each image it writes a redirector tag, the
 * picture as a JPEG stream and its metadata tags. Write looks up each layout record's image layout
 * and passes a per-image Context through WriteImage. WriteImage finds the slot first, then calls
 * WriteRedirector, WriteImageData and WriteMetaData in that order. Tag paths come from BuildPath
 * or, for replicatable layouts, from BuildReplicatedPath, which picks a pack entry by the record's
 * position and lets special-case strategies rename tags. Problems are gathered as Error objects
 * and returned instead of thrown.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NORLETEC.Framework.FileSystem;
using NORLETEC.Framework.ReportUtils.Models;

namespace NORLETEC.Framework.ReportUtils
{
	internal class ImageWriter : IImageWriter
	{
        public IImageSlotInfoGenerator ImageSlotInfoGenerator { get; private set; }
        public IReportFile ReportFile { get; private set; }
        public ImageWriter(IImageSlotInfoGenerator imageSlotInfoGenerator, IReportFile reportFile)
        {
            this.ImageSlotInfoGenerator = imageSlotInfoGenerator;
            this.ReportFile = reportFile;
            // SpecialCaseReplicatedFormTags tries strategies in list order and the first that
            // accepts a context handles it; only the photo page strategy is registered.
            _strategies = new List<SpecialCaseStrategy>(new[] { new PhotoPageStrategy() });
        }

        /// <summary>
        /// Errors from all layout records are joined into one list, so one failing record does not
        /// stop the others.
        /// </summary>
        public IEnumerable<Error> Write(IEnumerable<LayoutInsertRecord> records)
        {
            List<Error> errors = new List<Error>();

            foreach (var layoutRecord in records)
            {
                errors.AddRange(Write(layoutRecord));
            }

            return errors;
        }

        public IEnumerable<Error> Write(LayoutInsertRecord layoutRecord)
        {
            List<Error> errors = new List<Error>();
            try
            {
                // A null layout ends this record with a single error, and none of its images are
                // written.
                var layoutInfo = ImageSlotInfoGenerator.GetImageLayoutInfo(layoutRecord.LayoutId, layoutRecord.Position);
                if (layoutInfo == null)
                {
                    errors.Add(new Error { Description = string.Format("Unable to find Image Layout Info for layoutId: '{0}'", layoutRecord.LayoutId) });
                    return errors;
                }
                foreach (var imageRecord in layoutRecord.Records)
                {
                    var context = new Context { LayoutInfo = layoutInfo, LayoutRecord = layoutRecord, ImageRecord = imageRecord };
                    // Replicatable layouts occur more than once in the pack, so their paths come
                    // from the pack entry at the record's position rather than from the first
                    // match.
                    if (layoutInfo.IsReplicatable)
                        WriteImage(BuildReplicatedPath, context);
                    else
                        WriteImage(BuildPath, context);
                    errors.AddRange(context.Errors);
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as an out-of-range index in a lookup, becomes an Error
                // carrying the exception, and the images of this record not yet written are
                // skipped.
                errors.Add(new Error { Description = string.Format("Unhandled expetion attempting to write image insert record. '{0}'", ex.Message), Exception = ex });
            }

            return errors;
        }

        private void WriteImage(BuildPathProc buildPathProc, Context ctx)
        {
            // ImageRecord.Position indexes the layout's slot list directly.
            ctx.SlotInfo = ctx.LayoutInfo.ImageSlots[ctx.ImageRecord.Position];
            if (ctx.SlotInfo == null)
            {
                ctx.Errors.Add(new Error { Description = string.Format("Unable to find slot info for : '{0}', '{1}'", ctx.LayoutInfo.FormId, ctx.ImageRecord.Position) });
                return;
            }

            // Order matters: WriteRedirector may swap ctx.SlotInfo for a copy holding a pack
            // storage name, and WriteImageData then uses that name for the image folder.
            WriteRedirector(buildPathProc, ctx);
            WriteImageData(ctx);
            WriteMetaData(buildPathProc, ctx);
        }

        private void WriteRedirector(BuildPathProc buildPathProc, Context ctx)
		{
			var path = buildPathProc(ctx, ctx.SlotInfo.RedirectorPath.TagName);
		    try
		    {
		        var entries = ReportFile.DefaultConfigIniFile.PakEntryList.Where(p => 0 == String.Compare(p.Moniker, ctx.LayoutInfo.FormId, StringComparison.CurrentCultureIgnoreCase));
		        // Pack entries for this form are taken in pack order and LayoutRecord.Position
		        // picks among them, so position 1 is the second matching entry.
		        var entry = entries.ToArray()[ctx.LayoutRecord.Position];
		        // Only a slot whose redirector value holds %NUM% but not MAP, in a layout with
		        // more than one slot, takes a storage name from the command line.
		        if (entry != null &&
		            ctx.SlotInfo.RedirectorValue.Contains("%NUM%") &&
		            !ctx.SlotInfo.RedirectorValue.Contains("MAP") &&
		            (1 < ctx.LayoutInfo.ImageSlots.Count))
		        {
		            // Special case for %NUM% used as a replaceable both in the file path
		            // and in the file contents of a do-over redirector.
		            string storageName = entry.CommandLineText.Split(',')[ctx.ImageRecord.Position + 1];
		            // The field used is ImageRecord.Position + 1 of the comma-split command line,
		            // so image 1 of "F,A,B,C" gives "B"; an empty field leaves the slot as it was.
		            if (!string.IsNullOrEmpty(storageName))
		            {
		                // A copy takes the new value, so the layout info's own slot keeps %NUM% for
		                // later records that use the same layout info.
		                ctx.SlotInfo = new ImageSlotInfo { Label = ctx.SlotInfo.Label, RedirectorPath = ctx.SlotInfo.RedirectorPath, RedirectorValue = storageName.Trim(), MetaDataTags = ctx.SlotInfo.MetaDataTags, PageIndex = ctx.SlotInfo.PageIndex };
		            }
		        }
		    }
		    catch (Exception){}

			// Any exception in the lookup above leaves the slot unchanged. %NUM% in the tag data
			// becomes the one-based layout position, so "PIC%NUM%" at position 0 is written as
			// "PIC1".
			var tag = new TagInfo{ DataStream = new NORLETECCompoundStream 
					{ 
						Name="\\DATA\\" + path,
						TagData = ctx.SlotInfo.RedirectorValue.ReplaceNum(ctx.LayoutRecord.Position + 1),
						Flags=(ushort)ctx.SlotInfo.RedirectorPath.Flags,
						Format=(ushort)ctx.SlotInfo.RedirectorPath.Format
					}
			};
			ReportFile.WriteTagInfo(path, tag, TagOptions.TagStream);
		}

        private void WriteImageData(Context ctx)
		{
			// Uses the same one-based numbering: value "PIC%NUM%" at layout position 0 gives
			// \IMAGES\PIC1\IMAGE.
			var filename = string.Format(@"\IMAGES\{0}\IMAGE",ctx.SlotInfo.RedirectorValue).ReplaceNum(ctx.LayoutRecord.Position + 1);

			using (MemoryStream stream = new MemoryStream())
			{
				// The bitmap is re-encoded as JPEG whatever its source format.
				ctx.ImageRecord.Data.Save(stream, ImageFormat.Jpeg);
				var buffer = stream.ToArray();
				var compoundStream = new NORLETECCompoundStream(filename, buffer);
				ReportFile.WriteStream(compoundStream);
			}
		}

		private void WriteMetaData(BuildPathProc buildPathProc, Context ctx)
		{
            // Without metadata, only the redirector tag and the image are written.
            if (ctx.ImageRecord.MetaData == null) return;

            for (int index = 0; index < ctx.ImageRecord.MetaData.Count; index++)
            {
                // Values beyond the slot's tag count are dropped, and tags beyond the value count
                // stay unwritten.
                if (index >= ctx.SlotInfo.MetaDataTags.Count)
                    return;

                var path = buildPathProc(ctx, ctx.SlotInfo.MetaDataTags[index].TagName);

                var tag = new TagInfo
                {
                    DataStream = new NORLETECCompoundStream
                    {
                        Name = "\\DATA\\" + path,
                        TagData = ctx.ImageRecord.MetaData[index],
                        Flags = (ushort)ctx.SlotInfo.MetaDataTags[index].Flags,
                        Format = (ushort)ctx.SlotInfo.MetaDataTags[index].Format
                    }
                };
                ReportFile.WriteTagInfo(path, tag, TagOptions.TagStream);
            }
		}

        private string BuildReplicatedPath(Context ctx, string redirectorPath)
        {
            var entries = ReportFile.DefaultConfigIniFile.PakEntryList.Where(p => 0 == String.Compare(p.Moniker, ctx.LayoutInfo.FormId, StringComparison.CurrentCultureIgnoreCase));
			// Picks the pack entry at LayoutRecord.Position among those with this form id; with
			// too few entries the index throws and Write records it as an error.
			var entry = entries.ToArray()[ctx.LayoutRecord.Position];


            // Strategies run after the @n and %NUM% substitution, so they see the finished path.
            return SpecialCaseReplicatedFormTags(ctx, BuildPathCommon(ctx, entry, redirectorPath));
        }

        private string BuildPath(Context ctx, string redirectorPath)
		{
			// Non-replicatable forms use the first matching pack entry; the result is null when
			// there is none, and BuildPathCommon reports that.
			var entry = ReportFile.DefaultConfigIniFile.PakEntryList.FirstOrDefault(p => 0 == String.Compare(p.Moniker, ctx.LayoutInfo.FormId, StringComparison.CurrentCultureIgnoreCase));

			return BuildPathCommon(ctx, entry, redirectorPath);
		}

	    private string BuildPathCommon(Context ctx, IPakEntry entry, string path)
	    {
            // Without an entry the path comes back untouched and the write still goes ahead with
            // it.
            if (entry == null)
            {
                ctx.Errors.Add(new Error { Description = string.Format("Unable to find entry in pack for form: '{0}'", ctx.LayoutInfo.FormId) });
                return path;
            }

            // Each @ followed by one digit n is replaced with field n-1 of the comma-split command
            // line, so "T@2" with "A,B,C" becomes "TB".
            Regex rx = new Regex(@"\@\d");
            var match = rx.Match(path);
            while (match.Success)
            {
                int argNumber;
                int.TryParse(match.Value.Substring(1), out argNumber);
                path = path.Replace(match.Value, entry.CommandLineText.Split(',')[argNumber - 1]);
                match = rx.Match(path); // Don't forget to match again
            }

            // Replace the image index.
			path = path.ReplaceNum(ctx.LayoutRecord.Position + 1);

	        return path;
	    }

	    private string SpecialCaseReplicatedFormTags(Context ctx, string path)
	    {
	        foreach (var strategy in _strategies)
	        {
                if (strategy.CanHandle(ctx))
                    return strategy.Handle(ctx, path);
	        }

	        return path;
	    }

        private IList<SpecialCaseStrategy> _strategies;

	    /// <summary>
	    /// Per-image state shared by the write steps: WriteImage sets SlotInfo, WriteRedirector may
	    /// replace it, and Errors collects problems for Write to return.
	    /// </summary>
	    private class Context
		{
            public Context()
            {
                Errors = new List<Error>();
            }

			public LayoutInsertRecord LayoutRecord { get; set; }
			public ImageLayoutInfo LayoutInfo { get; set; }
			public ImageSlotInfo SlotInfo { get; set; }
			public ImageInsertRecord ImageRecord { get; set; }
            public List<Error> Errors { get; set; }
		}

        /// <summary>
        /// The signature shared by BuildPath and BuildReplicatedPath, so the write steps need not
        /// know which one applies.
        /// </summary>
        private delegate string BuildPathProc(Context ctx, string path);

        private abstract class SpecialCaseStrategy
        {
            public abstract bool CanHandle(Context ctx);
            public abstract string Handle(Context ctx, string path);
        }

        private class PhotoPageStrategy : SpecialCaseStrategy
        {
            private string[] SupportedForms = new[] { "BPOPHT3", "BPOEMAP", "PHT3", "PHT3L", "PHT4", "PHT4L", "EHMAP" };
            public override bool CanHandle(Context ctx)
            {

                // Applies only to the listed form ids, compared without regard to case.
                return SupportedForms.Contains(ctx.LayoutInfo.FormId, StringComparer.CurrentCultureIgnoreCase);
            }

            public override string Handle(Context ctx, string path)
            {
                // Layout position 1 moves image slots 0 to 2 from suffixes .1 to .3 onto .4 to .6,
                // and position 2 onto .7 to .9. For example, position 2 with image 1 turns
                // _TITLE.2 into _TITLE.8. Other positions and images keep the path.
                if (1 == ctx.LayoutRecord.Position)
                {
                    switch (ctx.ImageRecord.Position)
                    {
                        case 0:
                            path = path.Replace("_TITLE.1", "_TITLE.4");
                            return path.Replace("_LINE.1", "_LINE.4");

                        case 1:
                            path = path.Replace("_TITLE.2", "_TITLE.5");
                            return path.Replace("_LINE.2", "_LINE.5");

                        case 2:
                            path = path.Replace("_TITLE.3", "_TITLE.6");
                            return path.Replace("_LINE.3", "_LINE.6");
                    }
                }
                else if (2 == ctx.LayoutRecord.Position)
                {
                    switch (ctx.ImageRecord.Position)
                    {
                        case 0:
                            path = path.Replace("_TITLE.1", "_TITLE.7");
                            return path.Replace("_LINE.1", "_LINE.7");

                        case 1:
                            path = path.Replace("_TITLE.2", "_TITLE.8");
                            return path.Replace("_LINE.2", "_LINE.8");

                        case 2:
                            path = path.Replace("_TITLE.3", "_TITLE.9");
                            return path.Replace("_LINE.3", "_LINE.9");
                    }
                }
                return path;
            }
        }
    }

    internal static class ReplaceableExtensions
	{
		/// <summary>
		/// Replaces every %NUM%, upper case only, using invariant-culture digits.
		/// </summary>
		public static string ReplaceNum(this string data, int value)
		{
			return data.Replace("%NUM%", value.ToString(CultureInfo.InvariantCulture));
		}
	}
}

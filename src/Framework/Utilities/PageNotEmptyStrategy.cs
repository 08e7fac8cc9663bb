/*
 * Decides whether report pages and forms have content, so empty ones can be identified.
 * FormEmptyService walks an ordered list of strategies, writes the page and its number into a
 * shared Context, and lets the first strategy whose CanHandle accepts the page answer through
 * IsNotEmpty; a page no strategy claims counts as not empty. Strategies read report data only
 * through IReportDocument, whose Supports flags tell the image strategies which lookup to call,
 * and NorletecDocumentPageNotEmptyStrategyReportDocument adapts an INorletecDocument to it.
 */
using System.Collections.Generic;
using System.Linq;
using NORLETEC.Framework.Forms.Sky;
using NORLETEC.Framework.ReportUtils;

namespace NORLETEC.Framework.Utilities
{
   
    /// <summary>
    /// Subclasses pair CanHandle, a claim on a page, with IsNotEmpty, which FormEmptyService calls
    /// only after CanHandle accepted that page.
    /// </summary>
    abstract class PageNotEmptyStrategy
    {
        /// <summary>
        /// Mutable bag handed to every strategy; FormEmptyService overwrites PageDef and PageNumber
        /// on each call, so one instance is reused across pages. The image strategies here compute
        /// positions themselves instead of reading ImagePosition.
        /// </summary>
        public class Context
        {
            public string SkyFormId { get; set; }
            public PageDefinition PageDef { get; set; }
            public IReportDocument Document { get; set; }
            public int PageNumber { get; set; }
            public int ImagePosition { get; set; }
        }
        
        /// <summary>
        /// The two Supports flags choose between HasRedirectedImageData or SketchExists and
        /// HasImageByPosition; strategies test them before calling, since an implementation may not
        /// support the by-position lookup.
        /// </summary>
        public interface IReportDocument
        {
            bool HasTagData(string tagname);
            string MainForm { get; }
            bool HasRedirectedImageData(FieldEle field);
            bool SketchExists(FieldEle field);
            bool SupportsHasRedirectedImageData { get; }
            
            bool SupportsHasImageByPosition { get; }
            bool HasImageByPosition(string skyFormId, int pageNumber, int imagePosition);
        }

        /// <summary>
        /// Form IDs, compared ignoring case, that SingleFieldNotEmptyStrategy treats as having
        /// content whatever their tags hold.
        /// </summary>
        private readonly IList<string> neverEmptyForms = new List<string> { "SLAIRSS_14" };
        public abstract bool CanHandle( Context ctx );

        public abstract bool IsNotEmpty( Context ctx );

        protected bool FormIsNeverEmpty( Context ctx )
        {
            string formId = ctx.PageDef.Parent.Info.FormId;
            return neverEmptyForms.Any(
                f => 0 == string.Compare( formId, f, System.StringComparison.OrdinalIgnoreCase )
                );
        }

        /// <summary>
        /// Any exception from the lookup is swallowed and the tag counts as having data, so a
        /// failed check keeps the page rather than dropping it.
        /// </summary>
        protected bool TagHasData( IReportDocument doc, string tagname )
        {
            try
            {
                return doc.HasTagData( tagname );
            }
            catch (System.Exception)
            {
            }
            return true;
        }
    }

    /// <summary>
    /// Redirected image lookup is reported as supported, so image strategies call
    /// HasRedirectedImageData or SketchExists and never reach HasImageByPosition, which throws.
    /// </summary>
    class NorletecDocumentPageNotEmptyStrategyReportDocument : PageNotEmptyStrategy.IReportDocument
    {
        public INorletecDocument NorletecDocument { get; private set; }
        public NorletecDocumentPageNotEmptyStrategyReportDocument(INorletecDocument norletecDocument)
        {
            NorletecDocument = norletecDocument;
        }
        public string MainForm
        {
            get { return NorletecDocument.MainForm; }
        }

        public bool HasTagData(string tagname)
        {
            return NorletecDocument.HasTagData(tagname);
        }

        public bool HasRedirectedImageData(FieldEle field)
        {
             return NorletecDocument.HasRedirectedImageData(field);
        }

        public bool SketchExists(FieldEle field)
        {
            return NorletecDocument.SketchExists(field);
        }

        public bool SupportsHasRedirectedImageData
        {
            get { return true; }
        }

        public bool SupportsHasImageByPosition
        {
            get { return false; }
        }

        public bool HasImageByPosition(string formId, int pageNumber, int imagePosition)
        {
            throw new System.NotSupportedException();
        }
    }

    class FormEmptyService
    {
        /// <summary>
        /// Order decides which strategy answers, since the first whose CanHandle returns true wins.
        /// A non-replicated page with one image field is taken by
        /// NoneReplicatedImagePageNotEmptyStrategy before SingleFieldNotEmptyStrategy sees it, and
        /// SKETCH forms always go to the sketch strategy.
        /// </summary>
        private readonly IList<PageNotEmptyStrategy> _pageNotEmptyStrategies = new List<PageNotEmptyStrategy>
        { 
            new SketchPageNotEmptyStrategy(),
            new ReplicatedImagePageNotEmptyStrategy(), //LoudBam! Probably not used, currently only used by 1004mc, deprecate? 1004mc special case no longer used.
            new NoneReplicatedImagePageNotEmptyStrategy(),
            new SingleFieldNotEmptyStrategy(),
            new DimensionListPageNotEmptyStrategy(),
            new SalesComparablesNotEmptyStrategy(),
            new RentalComparablesNotEmptyStrategy(),
            new ListingComparablesNotEmptyStrategy(),
            new LoTPageNotEmptyStrategy(),
            new InvoicePageNotEmptyStrategy(),
            new _1004MCPageNotEmptyStrategy(),
        };

        public bool IsPageNotEmpty( PageNotEmptyStrategy.Context context, PageDefinition pageDef, int pageNumber )
        {
            // Stops at the first strategy that claims the page and returns its IsNotEmpty result
            // without consulting the rest.
            foreach ( var strategy in _pageNotEmptyStrategies )
            {
                // Written into the caller's context object, so after the call it holds this page
                // and number.
                context.PageDef = pageDef;
                context.PageNumber = pageNumber;
                if ( strategy.CanHandle( context ) )
                    return strategy.IsNotEmpty( context );
            }
            // No strategy claimed the page, so it is kept as not empty.
            return true;
        }

        public bool IsNotFormEmpty(PageNotEmptyStrategy.Context context, FormDefinition formDef )
        {
            return !IsFormEmpty( context, formDef );
        }

        public bool IsFormEmpty(PageNotEmptyStrategy.Context context, FormDefinition formDef)
        {
            // Pages are numbered by zero-based index here. The first non-empty page ends the loop
            // with false; a form is empty only if every page is judged empty, and a form with no
            // pages counts as empty.
            for( var i = 0; i < formDef.Pages.Count; i++ )
            {
                if ( IsPageNotEmpty( context, formDef.Pages[ i ], i ) )
                    return false;
            }
            return true;
        }
    }

    abstract class ImagePageNotEmptyStrategy : PageNotEmptyStrategy
    {
        protected bool HasImage(PageNotEmptyStrategy.Context ctx, FieldEle field)
        {
            int pageNumber = ctx.PageNumber;
            // Position of this field among the page's graphic fields, matched ignoring case, or -1
            // if it is not among them; only the by-position lookup uses it.
            int imagePos =
                ctx.PageDef.Fields.Where(f => f.Type.IsAnyGraphic).ToList().FindIndex(f => 0 == string.Compare(field.TagName, f.TagName, System.StringComparison.InvariantCultureIgnoreCase));
            // The redirected lookup takes precedence; with neither lookup supported the image
            // counts as missing.
            if (ctx.Document.SupportsHasRedirectedImageData)
                return ctx.Document.HasRedirectedImageData(field);
            if (ctx.Document.SupportsHasImageByPosition)
                return ctx.Document.HasImageByPosition(ctx.SkyFormId, pageNumber, imagePos );
            return false;
        }
    }

    class ReplicatedImagePageNotEmptyStrategy : ImagePageNotEmptyStrategy
    {
        public override bool CanHandle( Context ctx )
        {
            // Claims only pages of replicated forms that hold at least one image or map field.
            if ( false == ctx.PageDef.Parent.Info.IsReplicated )
                return false;
            return ctx.PageDef.Fields.Any( FieldQualifies );
        }

        public override bool IsNotEmpty( Context ctx )
        {
            // Not empty if any image or map field has an image; fields of other types are ignored.
            return
               ctx.PageDef.Fields.Where( FieldQualifies )
                   .Any( field => HasImage( ctx, field ) );
        }

        private bool FieldQualifies(FieldEle field)
        {
            return field.Type.IsImage || field.Type.IsMap;
        }
    }

    class NoneReplicatedImagePageNotEmptyStrategy : ImagePageNotEmptyStrategy
    {
        public override bool CanHandle(Context ctx)
        {
            // Pages of replicated forms, of the TOC form, or with any addendum field are left to
            // later strategies.
            if ( ctx.PageDef.Parent.Info.IsReplicated )
                return false;
            if ( string.Compare( "TOC", ctx.PageDef.Parent.Info.FormId, System.StringComparison.OrdinalIgnoreCase ) == 0)
                return false;
            if (ctx.PageDef.Fields.Any(f=>f.Type.IsAnyAddendum))
                return false;
            return ctx.PageDef.Fields.Any( FieldQualifies );
        }

        public override bool IsNotEmpty(Context ctx)
        {
            return
               ctx.PageDef.Fields.Where( FieldQualifies )
                   .Any( field => HasImage( ctx, field ) );
        }

        private bool FieldQualifies(FieldEle field)
        {
            // Fields whose tag names contain COMPANY_LOGO, AMC_LOGO or LOGO_FILE don't qualify, so
            // a page whose only images are logos is not claimed here and neither they nor it
            // decide emptiness.
            if (field.Type.IsImage || field.Type.IsMap)
            {
                bool isCompanyLogo = (-1 != field.TagName.IndexOf("COMPANY_LOGO", System.StringComparison.OrdinalIgnoreCase));
                bool isAmcLogo = (-1 != field.TagName.IndexOf("AMC_LOGO", System.StringComparison.OrdinalIgnoreCase));
                bool isLogoFile = (-1 != field.TagName.IndexOf("LOGO_FILE", System.StringComparison.OrdinalIgnoreCase));
                if (!isCompanyLogo && !isAmcLogo && !isLogoFile)
                    return true;
            }
            return false;
        }
    }

    // For DLS PrintBasement the sketch field data points to the filename of the jpeg in the report's data folder.
    class SketchPageNotEmptyStrategy : PageNotEmptyStrategy
    {
        public override bool CanHandle(Context ctx)
        {
            // Matches the SKETCH form ID with a culture-sensitive case-insensitive comparison,
            // unlike the ordinal comparisons elsewhere.
            return 0 == string.Compare( "SKETCH", ctx.PageDef.Parent.Info.FormId, System.StringComparison.CurrentCultureIgnoreCase );
        }

        public override bool IsNotEmpty(Context ctx)
        {
            // A sketch page without a sketch field is empty; only the first sketch field is
            // checked.
            var sketchField = ctx.PageDef.Fields.FirstOrDefault( f => f.Type.IsSketch );
            if ( sketchField == null )
                return false;
            int pageNumber = ctx.PageNumber;
            int imagePos =
                ctx.PageDef.Fields.Where( f => f.Type.IsAnyGraphic ).ToList().FindIndex( f => 0 == string.Compare( sketchField.TagName, f.TagName, System.StringComparison.InvariantCultureIgnoreCase ) );
            // Uses SketchExists rather than HasRedirectedImageData when the redirected lookup is
            // supported.
            if (ctx.Document.SupportsHasRedirectedImageData)
                return ctx.Document.SketchExists(sketchField);
            if (ctx.Document.SupportsHasImageByPosition)
                return ctx.Document.HasImageByPosition(ctx.SkyFormId, pageNumber, imagePos);
            return false;
        }
    }

    class SingleFieldNotEmptyStrategy : PageNotEmptyStrategy
    {
        public override bool CanHandle(Context ctx)
        {
            // Claims any page with exactly one field that no earlier strategy took.
            return 1 == ctx.PageDef.Fields.Count;
        }

        public override bool IsNotEmpty(Context ctx)
        {
            if ( FormIsNeverEmpty( ctx ) )
                return true;
            // With one field this is that field's HasTagData result; exceptions here are not
            // caught, unlike in TagHasData.
            return
               ctx.PageDef.Fields.Any( field => ctx.Document.HasTagData( field.TagName ) );
        }
    }

    // Comparable are rows on an appraisal form that are used to describe and compare
    // comparable properties to a subject property in order to report market value.
    // If an appraiser used only 3 comparables then the other comparables could be left
    // blank. When the merge puts reports together and wants to consolidate forms
    // where appropriate it can reduce the number of forms/pages because of these blanks.
    abstract class ComparablesNotEmptyStrategy : PageNotEmptyStrategy
    {
        // The first non-empty comparable can then be used to determine what type of comparable form we are dealing with.
        protected abstract System.Text.RegularExpressions.Regex AddressRegex { get; }
        // In order to get the above field you need to pass in the components of the tag name that you should be looking for:
        //  next comparable -> COMP_ADDRESS_1.{1} 
        //  comp 1          -> COMP_ADDRESS_2.{1} 
        //  comp 2          -> COMP_ADDRESS_3.{1} 
        // Using this logic ensures that you pick up the datatag that represents the first non-empty comparable. The form index will either point at the {main} form or a replicated form.
        protected abstract string AddressTagTempl { get; } // = "^{0}\\COMP_ADDRESS_{1}$"
        // Then to check to see if the comments are filled in, you need to know:
        // The line value will come from: y = ([compToBeUsed] / 3)+1
        protected abstract string CommentTagTempl { get; } // = "^{0}\\COMMENTS_{1}$";
                
        /// <summary>
        /// Claims any page with a field whose tag name matches AddressRegex.
        /// </summary>
        public override bool CanHandle(Context ctx)
        {            
            var compAddrField = ctx.PageDef.Fields.FirstOrDefault(f => AddressRegex.Match(f.TagName).Success);
            return null != compAddrField;
        }

        public override bool IsNotEmpty(Context ctx)
        {
            var compAddrField = ctx.PageDef.Fields.FirstOrDefault(f => AddressRegex.Match(f.TagName).Success);
            if ( null != compAddrField )            
            {
                var match = AddressRegex.Match( compAddrField.TagName );
                // AddressRegex must define a named group compnum holding digits, or int.Parse
                // throws.
                var compNum = int.Parse( match.Groups[ "compnum" ].Value );
                // The page holding the first comparable always counts as not empty.
                if ( 1 == compNum )
                    return true;
                // Tags are qualified by the document's main form ID unless the page itself belongs
                // to a main form.
                string formId = ctx.Document.MainForm;
                if ( ctx.PageDef.Parent.Info.IsMain )
                    formId = ctx.PageDef.Parent.Info.FormId;
                var comparableLine = ( compNum / 3 ) + 1;

                var compAddrTag = string.Format( AddressTagTempl, formId, compNum );
                var compAddrTag1 = string.Format( AddressTagTempl, formId, ( compNum + 1 ) );
                var compAddrTag2 = string.Format( AddressTagTempl, formId, ( compNum + 2 ) );
                var compCommentTag = string.Format( CommentTagTempl, formId, comparableLine );

                var compAddrTagHasData = TagHasData( ctx.Document, compAddrTag );
                var compAddrTag1HasData = TagHasData( ctx.Document, compAddrTag1 );
                var compAddrTag2HasData = TagHasData( ctx.Document, compAddrTag2 );
                var compCommentTagHasData = TagHasData( ctx.Document, compCommentTag);

                var pageIsNotEmpty = ( compAddrTagHasData || compAddrTag1HasData || compAddrTag2HasData || compCommentTagHasData);
                return pageIsNotEmpty;
            }
            // Reached only if no field matches, which CanHandle rules out for pages routed here by
            // FormEmptyService.
            return true;
        }
    }
}

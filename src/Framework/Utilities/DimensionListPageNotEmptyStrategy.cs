/*
 * Decides emptiness for pages of dimension-list forms, those whose parent form ID is DIM or DIML,
 * ignoring case. Only page number 1 is tested, against a total tag chosen by form ID, and every
 * other page counts as not empty.
 */
using System;

namespace NORLETEC.Framework.Utilities
{
    class DimensionListPageNotEmptyStrategy : PageNotEmptyStrategy
    {
        private static readonly StringComparison _comparer = StringComparison.OrdinalIgnoreCase;

        public override bool CanHandle(Context ctx)
        {
            bool isDimensionList = string.Compare( ctx.PageDef.Parent.Info.FormId, "DIM", _comparer ) == 0
                || 0 == string.Compare( ctx.PageDef.Parent.Info.FormId, "DIML", _comparer );
            return isDimensionList;
        }

        public override bool IsNotEmpty(Context ctx)
        {
            bool pageIsNotEmpty = true;
            // Under FormEmptyService.IsFormEmpty, which passes zero-based indexes, this is the
            // form's second page. TagHasData reports true if the lookup throws.
            if ( 1 == ctx.PageNumber )
            {
                if ( string.Compare( ctx.PageDef.Parent.Info.FormId, "DIM", _comparer ) == 0 )
                    pageIsNotEmpty = TagHasData( ctx.Document, "DIM\\DIML_TOTAL.54" );
                if ( string.Compare( ctx.PageDef.Parent.Info.FormId, "DIML", _comparer ) == 0 )
                    pageIsNotEmpty = TagHasData( ctx.Document, "DIM\\DIML_TOTAL.37" );
            }
            return pageIsNotEmpty;
        }
    }
}

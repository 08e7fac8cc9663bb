/*
 * Maps each UAD combined field to a path built from its parsed tag name.
 */
using NORLETEC.Framework.Tags;
using System.Collections.Generic;
using System.Linq;

namespace NORLETEC.Framework.Forms.Sky
{
    internal static class UadFieldEleExtensions
    {
        public static IDictionary<FieldEle, string> UadPaths(this IEnumerable<FieldEle> fields)
        {
            var results = new Dictionary<FieldEle, string>();
            foreach (var field in fields.Where((f) => f.Type.IsUADCombined))
            {
                var tagNameDescriptor = new TagNameDescriptor(field.TagName);
                // FormName F, GroupName G and TagName T give F\UAD\G\T; the same field appearing
                // twice makes Add throw.
                results.Add(field, string.Format(@"{0}\UAD\{1}\{2}", tagNameDescriptor.FormName, tagNameDescriptor.GroupName, tagNameDescriptor.TagName));
            }
            return results;
        }
    }
}

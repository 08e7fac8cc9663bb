/*
 * Writes, into an INI-style file, the full path of each listed report field that a given form
 * actually contains. WriteTags walks the fixed TagList templates in order and hands each one to
 * WriteValue. WriteValue cuts the template down to its last path segment and searches every
 * section of the form for a tag with exactly that name. On a match it writes the template, with
 * the upper-cased form name put in place of {0}, under the next numeric key of the "tags" section.
 * TagCounter supplies those keys, and Save runs once after the whole list.
 */
using System.Collections.Generic;
using System.Linq;
using NORLETEC.Framework.NorletecXml.Models;
using NORLETEC.Framework.FileSystem;

namespace NORLETEC.Framework.NorletecXml
{
    /// <summary>
    /// Takes its constructor, the three-argument WriteValue and Save from IniFile; this class only
    /// decides which entries go into the "tags" section and in what order.
    /// </summary>
    internal class NorletecXmlTagList : IniFile
    {
        /// <summary>
        /// Next key for the "tags" section. The constructor sets it to 1 and it advances only when
        /// an entry is written, so keys run 1, 2, 3 with no gaps. WriteTags never resets it, so a
        /// second call on the same instance continues from where the first stopped unless the
        /// caller sets it back.
        /// </summary>
        public int TagCounter { get; set; }

        /// <summary>
        /// Templates of the form "{0}\FOLDER\FIELD.n". Only the part after the last backslash is
        /// matched against the form's tags, so the folder does not affect matching: a form holding
        /// GS_ADDRESS.1 gets all 16 GS_ADDRESS.1 entries written, SUBJECT plus COMP_SALES_1 to 15.
        /// Entries without a ".n" suffix, such as INCA_GROSS_RENT_MULT, match only a tag named
        /// without one. List order is key order, so inserting an entry renumbers every later match.
        /// </summary>
        public List<string> TagList = new List<string>
        {
            "{0}\\SUBJECT\\SUBJ_PROPERTY_ADDRESS.1",
            "{0}\\SUBJECT\\UNIT_NUMBER.1",
            "{0}\\SUBJECT\\CITY.1",
            "{0}\\SUBJECT\\COUNTY.1",
            "{0}\\SUBJECT\\STATE.1",
            "{0}\\SUBJECT\\ZIP_CODE.1",
            "{0}\\SUBJECT\\BORROWER_NAME.1",
            "{0}\\SUBJECT\\CURRENT_OWNER_NAME.1",
            "{0}\\SUBJECT\\SITE_AREA.1",
            "{0}\\SUBJECT\\ROOM_ABV_GRD_TOT_ROOMS.1",
            "{0}\\SUBJECT\\ROOM_ABV_GRD_TOT_BED.1",
            "{0}\\SUBJECT\\ROOM_ABV_GRD_TOT_BATH.1",
            "{0}\\SUBJECT\\ROOM_ABV_GRD_GLA_SQFT.1",
            "{0}\\SUBJECT\\ROOM_ABV_GRD_TOT_ROOMS.2",
            "{0}\\SUBJECT\\ROOM_ABV_GRD_TOT_BED.2",
            "{0}\\SUBJECT\\ROOM_ABV_GRD_TOT_BATH.2",
            "{0}\\SUBJECT\\ROOM_ABV_GRD_GLA_SQFT.2",
            "{0}\\SUBJECT\\ROOM_ABV_GRD_TOT_ROOMS.3",
            "{0}\\SUBJECT\\ROOM_ABV_GRD_TOT_BED.3",
            "{0}\\SUBJECT\\ROOM_ABV_GRD_TOT_BATH.3",
            "{0}\\SUBJECT\\ROOM_ABV_GRD_GLA_SQFT.3",
            "{0}\\SUBJECT\\ROOM_ABV_GRD_TOT_ROOMS.4",
            "{0}\\SUBJECT\\ROOM_ABV_GRD_TOT_BED.4",
            "{0}\\SUBJECT\\ROOM_ABV_GRD_TOT_BATH.4",
            "{0}\\SUBJECT\\ROOM_ABV_GRD_GLA_SQFT.4",
            "{0}\\SUBJECT\\ROOM_TOT_GBA.1",
            "{0}\\SUBJECT\\BSMT_AREA_SQFT.1",
            "{0}\\SUBJECT\\RNTS_ACTUAL_RENT.1",
            "{0}\\SUBJECT\\RNTS_TOTAL_ACTUAL_RENT.1",
            "{0}\\SUBJECT\\RNTS_EST_RENT.1",
            "{0}\\SUBJECT\\RNTS_TOTAL_EST_RENT.1",

            "{0}\\SUBJECT\\GS_ADDRESS.1",
            "{0}\\COMP_SALES_1\\GS_ADDRESS.1",
            "{0}\\COMP_SALES_2\\GS_ADDRESS.1",
            "{0}\\COMP_SALES_3\\GS_ADDRESS.1",
            "{0}\\COMP_SALES_4\\GS_ADDRESS.1",
            "{0}\\COMP_SALES_5\\GS_ADDRESS.1",
            "{0}\\COMP_SALES_6\\GS_ADDRESS.1",
            "{0}\\COMP_SALES_7\\GS_ADDRESS.1",
            "{0}\\COMP_SALES_8\\GS_ADDRESS.1",
            "{0}\\COMP_SALES_9\\GS_ADDRESS.1",
            "{0}\\COMP_SALES_10\\GS_ADDRESS.1",
            "{0}\\COMP_SALES_11\\GS_ADDRESS.1",
            "{0}\\COMP_SALES_12\\GS_ADDRESS.1",
            "{0}\\COMP_SALES_13\\GS_ADDRESS.1",
            "{0}\\COMP_SALES_14\\GS_ADDRESS.1",
            "{0}\\COMP_SALES_15\\GS_ADDRESS.1",
            "{0}\\SUBJECT\\GS_ADDRESS.2",
            "{0}\\COMP_SALES_1\\GS_ADDRESS.2",
            "{0}\\COMP_SALES_2\\GS_ADDRESS.2",
            "{0}\\COMP_SALES_3\\GS_ADDRESS.2",
            "{0}\\COMP_SALES_4\\GS_ADDRESS.2",
            "{0}\\COMP_SALES_5\\GS_ADDRESS.2",
            "{0}\\COMP_SALES_6\\GS_ADDRESS.2",
            "{0}\\COMP_SALES_7\\GS_ADDRESS.2",
            "{0}\\COMP_SALES_8\\GS_ADDRESS.2",
            "{0}\\COMP_SALES_9\\GS_ADDRESS.2",
            "{0}\\COMP_SALES_10\\GS_ADDRESS.2",
            "{0}\\COMP_SALES_11\\GS_ADDRESS.2",
            "{0}\\COMP_SALES_12\\GS_ADDRESS.2",
            "{0}\\COMP_SALES_13\\GS_ADDRESS.2",
            "{0}\\COMP_SALES_14\\GS_ADDRESS.2",
            "{0}\\COMP_SALES_15\\GS_ADDRESS.2",
            "{0}\\SUBJECT\\GS_DATE_TIME_O_SALE.1",
            "{0}\\COMP_SALES_1\\GS_DATE_TIME_O_SALE.1",
            "{0}\\COMP_SALES_2\\GS_DATE_TIME_O_SALE.1",
            "{0}\\COMP_SALES_3\\GS_DATE_TIME_O_SALE.1",
            "{0}\\COMP_SALES_4\\GS_DATE_TIME_O_SALE.1",
            "{0}\\COMP_SALES_5\\GS_DATE_TIME_O_SALE.1",
            "{0}\\COMP_SALES_6\\GS_DATE_TIME_O_SALE.1",
            "{0}\\COMP_SALES_7\\GS_DATE_TIME_O_SALE.1",
            "{0}\\COMP_SALES_8\\GS_DATE_TIME_O_SALE.1",
            "{0}\\COMP_SALES_9\\GS_DATE_TIME_O_SALE.1",
            "{0}\\COMP_SALES_10\\GS_DATE_TIME_O_SALE.1",
            "{0}\\COMP_SALES_11\\GS_DATE_TIME_O_SALE.1",
            "{0}\\COMP_SALES_12\\GS_DATE_TIME_O_SALE.1",
            "{0}\\COMP_SALES_13\\GS_DATE_TIME_O_SALE.1",
            "{0}\\COMP_SALES_14\\GS_DATE_TIME_O_SALE.1",
            "{0}\\COMP_SALES_15\\GS_DATE_TIME_O_SALE.1",
            "{0}\\SUBJECT\\GS_SALE_PRICE.1",
            "{0}\\COMP_SALES_1\\GS_SALE_PRICE.1",
            "{0}\\COMP_SALES_2\\GS_SALE_PRICE.1",
            "{0}\\COMP_SALES_3\\GS_SALE_PRICE.1",
            "{0}\\COMP_SALES_4\\GS_SALE_PRICE.1",
            "{0}\\COMP_SALES_5\\GS_SALE_PRICE.1",
            "{0}\\COMP_SALES_6\\GS_SALE_PRICE.1",
            "{0}\\COMP_SALES_7\\GS_SALE_PRICE.1",
            "{0}\\COMP_SALES_8\\GS_SALE_PRICE.1",
            "{0}\\COMP_SALES_9\\GS_SALE_PRICE.1",
            "{0}\\COMP_SALES_10\\GS_SALE_PRICE.1",
            "{0}\\COMP_SALES_11\\GS_SALE_PRICE.1",
            "{0}\\COMP_SALES_12\\GS_SALE_PRICE.1",
            "{0}\\COMP_SALES_13\\GS_SALE_PRICE.1",
            "{0}\\COMP_SALES_14\\GS_SALE_PRICE.1",
            "{0}\\COMP_SALES_15\\GS_SALE_PRICE.1",
            "{0}\\COMP_SALES_1\\GS_ADJ_SALES_PRICE.1",
            "{0}\\COMP_SALES_2\\GS_ADJ_SALES_PRICE.1",
            "{0}\\COMP_SALES_3\\GS_ADJ_SALES_PRICE.1",
            "{0}\\COMP_SALES_4\\GS_ADJ_SALES_PRICE.1",
            "{0}\\COMP_SALES_5\\GS_ADJ_SALES_PRICE.1",
            "{0}\\COMP_SALES_6\\GS_ADJ_SALES_PRICE.1",
            "{0}\\COMP_SALES_7\\GS_ADJ_SALES_PRICE.1",
            "{0}\\COMP_SALES_8\\GS_ADJ_SALES_PRICE.1",
            "{0}\\COMP_SALES_9\\GS_ADJ_SALES_PRICE.1",
            "{0}\\COMP_SALES_10\\GS_ADJ_SALES_PRICE.1",
            "{0}\\COMP_SALES_11\\GS_ADJ_SALES_PRICE.1",
            "{0}\\COMP_SALES_12\\GS_ADJ_SALES_PRICE.1",
            "{0}\\COMP_SALES_13\\GS_ADJ_SALES_PRICE.1",
            "{0}\\COMP_SALES_14\\GS_ADJ_SALES_PRICE.1",
            "{0}\\COMP_SALES_15\\GS_ADJ_SALES_PRICE.1",
            "{0}\\SUBJECT\\INCA_TOTL_GRSS_EST_RENT.1",
            "{0}\\SUBJECT\\INCA_EST_MO_MKT_RENT",
            "{0}\\SUBJECT\\INCA_GROSS_RENT_MULT",
            "{0}\\SUBJECT\\AS_OF_DATE.1",
            "{0}\\SUBJECT\\ESTIMATED_MARKET_VALUE.1",
            "{0}\\SUBJECT\\GL_ADDRESS.1",
            "{0}\\COMP_LIST_1\\GL_ADDRESS.1",
            "{0}\\COMP_LIST_2\\GL_ADDRESS.1",
            "{0}\\COMP_LIST_3\\GL_ADDRESS.1",
            "{0}\\COMP_LIST_4\\GL_ADDRESS.1",
            "{0}\\COMP_LIST_5\\GL_ADDRESS.1",
            "{0}\\COMP_LIST_6\\GL_ADDRESS.1",
            "{0}\\COMP_LIST_7\\GL_ADDRESS.1",
            "{0}\\COMP_LIST_8\\GL_ADDRESS.1",
            "{0}\\COMP_LIST_9\\GL_ADDRESS.1",
            "{0}\\SUBJECT\\GL_ADDRESS.2",
            "{0}\\COMP_LIST_1\\GL_ADDRESS.2",
            "{0}\\COMP_LIST_2\\GL_ADDRESS.2",
            "{0}\\COMP_LIST_3\\GL_ADDRESS.2",
            "{0}\\COMP_LIST_4\\GL_ADDRESS.2",
            "{0}\\COMP_LIST_5\\GL_ADDRESS.2",
            "{0}\\COMP_LIST_6\\GL_ADDRESS.2",
            "{0}\\COMP_LIST_7\\GL_ADDRESS.2",
            "{0}\\COMP_LIST_8\\GL_ADDRESS.2",
            "{0}\\COMP_LIST_9\\GL_ADDRESS.2",
            "{0}\\SUBJECT\\GL_CURRENT_LIST_PRICE.1",
            "{0}\\COMP_LIST_1\\GL_CURRENT_LIST_PRICE.1",
            "{0}\\COMP_LIST_2\\GL_CURRENT_LIST_PRICE.1",
            "{0}\\COMP_LIST_3\\GL_CURRENT_LIST_PRICE.1",
            "{0}\\COMP_LIST_4\\GL_CURRENT_LIST_PRICE.1",
            "{0}\\COMP_LIST_5\\GL_CURRENT_LIST_PRICE.1",
            "{0}\\COMP_LIST_6\\GL_CURRENT_LIST_PRICE.1",
            "{0}\\COMP_LIST_7\\GL_CURRENT_LIST_PRICE.1",
            "{0}\\COMP_LIST_8\\GL_CURRENT_LIST_PRICE.1",
            "{0}\\COMP_LIST_9\\GL_CURRENT_LIST_PRICE.1",
            "{0}\\SUBJECT\\GL_DAYS_ON_MARKET.1",
            "{0}\\COMP_LIST_1\\GL_DAYS_ON_MARKET.1",
            "{0}\\COMP_LIST_2\\GL_DAYS_ON_MARKET.1",
            "{0}\\COMP_LIST_3\\GL_DAYS_ON_MARKET.1",
            "{0}\\COMP_LIST_4\\GL_DAYS_ON_MARKET.1",
            "{0}\\COMP_LIST_5\\GL_DAYS_ON_MARKET.1",
            "{0}\\COMP_LIST_6\\GL_DAYS_ON_MARKET.1",
            "{0}\\COMP_LIST_7\\GL_DAYS_ON_MARKET.1",
            "{0}\\COMP_LIST_8\\GL_DAYS_ON_MARKET.1",
            "{0}\\COMP_LIST_9\\GL_DAYS_ON_MARKET.1",

            "{0}\\SUBJECT\\GR_ADDRESS.1",
            "{0}\\COMP_RENT_1\\GR_ADDRESS.1",
            "{0}\\COMP_RENT_2\\GR_ADDRESS.1",
            "{0}\\COMP_RENT_3\\GR_ADDRESS.1",
            "{0}\\COMP_RENT_4\\GR_ADDRESS.1",
            "{0}\\COMP_RENT_5\\GR_ADDRESS.1",
            "{0}\\COMP_RENT_6\\GR_ADDRESS.1",
            "{0}\\COMP_RENT_7\\GR_ADDRESS.1",
            "{0}\\COMP_RENT_8\\GR_ADDRESS.1",
            "{0}\\COMP_RENT_9\\GR_ADDRESS.1",
            "{0}\\SUBJECT\\GR_ADDRESS.2",
            "{0}\\COMP_RENT_1\\GR_ADDRESS.2",
            "{0}\\COMP_RENT_2\\GR_ADDRESS.2",
            "{0}\\COMP_RENT_3\\GR_ADDRESS.2",
            "{0}\\COMP_RENT_4\\GR_ADDRESS.2",
            "{0}\\COMP_RENT_5\\GR_ADDRESS.2",
            "{0}\\COMP_RENT_6\\GR_ADDRESS.2",
            "{0}\\COMP_RENT_7\\GR_ADDRESS.2",
            "{0}\\COMP_RENT_8\\GR_ADDRESS.2",
            "{0}\\COMP_RENT_9\\GR_ADDRESS.2",
            "{0}\\SUBJECT\\GR_ADJUSTED_MO_RENT.2",
            "{0}\\COMP_RENT_1\\GR_ADJUSTED_MO_RENT.2",
            "{0}\\COMP_RENT_2\\GR_ADJUSTED_MO_RENT.2",
            "{0}\\COMP_RENT_3\\GR_ADJUSTED_MO_RENT.2",
            "{0}\\COMP_RENT_4\\GR_ADJUSTED_MO_RENT.2",
            "{0}\\COMP_RENT_5\\GR_ADJUSTED_MO_RENT.2",
            "{0}\\COMP_RENT_6\\GR_ADJUSTED_MO_RENT.2",
            "{0}\\COMP_RENT_7\\GR_ADJUSTED_MO_RENT.2",
            "{0}\\COMP_RENT_8\\GR_ADJUSTED_MO_RENT.2",
            "{0}\\COMP_RENT_9\\GR_ADJUSTED_MO_RENT.2",
            "{0}\\COMP_RENT_1\\GR_GBA_SQFT.1",
            "{0}\\COMP_RENT_2\\GR_GBA_SQFT.1",
            "{0}\\COMP_RENT_3\\GR_GBA_SQFT.1",
            "{0}\\COMP_RENT_4\\GR_GBA_SQFT.1",
            "{0}\\COMP_RENT_5\\GR_GBA_SQFT.1",
            "{0}\\COMP_RENT_6\\GR_GBA_SQFT.1",
            "{0}\\COMP_RENT_7\\GR_GBA_SQFT.1",
            "{0}\\COMP_RENT_8\\GR_GBA_SQFT.1",
            "{0}\\COMP_RENT_9\\GR_GBA_SQFT.1",
            "{0}\\COMP_RENT_1\\GR_MONTHLY_RENT.1",
            "{0}\\COMP_RENT_2\\GR_MONTHLY_RENT.1",
            "{0}\\COMP_RENT_3\\GR_MONTHLY_RENT.1",
            "{0}\\COMP_RENT_4\\GR_MONTHLY_RENT.1",
            "{0}\\COMP_RENT_5\\GR_MONTHLY_RENT.1",
            "{0}\\COMP_RENT_6\\GR_MONTHLY_RENT.1",
            "{0}\\COMP_RENT_7\\GR_MONTHLY_RENT.1",
            "{0}\\COMP_RENT_8\\GR_MONTHLY_RENT.1",
            "{0}\\COMP_RENT_9\\GR_MONTHLY_RENT.1"
        };

        /// <summary>
        /// Passes the report file and INI path straight to IniFile and starts the counter at 1, so
        /// the first written entry gets key "1".
        /// </summary>
        public NorletecXmlTagList(IReportFile reportFile, string iniFilePath) : base(reportFile, iniFilePath)
        {
            TagCounter = 1;
        }

        /// <summary>
        /// Writes every TagList entry whose field the form contains and then calls Save once.
        /// Templates for fields the form lacks write nothing, so a form with no matching tags still
        /// reaches Save with no new entries.
        /// </summary>
        public void WriteTags(NorletecXmlFormElement form)
        {
            foreach (var tag in TagList)
            {
                // Calls the two-argument overload below for each template; the loop order here
                // fixes which key each matching entry receives.
                WriteValue(tag, form);
            }

            Save();
        }

        /// <summary>
        /// Writes one template if the form contains its field. Example: with form.Name "abc", tag
        /// "{0}\COMP_SALES_3\GS_SALE_PRICE.1" and TagCounter 5, shortTag is "GS_SALE_PRICE.1". If
        /// any section holds a tag of that name, key "5" in section "tags" gets
        /// "ABC\COMP_SALES_3\GS_SALE_PRICE.1" and TagCounter becomes 6.
        /// </summary>
        public void WriteValue(string tag, NorletecXmlFormElement form)
        {
            // Keeps the text after the last backslash. A template with no backslash gets -1 from
            // LastIndexOf, so adding 1 yields 0 and the whole string is used.
            var shortTag = tag.Substring(tag.LastIndexOf("\\", System.StringComparison.InvariantCulture) + 1);
            bool tagExisted = false;
            // Checks sections one by one; a single match in any of them is enough for the template
            // to be written.
            foreach (var s in form.Sections)
            {
                // The name comparison is exact and case-sensitive. A section with no tags makes
                // All return true, so it is skipped like one without the name.
                if (s.Tags.All(t => t.Name != shortTag)) continue;
                // Stops searching at the first section that has the tag, since further matches
                // would not change the outcome.
                tagExisted = true;
                break;
            }
            // The post-increment uses the current counter as the key and then advances it, and
            // only on a match. ToUpper follows the current culture. form.Name is read only on this
            // path, so it is never touched for templates that do not match.
            if (tagExisted)
                WriteValue("tags", TagCounter++.ToString(), string.Format(tag, form.Name.ToUpper()));
        }
    }
}

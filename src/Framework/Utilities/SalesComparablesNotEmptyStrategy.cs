using System.Text.RegularExpressions;

namespace NORLETEC.Framework.Utilities
{
    class SalesComparablesNotEmptyStrategy : ComparablesNotEmptyStrategy
    {
        protected override Regex AddressRegex
        {
            // The capture group compnum is read by the base class. Names are matched
            // case-sensitively, in uppercase only.
            get { return new Regex(@"^(?<mainform>[A-Z0-9_]*)\\SC_COMP_ADDRESS_(?<compnum>[0-9]{1,2})$"); }
        }

        protected override string AddressTagTempl
        {
            // Filled with the form id and the comparable number to build the address tag names
            // checked in the base class.
            get { return @"^{0}\\SC_COMP_ADDRESS_{1}$"; }
        }

        protected override string CommentTagTempl
        {
            get
            {
                return @"^{0}\\COMMENTS_{1}$";
            }
        }

    }
}

/*
 * Declares the Sky language and field-group enumerations, plus an internal grouping of form
 * drawing functions in the Forms namespace.
 */
using NORLETEC.Framework.Forms;

namespace NORLETEC.Framework.Forms.Sky {
    public enum Language {
        English,
        French
    }

     public enum FieldGroupType {
        None = 0,
        /// <summary>
        /// Later members count on from 1, so RadioCheckbox is 2 and CheckboxXbox is 7.
        /// </summary>
        Checkbox = 1,
        RadioCheckbox,
        CircleCheckbox,
        CheckboxAppraiser,
        CheckboxSupervisor,
        CheckboxReviewer,
        CheckboxXbox
    }
}

namespace NORLETEC.Framework.Forms {

    internal enum FunctionGroup {
        None = -1,
        DrawBanner = 0,
        DrawHLines,
        DrawVLines,
        DrawText,
        DrawCheckBoxes,
        DrawMisc,
        DrawHeader,
        DrawFooter,
        DrawFields
    }
}

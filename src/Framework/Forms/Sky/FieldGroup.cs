/*
 * Holds a copied list of fields forming one group and derives the group's read-only state and kind
 * from the first field alone; an empty group makes both properties throw, since First is called on
 * the list.
 */
using System.Collections.Generic;
using System.Linq;


namespace NORLETEC.Framework.Forms.Sky
{
    public class FieldGroup
    {
        List<FieldEle> _fields;
        public FieldGroup(IEnumerable<FieldEle> fields)
        {
            // Copies the input, so later changes to the caller's collection do not reach the
            // group.
            _fields = new List<FieldEle>(fields);
        }
        public IEnumerable<FieldEle> Fields { get { return _fields; } }
        public bool ReadOnly
        {
            get
            {
                FieldFlags flags = Fields.First().Flags;
                // Mask test: true when the first field's flags contain every bit of one of these
                // three readonly middle flags.
                return (FieldFlags.RadioCheckboxReadonlyMiddle == (FieldFlags.RadioCheckboxReadonlyMiddle & flags)
                    || FieldFlags.CircleCheckboxReadonlyMiddle == (FieldFlags.CircleCheckboxReadonlyMiddle & flags)
                    || FieldFlags.CheckboxXboxReadonlyMiddle == (FieldFlags.CheckboxXboxReadonlyMiddle & flags));
                
            }
        }
        public FieldGroupType GroupType
        {
            get
            {
                // Checks run in this order and the first match wins; a field in none of the listed
                // families gives None.
                FieldEle field = Fields.First();
                if (field.Type.IsRadioCheckBox)
                    return FieldGroupType.RadioCheckbox;
                if (field.Type.IsStandardCheckBox)
                    return FieldGroupType.Checkbox;
                if (field.Type.IsCircleCheckBox)
                    return FieldGroupType.CircleCheckbox;
                if (field.Type.IsAppaiserCheckBox)
                    return FieldGroupType.CheckboxAppraiser;
                if (field.Type.IsSupervisorCheckBox)
                    return FieldGroupType.CheckboxSupervisor;
                if (field.Type.IsReviewerCheckBox)
                    return FieldGroupType.CheckboxReviewer;
                if (field.Type.IsXboxCheckBox)
                    return FieldGroupType.CheckboxXbox;
                return FieldGroupType.None;
            }
        }
    }
}

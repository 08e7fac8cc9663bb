/*
 * Models one form field whose behaviour is driven by two packed numbers. RawFlags, read as a
 * FieldFlags value, says what kind of field it is, and RawFormat, read as a FieldFormat value,
 * says how its value is laid out. Two helper objects, FieldType and FieldFormatting, are created
 * in the constructor and hold a back-reference to the field. Every query they answer therefore
 * reads the field's current flags, format, tag name or lines rather than a stored copy. The field
 * also carries its tag name, description, page, section and field indexes, and the rectangles of
 * its lines.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using NORLETEC.Framework.Extensions;
using NORLETEC.Framework.Tags;

namespace NORLETEC.Framework.Forms.Sky
{
    [System.Diagnostics.DebuggerDisplay("{Flags} - {Attributes}")]
    public class FieldEle : Element
    {
        /// <summary>
        /// Answers kind-of-field questions by testing the parent's Flags on each read; most
        /// checkbox and group tests compare Flags for exact equality, so a value with any extra bit
        /// set matches none of them.
        /// </summary>
        public class FieldType
        {
            FieldEle Parent { get; set; }
            public FieldType(FieldEle parent)
            {
                Parent = parent;
            }
            public bool IsAddendum
            {
                get { return Parent.Flags.IsAddendum(); }
            }
            public bool IsBeginningAddendum
            {
                get { return Parent.Flags.IsAddendumBeginning(); }
            }
            public bool IsEndingAddendum
            {
                get { return Parent.Flags.IsAddendumEnding(); }
            }
            public bool IsText
            {
                // Both the editable and the readonly variant count.
                get { return Parent.Flags.IsText() || Parent.Flags.IsTextReadonly(); }
            }
            public bool IsNumeric
            {
                get { return Parent.Flags.IsNumeric() || Parent.Flags.IsNumericReadonly(); }
            }
            /// <summary>
            /// True when the tag name contains \COMPANY_LOGO.1 or \LOGO_FILE.1 anywhere, ignoring
            /// case under the current culture; TagName must be non-null, since IndexOf is called on
            /// it.
            /// </summary>
            public bool IsLogo
            {
                get { return -1 != Parent.TagName.IndexOf(@"\COMPANY_LOGO.1", System.StringComparison.CurrentCultureIgnoreCase) || !(-1 == Parent.TagName.IndexOf(@"\LOGO_FILE.1", System.StringComparison.CurrentCultureIgnoreCase)); }
            }
            public bool IsImage
            {
                // Logo fields are taken out here, so a logo with image flags reports IsImage false
                // but IsLogo true.
                get { return (Parent.Flags.IsImage() || Parent.Flags.IsImageReadonly()) && !IsLogo; }
            }
            public bool IsSignature
            {
                get { return Parent.Flags.IsSignature(); }
            }
            public bool IsSketch
            {
                get { return Parent.Flags.IsDrawing(); }
            }
            public bool IsMap
            {
                get { return Parent.Flags.IsMap() || Parent.Flags.IsMapReadonly(); }
            }
            public bool IsCompanyReadonlyLogo
            {
                get { return Parent.Flags.IsCompanyReadonlyLogo(); }
            }
            /// <summary>
            /// Each checkbox style has Start, Middle, End and Single variants; for the standard,
            /// Xbox, circle and radio styles there is also a readonly copy of each, and any of
            /// these counts.
            /// </summary>
            public bool IsStandardCheckBox
            {
                get { return Parent.Flags == FieldFlags.CheckboxMiddle || Parent.Flags == FieldFlags.CheckboxStart || Parent.Flags == FieldFlags.CheckboxEnd || Parent.Flags == FieldFlags.CheckboxSingle || Parent.Flags == FieldFlags.CheckboxReadonlyMiddle || Parent.Flags == FieldFlags.CheckboxReadonlyStart || Parent.Flags == FieldFlags.CheckboxReadonlyEnd || Parent.Flags == FieldFlags.CheckboxReadonlySingle; }
            }
            public bool IsXboxCheckBox
            {
                get { return Parent.Flags == FieldFlags.CheckboxXboxMiddle || Parent.Flags == FieldFlags.CheckboxXboxStart || Parent.Flags == FieldFlags.CheckboxXboxEnd || Parent.Flags == FieldFlags.CheckboxXboxSingle || Parent.Flags == FieldFlags.CheckboxXboxReadonlyMiddle || Parent.Flags == FieldFlags.CheckboxXboxReadonlyStart || Parent.Flags == FieldFlags.CheckboxXboxReadonlyEnd || Parent.Flags == FieldFlags.CheckboxXboxReadonlySingle; }
            }
            public bool IsCircleCheckBox
            {
                get { return Parent.Flags == FieldFlags.CircleCheckboxMiddle || Parent.Flags == FieldFlags.CircleCheckboxStart || Parent.Flags == FieldFlags.CircleCheckboxEnd || Parent.Flags == FieldFlags.CircleCheckboxSingle || Parent.Flags == FieldFlags.CircleCheckboxReadonlyMiddle || Parent.Flags == FieldFlags.CircleCheckboxReadonlyStart || Parent.Flags == FieldFlags.CircleCheckboxReadonlyEnd || Parent.Flags == FieldFlags.CircleCheckboxReadonlySingle; }
            }
            public bool IsRadioCheckBox
            {
                get { return Parent.Flags == FieldFlags.RadioCheckboxMiddle || Parent.Flags == FieldFlags.RadioCheckboxStart || Parent.Flags == FieldFlags.RadioCheckboxEnd || Parent.Flags == FieldFlags.RadioCheckboxSingle || Parent.Flags == FieldFlags.RadioCheckboxReadonlyMiddle || Parent.Flags == FieldFlags.RadioCheckboxReadonlyStart || Parent.Flags == FieldFlags.RadioCheckboxReadonlyEnd || Parent.Flags == FieldFlags.RadioCheckboxReadonlySingle; }
            }
            /// <summary>
            /// The appraiser, supervisor, reviewer and appraiser-signature checkbox families have
            /// only four variants each, with no readonly copies.
            /// </summary>
            public bool IsAppaiserCheckBox
            {
                get { return Parent.Flags == FieldFlags.CheckboxAppraiserMiddle || Parent.Flags == FieldFlags.CheckboxAppraiserStart || Parent.Flags == FieldFlags.CheckboxAppraiserEnd || Parent.Flags == FieldFlags.CheckboxAppraiserSingle; }
            }
            public bool IsSupervisorCheckBox
            {
                get { return Parent.Flags == FieldFlags.CheckboxSupervisorMiddle || Parent.Flags == FieldFlags.CheckboxSupervisorStart || Parent.Flags == FieldFlags.CheckboxSupervisorEnd || Parent.Flags == FieldFlags.CheckboxSupervisorSingle; }
            }
            public bool IsReviewerCheckBox
            {
                get { return Parent.Flags == FieldFlags.CheckboxReviewerMiddle || Parent.Flags == FieldFlags.CheckboxReviewerStart || Parent.Flags == FieldFlags.CheckboxReviewerEnd || Parent.Flags == FieldFlags.CheckboxReviewerSingle; }
            }
            public bool IsAppraiserSigCheckBox
            {
                get { return Parent.Flags == FieldFlags.AppraiserSigCheckboxMiddle || Parent.Flags == FieldFlags.AppraiserSigCheckboxStart || Parent.Flags == FieldFlags.AppraiserSigCheckboxEnd || Parent.Flags == FieldFlags.AppraiserSigCheckboxSingle; }
            }
            /// <summary>
            /// Only Start, Middle and End variants count as group members, so a Single checkbox
            /// gives false here.
            /// </summary>
            public bool IsGroupTag
            {
                get { return IsGroupStart || IsGroupMiddle || IsGroupEnd; }
            }
            /// <summary>
            /// Lists the start variants of the standard, readonly, radio, circle, appraiser,
            /// supervisor, reviewer and Xbox families; IsGroupMiddle and IsGroupEnd below list the
            /// matching middle and end variants of the same families.
            /// </summary>
            public bool IsGroupStart
            {
                get { return FieldFlags.CheckboxStart == Parent.Flags || FieldFlags.CheckboxReadonlyStart == Parent.Flags || FieldFlags.RadioCheckboxStart == Parent.Flags || FieldFlags.RadioCheckboxReadonlyStart == Parent.Flags || FieldFlags.CircleCheckboxStart == Parent.Flags || FieldFlags.CircleCheckboxReadonlyStart == Parent.Flags || FieldFlags.CheckboxAppraiserStart == Parent.Flags || FieldFlags.CheckboxSupervisorStart == Parent.Flags || FieldFlags.CheckboxReviewerStart == Parent.Flags || FieldFlags.CheckboxXboxStart == Parent.Flags || FieldFlags.CheckboxXboxReadonlyStart == Parent.Flags || FieldFlags.CheckboxAppraiserStart == Parent.Flags || FieldFlags.CheckboxSupervisorStart == Parent.Flags; }
            }
            public bool IsGroupMiddle
            {
                get { return FieldFlags.CheckboxMiddle == Parent.Flags || FieldFlags.CheckboxReadonlyMiddle == Parent.Flags || FieldFlags.RadioCheckboxMiddle == Parent.Flags || FieldFlags.RadioCheckboxReadonlyMiddle == Parent.Flags || FieldFlags.CircleCheckboxMiddle == Parent.Flags || FieldFlags.CircleCheckboxReadonlyMiddle == Parent.Flags || FieldFlags.CheckboxAppraiserMiddle == Parent.Flags || FieldFlags.CheckboxSupervisorMiddle == Parent.Flags || FieldFlags.CheckboxReviewerMiddle == Parent.Flags || FieldFlags.CheckboxXboxMiddle == Parent.Flags || FieldFlags.CheckboxXboxReadonlyMiddle == Parent.Flags || FieldFlags.CheckboxAppraiserMiddle == Parent.Flags || FieldFlags.CheckboxSupervisorMiddle == Parent.Flags; }
            }
            public bool IsGroupEnd
            {
                get { return FieldFlags.CheckboxEnd == Parent.Flags || FieldFlags.CheckboxReadonlyEnd == Parent.Flags || FieldFlags.RadioCheckboxEnd == Parent.Flags || FieldFlags.RadioCheckboxReadonlyEnd == Parent.Flags || FieldFlags.CircleCheckboxEnd == Parent.Flags || FieldFlags.CircleCheckboxReadonlyEnd == Parent.Flags || FieldFlags.CheckboxAppraiserEnd == Parent.Flags || FieldFlags.CheckboxSupervisorEnd == Parent.Flags || FieldFlags.CheckboxReviewerEnd == Parent.Flags || FieldFlags.CheckboxXboxEnd == Parent.Flags || FieldFlags.CheckboxXboxReadonlyEnd == Parent.Flags || FieldFlags.CheckboxAppraiserEnd == Parent.Flags || FieldFlags.CheckboxSupervisorEnd == Parent.Flags; }
            }
            /// <summary>
            /// Broad text test: besides plain and readonly text and numbers, it counts the three
            /// addendum kinds, the cost-approach, comparables, appraiser, supervisor and reviewer
            /// text flags, both UAD combined kinds, and table of contents.
            /// </summary>
            public bool IsAnyText
            {
                get { return Parent.Flags.IsText() || Parent.Flags.IsTextReadonly() || Parent.Flags.IsNumeric() || Parent.Flags.IsNumericReadonly() || Parent.Flags.IsAddendum() || Parent.Flags.IsAddendumBeginning() || Parent.Flags.IsAddendumEnding() || Parent.Flags == FieldFlags.NumericCostApproach || Parent.Flags == FieldFlags.NumericComparables || Parent.Flags == FieldFlags.TextAppraiser || Parent.Flags == FieldFlags.TextSupervisor || Parent.Flags == FieldFlags.TextReviewer || Parent.Flags.IsUADCombined() || Parent.Flags.IsUADCombinedAddendum() || Parent.Flags.IsTableOfContents(); }
            }
            /// <summary>
            /// Table of contents is counted here as well as in IsAnyText, so such a field reports
            /// true for both.
            /// </summary>
            public bool IsAnyGraphic
            {
                get { return Parent.Flags.IsImage() || Parent.Flags.IsImageReadonly() || Parent.Flags.IsDrawing() || Parent.Flags.IsDrawingReadonly() || Parent.Flags.IsMap() || Parent.Flags.IsMapReadonly() || Parent.Flags.IsSignature() || Parent.Flags.IsTableOfContents(); }
            }
            /// <summary>
            /// Splits text fields by how many line rectangles they have: exactly one is
            /// single-line, two or more is multi-line, and a text field with zero lines is neither.
            /// Lines must be set before either property is read.
            /// </summary>
            public bool IsAnyTextSingleLine
            {
                get { return IsAnyText && 1 == Parent.Lines.Count; }
            }
            public bool IsAnyTextMultiLine
            {
                get { return IsAnyText && Parent.Lines.Count > 1; }
            }
            public bool IsUADCombined
            {
                get { return Parent.Flags.IsUADCombined(); }
            }
            public bool IsUADCombinedAddendum
            {
                get { return Parent.Flags.IsUADCombinedAddendum(); }
            }
            /// <summary>
            /// UadPaths in UadFieldEleExtensions picks only IsUADCombined fields, not the addendum
            /// kind.
            /// </summary>
            public bool IsAnyUAD
            {
                get { return IsUADCombined || IsUADCombinedAddendum; }
            }

            /// <summary>
            /// Joins the three plain addendum kinds with the UAD combined addendum.
            /// </summary>
            public bool IsAnyAddendum
            {
                get { return IsAddendum || IsBeginningAddendum || IsEndingAddendum || IsUADCombinedAddendum; }
            }

            /// <summary>
            /// Only the two picklist flags match; PicklistOnly also counts as read-only in
            /// IsReadonly.
            /// </summary>
            public bool IsAnyPicklist
            {
                get
                {
                    return Parent.Flags == FieldFlags.PicklistOnly
                           || Parent.Flags == FieldFlags.PicklistChecklist;
                }
            }
        }

        /// <summary>
        /// Answers layout questions from the parent's format: justification and the Show* switches
        /// go through FieldFormat extension methods, while rounding and decimal places read the low
        /// four bits of RawFormat as one code.
        /// </summary>
        public class FieldFormatting
        {
            FieldEle Parent { get; set; }
            public FieldFormatting(FieldEle parent)
            {
                Parent = parent;
            }
            public bool IsLeftJustified
            {
                get { return Parent.Format.IsLeftJustified(); }
            }
            public bool IsRightJustified
            {
                get { return Parent.Format.IsRightJustified(); }
            }
            public bool IsCentered
            {
                get { return Parent.Format.IsCentered(); }
            }
            /// <summary>
            /// The low nibble holds a single code, so at most one rounding or decimals property is
            /// true at a time. For RawFormat 0x2A the nibble is 0xA, which is 10, and only
            /// RoundTo500 is true. Codes 1 to 4 pick decimal places and 9 to 11 pick rounding
            /// steps; 0 and the other codes set none of them.
            /// </summary>
            public bool RoundTo100
            {
                get { return 9 == (Parent.RawFormat & 0X00F); }
            }
            public bool RoundTo500
            {
                get { return 10 == (Parent.RawFormat & 0X00F); }
            }
            public bool RoundTo1000
            {
                get { return 11 == (Parent.RawFormat & 0X00F); }
            }
            public bool DecimalsToTenths
            {
                get { return 1 == (Parent.RawFormat & 0X00F); }
            }
            public bool DecimalsToHundredths
            {
                get { return 2 == (Parent.RawFormat & 0X00F); }
            }
            public bool DecimalsToThousandths
            {
                get { return 3 == (Parent.RawFormat & 0X00F); }
            }
            public bool DecimalsToTenThousandths
            {
                get { return 4 == (Parent.RawFormat & 0X00F); }
            }
            public bool ShowDollarSign
            {
                get { return Parent.Format.ShowDollarSign(); }
            }
            public bool ShowCommas
            {
                get { return Parent.Format.ShowCommas(); }
            }
            public bool ShowAbsoluteValue
            {
                get { return Parent.Format.ShowAbsoluteValue(); }
            }
            public bool ShowSign
            {
                get { return Parent.Format.ShowSign(); }
            }
            public bool ShowParens
            {
                get { return Parent.Format.ShowParens(); }
            }
            public bool ShowPercent
            {
                get { return Parent.Format.ShowPercent(); }
            }
        }

        /// <summary>
        /// Type and Formatting are built here with this instance as parent; they are marked
        /// IgnoreDataMember, so they are not written out with the field.
        /// </summary>
        public FieldEle()
        {
            Type = new FieldType(this);
            Formatting = new FieldFormatting(this);
        }
        /// <summary>
        /// Fixed label for this element kind, independent of the tag name.
        /// </summary>
        public override string Name
        {
            get { return "Field"; }
        }
        /// <summary>
        /// The tag name is what the debugger display shows after the flags.
        /// </summary>
        public override string Attributes
        {
            get { return TagName; }
        }
        /// <summary>
        /// Searched by IsLogo and compared by IsMatch; a null value makes IsLogo throw.
        /// </summary>
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Category("Field")]
        public string TagName { get; set; }

        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Category("Field")]
        public string Description { get; set; }

        /// <summary>
        /// Typed view of RawFlags by a plain cast, so it always reflects the current raw value and
        /// has no setter of its own; set RawFlags to change it.
        /// </summary>
        [System.ComponentModel.Category("Field")]
        [System.ComponentModel.ReadOnly(true)]
        public FieldFlags Flags
        {
            get { return (FieldFlags)RawFlags; }
        }
        /// <summary>
        /// Typed view of RawFormat by a plain cast; change RawFormat to change it.
        /// </summary>
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Category("Field")]
        public FieldFormat Format
        {
            get { return (FieldFormat)RawFormat; }
        }
        /// <summary>
        /// Stored raw values from which Flags and Format are cast; the properties above read them
        /// on every call.
        /// </summary>
        [System.ComponentModel.Category("Field")]
        [System.ComponentModel.ReadOnly(true)]
        public uint RawFlags { get; set; }
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Category("Field")]
        public uint RawFormat { get; set; }
        [System.ComponentModel.Category("Field")]
        [System.ComponentModel.ReadOnly(true)]
        public int PageIndex { get; set; }
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Category("Field")]
        public int SectionIndex { get; set; }
        [System.ComponentModel.Category("Field")]
        [System.ComponentModel.ReadOnly(true)]
        public int SubSectionIndex { get; set; }
        [System.ComponentModel.Category("Field")]
        [System.ComponentModel.ReadOnly(true)]
        public int FieldIndex { get; set; }

        /// <summary>
        /// One rectangle per line of the field. It is not created in the constructor, so it stays
        /// null until assigned, and IsAnyTextSingleLine and IsAnyTextMultiLine need it set.
        /// </summary>
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Category("Field")]
        public List<Rectangle> Lines { get; set; }

        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Category("Field")]
        [IgnoreDataMember]
        public FieldType Type { get; private set; }

        [System.ComponentModel.Category("Field")]
        [IgnoreDataMember]
        [System.ComponentModel.ReadOnly(true)]
        public FieldFormatting Formatting { get; private set; }

        /// <summary>
        /// Falls back to TagName when Description is null or empty, so callers get a label whenever
        /// either is present.
        /// </summary>
        [IgnoreDataMember]
        public string WorkableDescription
        {
            get
            {
                if (string.IsNullOrEmpty(Description))
                {
                    return TagName;
                }
                return Description;
            }
        }

        /// <summary>
        /// Ordinal, case-insensitive comparison: Form\Tag matches FORM\tag, and two null names
        /// compare equal.
        /// </summary>
        public bool IsMatch(string tagname)
        {
            return 0 == string.Compare(TagName, tagname, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Exact-equality list of the readonly text, number, image, drawing and checkbox variants,
        /// plus PicklistOnly and any flags the table-of-contents extension accepts.
        /// </summary>
        [System.ComponentModel.ReadOnly(true)]
        [IgnoreDataMember]
        [System.ComponentModel.Category("Field")]
        public bool IsReadonly
        {
            get
            {
                return (FieldFlags.TextReadonly == Flags
                    || FieldFlags.NumericReadonly == Flags
                    || FieldFlags.ImageReadonly == Flags
                    || FieldFlags.DrawingReadonly == Flags
                    || FieldFlags.CheckboxReadonlyMiddle == Flags
                    || FieldFlags.CheckboxReadonlyStart == Flags
                    || FieldFlags.CheckboxReadonlyEnd == Flags
                    || FieldFlags.CheckboxReadonlySingle == Flags
                    || FieldFlags.RadioCheckboxReadonlyMiddle == Flags
                    || FieldFlags.RadioCheckboxReadonlyStart == Flags
                    || FieldFlags.RadioCheckboxReadonlyEnd == Flags
                    || FieldFlags.RadioCheckboxReadonlySingle == Flags
                    || FieldFlags.CircleCheckboxReadonlyMiddle == Flags
                    || FieldFlags.CircleCheckboxReadonlyStart == Flags
                    || FieldFlags.CircleCheckboxReadonlyEnd == Flags
                    || FieldFlags.CircleCheckboxReadonlySingle == Flags
                    || FieldFlags.CheckboxXboxReadonlyMiddle == Flags
                    || FieldFlags.CheckboxXboxReadonlyStart == Flags
                    || FieldFlags.CheckboxXboxReadonlyEnd == Flags
                    || FieldFlags.CheckboxXboxReadonlySingle == Flags
                    || FieldFlags.PicklistOnly == Flags
                    || FieldFlagsExtensions.IsTableOfContents(Flags));
            }
        }

        /// <summary>
        /// Tests a single high bit of the format: 0x10000003 has bit 0x10000000 set and gives true,
        /// while 0x00000003 gives false; other bits do not affect the result.
        /// </summary>
        [IgnoreDataMember]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.Category("Field")]
        public bool IsUserAssistHightlight
        {
            get { return 0x10000000 == (0x10000000 & (int)Format); }
        }
    }
}

/*
 * Classifies a form field by its Flags value or its Format bits, so callers can ask what kind of
 * field it is without comparing flag constants themselves. The first checks defer to predicates on
 * the flags value. The checkbox and group checks instead require Flags to equal one exact
 * constant, so a value carrying any extra bit matches none of them. The group checks place a
 * checkbox at the start, middle or end of a run, and the text checks split text-like fields by how
 * many positions they occupy.
 */
namespace NORLETEC.Framework.Extensions {
  using System;
  using System.Linq;
  using NORLETEC.Framework.Forms;

  static class IFieldExtensions {
    public static bool IsText(this IField field)                   { return field.Flags.IsText(); }
    public static bool IsNumeric(this IField field)                { return field.Flags.IsNumeric(); }
    public static bool IsCheckbox(this IField field)               { return field.Flags.IsCheckbox(); }
    /// <summary>
    /// True for any of the three addendum kinds: a plain addendum, its beginning or its ending.
    /// </summary>
    public static bool IsAddendum(this IField field)               { return field.Flags.IsAddendum() || field.Flags.IsAddendumBeginning() || field.Flags.IsAddendumEnding(); }
    public static bool IsImage(this IField field)                  { return field.Flags.IsImage(); }
    public static bool IsSignature(this IField field)              { return field.Flags.IsSignature(); }
    /// <summary>
    /// A read-only map counts as a map too.
    /// </summary>
    public static bool IsMap(this IField field)                    { return field.Flags.IsMap() || field.Flags.IsMapReadonly(); }
    /// <summary>
    /// Tests one bit of Format rather than Flags, so the result is the same whatever other format
    /// bits are set.
    /// </summary>
    public static bool IsUserAssistHightlight(this IField field)   { return 0 != (field.Format & FieldFormat.UserAssistHighlight); }

    /// <summary>
    /// Accepts both the editable and the read-only Xbox variants in every group position, plus the
    /// single form.
    /// </summary>
    public static bool IsXboxCheckBox(this IField field)           { return field.Flags == FieldFlags.CheckboxXboxMiddle || field.Flags == FieldFlags.CheckboxXboxStart || field.Flags == FieldFlags.CheckboxXboxEnd || field.Flags == FieldFlags.CheckboxXboxSingle || field.Flags == FieldFlags.CheckboxXboxReadonlyMiddle || field.Flags == FieldFlags.CheckboxXboxReadonlyStart || field.Flags == FieldFlags.CheckboxXboxReadonlyEnd || field.Flags == FieldFlags.CheckboxXboxReadonlySingle; }
    /// <summary>
    /// Only editable radio variants are listed here, while the group checks below also accept the
    /// read-only radio constants.
    /// </summary>
    public static bool IsRadioCheckBox(this IField field)          { return field.Flags == FieldFlags.RadioCheckboxMiddle || field.Flags == FieldFlags.RadioCheckboxStart || field.Flags == FieldFlags.RadioCheckboxEnd || field.Flags == FieldFlags.RadioCheckboxSingle; }
    public static bool IsStandardCheckBox(this IField field)       { return field.Flags == FieldFlags.CheckboxMiddle || field.Flags == FieldFlags.CheckboxStart || field.Flags == FieldFlags.CheckboxEnd || field.Flags == FieldFlags.CheckboxSingle || field.Flags == FieldFlags.CheckboxReadonlyMiddle || field.Flags == FieldFlags.CheckboxReadonlyStart || field.Flags == FieldFlags.CheckboxReadonlyEnd || field.Flags == FieldFlags.CheckboxReadonlySingle; }
    public static bool IsAppaiserCheckBox(this IField field)       { return field.Flags == FieldFlags.CheckboxAppraiserMiddle || field.Flags == FieldFlags.CheckboxAppraiserStart || field.Flags == FieldFlags.CheckboxAppraiserEnd || field.Flags == FieldFlags.CheckboxAppraiserSingle; }
    public static bool IsSupervisorCheckBox(this IField field)     { return field.Flags == FieldFlags.CheckboxSupervisorMiddle || field.Flags == FieldFlags.CheckboxSupervisorStart || field.Flags == FieldFlags.CheckboxSupervisorEnd || field.Flags == FieldFlags.CheckboxSupervisorSingle; }
    /// <summary>
    /// Single variants appear in none of the three position checks, so a standalone checkbox is not
    /// a group tag. Circle and reviewer checkboxes, which have no kind check of their own here, do
    /// count.
    /// </summary>
    public static bool IsGroupTag(this IField field)               { return field.IsGroupStart() || field.IsGroupMiddle() || field.IsGroupEnd(); }
    /// <summary>
    /// Accepts the start constant of every checkbox family, editable and read-only where both
    /// exist.
    /// </summary>
    public static bool IsGroupStart(this IField field)             { return FieldFlags.CheckboxStart == field.Flags || FieldFlags.CheckboxReadonlyStart == field.Flags || FieldFlags.RadioCheckboxStart == field.Flags || FieldFlags.RadioCheckboxReadonlyStart == field.Flags || FieldFlags.CircleCheckboxStart == field.Flags || FieldFlags.CircleCheckboxReadonlyStart == field.Flags || FieldFlags.CheckboxAppraiserStart == field.Flags || FieldFlags.CheckboxSupervisorStart == field.Flags || FieldFlags.CheckboxReviewerStart == field.Flags || FieldFlags.CheckboxXboxStart == field.Flags || FieldFlags.CheckboxXboxReadonlyStart == field.Flags || FieldFlags.CheckboxAppraiserStart == field.Flags || FieldFlags.CheckboxSupervisorStart == field.Flags; }
    public static bool IsGroupMiddle(this IField field)            { return FieldFlags.CheckboxMiddle == field.Flags || FieldFlags.CheckboxReadonlyMiddle == field.Flags || FieldFlags.RadioCheckboxMiddle == field.Flags || FieldFlags.RadioCheckboxReadonlyMiddle == field.Flags || FieldFlags.CircleCheckboxMiddle == field.Flags || FieldFlags.CircleCheckboxReadonlyMiddle == field.Flags || FieldFlags.CheckboxAppraiserMiddle == field.Flags || FieldFlags.CheckboxSupervisorMiddle == field.Flags || FieldFlags.CheckboxReviewerMiddle == field.Flags || FieldFlags.CheckboxXboxMiddle == field.Flags || FieldFlags.CheckboxXboxReadonlyMiddle == field.Flags || FieldFlags.CheckboxAppraiserMiddle == field.Flags || FieldFlags.CheckboxSupervisorMiddle == field.Flags; }
    public static bool IsGroupEnd(this IField field)               { return FieldFlags.CheckboxEnd == field.Flags || FieldFlags.CheckboxReadonlyEnd == field.Flags || FieldFlags.RadioCheckboxEnd == field.Flags || FieldFlags.RadioCheckboxReadonlyEnd == field.Flags || FieldFlags.CircleCheckboxEnd == field.Flags || FieldFlags.CircleCheckboxReadonlyEnd == field.Flags || FieldFlags.CheckboxAppraiserEnd == field.Flags || FieldFlags.CheckboxSupervisorEnd == field.Flags || FieldFlags.CheckboxReviewerEnd == field.Flags || FieldFlags.CheckboxXboxEnd == field.Flags || FieldFlags.CheckboxXboxReadonlyEnd == field.Flags || FieldFlags.CheckboxAppraiserEnd == field.Flags || FieldFlags.CheckboxSupervisorEnd == field.Flags; }
    /// <summary>
    /// Numeric, cost-approach, comparables, addendum and role-specific text fields all count as
    /// text for this check.
    /// </summary>
    public static bool IsAnyText(this IField field)           { return field.Flags == FieldFlags.Text || field.Flags == FieldFlags.TextReadonly || field.Flags == FieldFlags.Numeric || field.Flags == FieldFlags.NumericReadonly || field.Flags == FieldFlags.Addendum || field.Flags == FieldFlags.AddendumBeginning || field.Flags == FieldFlags.AddendumEnding || field.Flags == FieldFlags.NumericCostApproach || field.Flags == FieldFlags.NumericComparables || field.Flags == FieldFlags.TextAppraiser || field.Flags == FieldFlags.TextSupervisor || field.Flags == FieldFlags.TextReviewer; }
    /// <summary>
    /// Signature and table-of-contents fields count as graphics alongside images, drawings and
    /// maps.
    /// </summary>
    public static bool IsAnyGraphic(this IField field)        { return field.Flags == FieldFlags.Image || field.Flags == FieldFlags.ImageReadonly || field.Flags == FieldFlags.Drawing || field.Flags == FieldFlags.DrawingReadonly || field.Flags == FieldFlags.Map || field.Flags == FieldFlags.MapReadonly || field.Flags == FieldFlags.Signature || field.Flags == FieldFlags.TableOfContents; }
    /// <summary>
    /// A text field with exactly one position is single-line. One with zero positions is neither
    /// single-line nor multi-line.
    /// </summary>
    public static bool IsAnyTextSingleLine(this IField field) { return field.IsAnyText() && 1 == field.Positions.Count(); }
    /// <summary>
    /// Two or more positions, for example three, make a text field multi-line. Count() enumerates
    /// Positions each time it is called.
    /// </summary>
    public static bool IsAnyTextMultiLine(this IField field)  { return field.IsAnyText() && 1 < field.Positions.Count(); }
  }
}

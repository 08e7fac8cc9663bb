namespace NORLETEC.Framework {
  /// <summary>
  /// Kinds of field by their FieldFlags value. Most kinds are one exact value; the checkbox kinds
  /// are recognised by the field type in the low word, whatever position and owner the high word
  /// holds.
  /// </summary>
  public static class FieldFlagsExtensions {
    /// <summary>
    /// Plain text, and the picklist kinds, which are Text with one high bit set.
    /// </summary>
    public static bool IsText(this FieldFlags flags)                  { return flags == FieldFlags.Text || flags == FieldFlags.PicklistChecklist || flags == FieldFlags.PicklistOnly || flags == FieldFlags.PicklistApp; }
    public static bool IsTextReadonly(this FieldFlags flags)          { return flags == FieldFlags.TextReadonly; }
    public static bool IsNumeric(this FieldFlags flags)               { return flags == FieldFlags.Numeric; }
    public static bool IsNumericReadonly(this FieldFlags flags)       { return flags == FieldFlags.NumericReadonly; }

    /// <summary>
    /// Standard, readonly, radio, circle, owner (appraiser, supervisor, reviewer), signature and
    /// Xbox checkboxes in any position.
    /// </summary>
    public static bool IsCheckbox(this FieldFlags flags) {
      switch ((int)flags & 0xFFFF) {
        case 0x0002:
        case 0x000B:
        case 0x000C:
        case 0x000D:
        case 0x0032:
        case 0xC002:
        case 0xD002:
          return true;
        default:
          return false;
      }
    }

    public static bool IsAddendum(this FieldFlags flags)              { return flags == FieldFlags.Addendum; }
    public static bool IsAddendumBeginning(this FieldFlags flags)     { return flags == FieldFlags.AddendumBeginning; }
    public static bool IsAddendumEnding(this FieldFlags flags)        { return flags == FieldFlags.AddendumEnding; }
    public static bool IsImage(this FieldFlags flags)                 { return flags == FieldFlags.Image; }
    public static bool IsImageReadonly(this FieldFlags flags)         { return flags == FieldFlags.ImageReadonly; }
    public static bool IsSignature(this FieldFlags flags)             { return flags == FieldFlags.Signature; }
    public static bool IsDrawing(this FieldFlags flags)               { return flags == FieldFlags.Drawing; }
    public static bool IsDrawingReadonly(this FieldFlags flags)       { return flags == FieldFlags.DrawingReadonly; }
    public static bool IsMap(this FieldFlags flags)                   { return flags == FieldFlags.Map; }
    public static bool IsMapReadonly(this FieldFlags flags)           { return flags == FieldFlags.MapReadonly; }
    public static bool IsCompanyReadonlyLogo(this FieldFlags flags)   { return flags == FieldFlags.CompanyReadonlyLogo; }
    public static bool IsUADCombined(this FieldFlags flags)           { return flags == FieldFlags.UADCombined; }
    public static bool IsUADCombinedAddendum(this FieldFlags flags)   { return flags == FieldFlags.UADCombinedAddendum; }
    public static bool IsTableOfContents(this FieldFlags flags)       { return flags == FieldFlags.TableOfContents; }

    /// <summary>
    /// Every field that holds picture data: images, sketches, maps, signatures and the company
    /// logo, readonly or not.
    /// </summary>
    public static bool IsAnyImage(this FieldFlags flags) {
      return flags.IsImage() || flags.IsImageReadonly() || flags.IsDrawing() || flags.IsDrawingReadonly()
        || flags.IsMap() || flags.IsMapReadonly() || flags.IsSignature() || flags.IsCompanyReadonlyLogo();
    }
  }

  /// <summary>
  /// Justification is a number in the TextMask nibble, the number formats are single bits.
  /// </summary>
  public static class FieldFormatExtensions {
    public static bool IsLeftJustified(this FieldFormat format)   { return FieldFormat.Left == (format & FieldFormat.TextMask); }
    public static bool IsRightJustified(this FieldFormat format)  { return FieldFormat.Right == (format & FieldFormat.TextMask); }
    public static bool IsCentered(this FieldFormat format)        { return FieldFormat.Center == (format & FieldFormat.TextMask); }
    public static bool ShowDollarSign(this FieldFormat format)    { return 0 != (format & FieldFormat.Dollar); }
    public static bool ShowCommas(this FieldFormat format)        { return 0 != (format & FieldFormat.Commas); }
    public static bool ShowAbsoluteValue(this FieldFormat format) { return 0 != (format & FieldFormat.Absolute); }
    public static bool ShowSign(this FieldFormat format)          { return 0 != (format & FieldFormat.Sign); }
    public static bool ShowParens(this FieldFormat format)        { return 0 != (format & FieldFormat.Paren); }
    public static bool ShowPercent(this FieldFormat format)       { return 0 != (format & FieldFormat.Percent); }
  }
}

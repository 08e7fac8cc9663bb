/*
 * Defines shared enumerations for report fields and forms: the kind of each field, the group a
 * form belongs to, a field's display format, and the levels of review results. FieldFlags packs a
 * base kind in its low bits with extra fields above them, FieldFormat is read through masks, and
 * FormGroup and RMRuleLevels are plain numbered lists.
 */
using System;
using System.Xml.Serialization;

namespace NORLETEC.Framework
{
	/// <summary>
	/// Not marked as flags, so each member is a whole code. The readonly text and numeric codes add
	/// 0x2 to the base: Text 0x1 becomes 0x3, and Numeric 0x8 becomes 0xA.
	/// </summary>
	public enum FieldFlags {
		Invalid = 0x00000000,

		Text                     = 0x00000001,
		TextReadonly             = 0x00000003,

		Numeric                  = 0x00000008,
		NumericReadonly          = 0x0000000A,

		Addendum                 = 0x00000004,
		AddendumBeginning        = 0x00000005,
		AddendumEnding           = 0x00000006,

		ReviewResults            = 0x00000007,
        /// <summary>
        /// Bits 20 to 23 carry a variant over the base kind: NumericCostApproach is Numeric 0x8
        /// plus 0x100000, and 3, 4 and 5 in that nibble mark appraiser, supervisor and reviewer for
        /// both text and checkbox codes.
        /// </summary>
        NumericCostApproach      = 0x00100008,
        NumericComparables       = 0x00200008,
        TextAppraiser            = 0x00300001,
        TextSupervisor           = 0x00400001,
        TextReviewer             = 0x00500001,

		UADCombined              = 0x0000000E,
		UADCombinedAddendum      = 0x0000000F,

		Image                    = 0x00001000,
		ImageReadonly            = 0x00003000,

		Drawing                  = 0x00004000,
		DrawingReadonly          = 0x00005000,

		CompanyReadonlyLogo      = 0x00007000,

		Map                      = 0x00008000,
		MapReadonly              = 0x00009000,

		Signature                = 0x00002000,

		TableOfContents          = 0x0000A000,

		CheckboxMiddle           = 0x00000002,
		/// <summary>
		/// Bits 16 and 17 give the place in a checkbox group, Middle 0, Start 1, End 2, Single 3,
		/// so CheckboxSingle is 0x2 plus 0x30000.
		/// </summary>
		CheckboxStart            = 0x00010002,
		CheckboxEnd              = 0x00020002,
		CheckboxSingle           = 0x00030002,

		CheckboxReadonlyMiddle   = 0x0000000B,
		CheckboxReadonlyStart    = 0x0001000B,
		CheckboxReadonlyEnd      = 0x0002000B,
		CheckboxReadonlySingle   = 0x0003000B,

		/// <summary>
		/// Bit 18 marks the radio style: RadioCheckboxEnd 0x60002 is 0x40000 plus 0x20000 plus 0x2.
		/// </summary>
		RadioCheckboxMiddle         = 0x00040002,
		RadioCheckboxStart          = 0x00050002,
		RadioCheckboxEnd            = 0x00060002,
		RadioCheckboxSingle         = 0x00070002,
		RadioCheckboxReadonlyMiddle = 0x0004000B,
		RadioCheckboxReadonlyStart  = 0x0005000B,
		RadioCheckboxReadonlyEnd    = 0x0006000B,
		RadioCheckboxReadonlySingle = 0x0007000B,

		CircleCheckboxMiddle         =   0x0000000C,
		CircleCheckboxStart          =   0x0001000C,
		CircleCheckboxEnd            =   0x0002000C,
		CircleCheckboxSingle         =   0x0003000C,
		CircleCheckboxReadonlyMiddle =   0x0000000D,
		CircleCheckboxReadonlyStart  =   0x0001000D,
		CircleCheckboxReadonlyEnd    =   0x0002000D,
		CircleCheckboxReadonlySingle =   0x0003000D,

		CheckboxAppraiserMiddle        = 0x00300002,
		CheckboxAppraiserStart         = 0x00310002,
		CheckboxAppraiserEnd           = 0x00320002,
		CheckboxAppraiserSingle        = 0x00330002,

		CheckboxSupervisorMiddle       = 0x00400002,
		CheckboxSupervisorStart        = 0x00410002,
		CheckboxSupervisorEnd          = 0x00420002,
		CheckboxSupervisorSingle       = 0x00430002,

		CheckboxReviewerMiddle         = 0x00500002,
		CheckboxReviewerStart          = 0x00510002,
		CheckboxReviewerEnd            = 0x00520002,
		CheckboxReviewerSingle         = 0x00530002,

		CheckboxXboxMiddle             = 0x0000C002,
		CheckboxXboxStart              = 0x0001C002,
		CheckboxXboxEnd                = 0x0002C002,
		CheckboxXboxSingle             = 0x0003C002,

		CheckboxXboxReadonlyMiddle     = 0x0000D002,
		CheckboxXboxReadonlyStart      = 0x0001D002,
		CheckboxXboxReadonlyEnd        = 0x0002D002,
		CheckboxXboxReadonlySingle     = 0x0003D002,

		AppraiserSigCheckboxMiddle      = 0x00000032,
		AppraiserSigCheckboxStart       = 0x00010032,
		AppraiserSigCheckboxEnd         = 0x00020032,
		AppraiserSigCheckboxSingle      = 0x00030032,

		/// <summary>
		/// Picklist codes set one bit in bits 24 to 27 over Text 0x1.
		/// </summary>
		PicklistChecklist               = 0x01000001,
		PicklistOnly                    = 0x04000001,
		PicklistApp                     = 0x08000001,
	}

	/// <summary>
	/// Subject is 0 and each later member counts up by one, ending at ComparableSalesSF 19, so
	/// adding a member anywhere but the end renumbers every member after it.
	/// </summary>
	public enum FormGroup {
		Invalid = -1,
		Subject,
		ComparableSales,
		ComparableRental,
		ComparableLand,
		ComparableListing,
		Options,
		Addendum,
		Order,
		Room,
		Other,
		SubjectReplicated,
		ImageReplicated,
		CommandLineReplaceable,
		PageReplicated,
		CompanyInfo,
		None,
		Unrecognized,
		ComparableListingPath,
		ComparableSalesPath,
		ComparableSalesSF
	}

	[Flags]
	public enum FieldFormat {
		Invalid       =      0x00000000,

		// Horizonal Justification
		TextMask      =      0x0000F000,
		/// <summary>
		/// Justification is a value under TextMask, not separate bits. Mask first and then compare,
		/// because Center 0x3000 also holds the bits of Left and Right.
		/// </summary>
		Left          =      0x00001000,
		Right         =      0x00002000,
		Center        =      0x00003000,
		Justify       =      0x00004000,

		// Number Formats
		Dollar        =      0x00000010,
		Commas        =      0x00000020,
		Absolute      =      0x00000040,
		Sign          =      0x00000080,
		Paren         =      0x00000100,
		Percent       =      0x00000200,
		RoundNeg      =      0x00000008,
		Decimal       =      0x00000007,

		// Precision Formats
		PrecisionMask      = 0x00000007,
		/// <summary>
		/// The low three bits hold the number of decimal places, read through PrecisionMask. For
		/// example, Dollar, Commas and Precision2Places combine to 0x32, and masking that with 0x7
		/// gives 2.
		/// </summary>
		Precision1Place    = 0x00000001,
		Precision2Places   = 0x00000002,
		Precision3Places   = 0x00000003,
		RoundTo100        =  0x00000009,
		RoundTo500        =  0x0000000A,
		RoundTo1000       =  0x0000000B,
        UserAssistHighlight = 0x10000000,
    }

	public enum RMRuleLevels {
		Warning = 0,
		Error = 1,
		Information = 2,
		Custom = 3,
		AckResponse = 4,
		HiddenAlerts = 5,
		ChecklistPass = 8,
		ChecklistFail = 9,
		ChecklistVisualReview = 10,
		ChecklistNotApplicable = 11,
		/// <summary>
		/// FraudAlert shares 256 with SpecialStart, so turning 256 into a name can give either
		/// member.
		/// </summary>
		SpecialStart = 256,
		FraudAlert = 256, // intentionally not adding separately, we don't want any dupes
		SpecialEnd = 257
	}
}

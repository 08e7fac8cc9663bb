/*
 * Holds the serializable layout of one form page: drawable elements, a shared font table, fields
 * and section definitions. Each Add method appends one element built from its arguments. Text and
 * banners go through GetFontIndex, so they store an index into Fonts rather than the font itself,
 * and GetLogFont reads that index back. Fields are kept apart from Elements and are grouped on
 * demand by BuildGroups, which caches its result in _groups. DefineSection copies a section and
 * its subsections into SectionDefinition objects that link back to this page.
 */
namespace NORLETEC.Framework.Forms.Sky
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Runtime.Serialization;

    using NORLETEC.Framework.Forms.Designer;
    using NORLETEC.Framework.InteropServices;

    /// <summary>
    /// These attributes list the concrete types that can appear in the polymorphic members, such as
    /// the Element subclasses in Elements, so a data contract serializer can write and read them;
    /// serializing a list that holds an unlisted subtype fails.
    /// </summary>
    [KnownType(typeof(FieldEle))]
    [KnownType(typeof(HLineEle))]
    [KnownType(typeof(JustifyType))]
    [KnownType(typeof(ShadeEle))]
    [KnownType(typeof(SectionDefinition))]
    [KnownType(typeof(BoxEle))]
    [KnownType(typeof(LineBoxEle))]
    [KnownType(typeof(BannerEle))]
    [KnownType(typeof(TextEle))]
    [KnownType(typeof(VLineEle))]
    [KnownType(typeof(BitmapEle))]
    [KnownType(typeof(Bitmap))]
    [KnownType(typeof(ReviewMasterBulletEle))]
    [KnownType(typeof(AcknowledgmentBox))]
    public class PageDefinition
    {
        /// <summary>
        /// Cache of Fields grouped by BuildGroups, kept out of serialization. It starts null on a
        /// new instance, so the first read of FieldGroups fills it.
        /// </summary>
        [NonSerialized]
        private IList<FieldGroup> _groups;

        /// <summary>
        /// Back reference to the owning form, left out of the serialized data.
        /// </summary>
        [IgnoreDataMember]
        public FormDefinition Parent { get; set; }

        public int PageNumber { get; set; }

        public Point Position { get; set; }

        public Size Size { get; set; }

        public int HMI { get; set; }

        public int VMI { get; set; }

        public int DPI { get; set; }

        public PageType PageType { get; set; }

        /// <summary>
        /// Holds the elements appended by the Add methods in the order they were called, except
        /// fields, which go to Fields.
        /// </summary>
        public List<Element> Elements { get; set; }

        /// <summary>
        /// Font table shared by text and banner elements; their FontIndex values are positions in
        /// this list, so entries must not be removed or reordered without updating those indexes.
        /// </summary>
        public List<LOGFONT> Fonts { get; set; }

        public List<FieldEle> Fields { get; set; }

        public List<SectionDefinition> Sections { get; set; }

        [IgnoreDataMember]
        public IEnumerable<FieldGroup> FieldGroups
        {
            // Groups are built on the first read and then cached, so fields added to Fields after
            // that first read never appear in the groups.
            get
            {
                BuildGroups();
                return _groups;
            }
        }

        [IgnoreDataMember]
        public bool IsLegal
        {
            get { return PageType == PageType.NORLETEC_PG_LEGAL; }
        }

        [IgnoreDataMember]
        public bool IsLetter
        {
            get
            {
                return PageType == PageType.NORLETEC_PG_LETTER;
            }
        }

        public PageDefinition()
        {
            // The lists are created here so every Add method can append without a null check.
            Elements = new List<Element>();
            Fonts = new List<LOGFONT>();
            Fields = new List<FieldEle>();
            Sections = new List<SectionDefinition>();
        }

        public void AddText(Point position, LOGFONT font, string text, int textExtent, int charSpacing)
        {
            int fontIndex = GetFontIndex(font);

            Elements.Add(
                new TextEle
                    {
                        Position = position,
                        Text = text,
                        FontIndex = fontIndex,
                        CharSpacing = charSpacing,
                        TextExtent = textExtent
                    });
        }

        /// <summary>
        /// Returns the position of a matching font in Fonts, appending the font when none matches,
        /// so each distinct font is stored once. The face name is upper-cased before both the
        /// comparison and the store. Example: with Fonts empty, a first font gets index 0; a later
        /// font that IsMatch pairs with it also gets 0; a non-matching font is appended and gets 1.
        /// </summary>
        private int GetFontIndex(LOGFONT font)
        {
            font.lfFaceName = font.lfFaceName.ToUpper();

            for (int i = 0; i < Fonts.Count; i++)
            {
                if (Fonts[i].IsMatch(font))
                {
                    return i;
                }
            }

            Fonts.Add(font);
            return Fonts.Count - 1;
        }

        public void AddBanner(Point position, BannerType type, LOGFONT font, string text, int textExtent, int charSpacing, int length, int height, JustifyType justify, InversionType inverse)
        {
            // The banner stores a font index in the same way as AddText, so banners and text draw
            // from the one shared table.
            int fontIndex = GetFontIndex(font);

            Elements.Add(
                new BannerEle
                    {
                        BannerType = type,
                        Position = position,
                        FontIndex = fontIndex,
                        Text = text,
                        CharSpacing = charSpacing,
                        Length = length,
                        Height = height,
                        Justify = justify,
                        Inverse = inverse,
                        TextExtent = textExtent
                    });
        }

        public void AddHLine(Point position, int length, int width, LineType lineType)
        {
            Elements.Add(
                new HLineEle
                    {
                        Position = position,
                        Length = length,
                        Width = width,
                        LineType = lineType
                    });
        }

        public void AddVLine(Point position, int length, int width, LineType lineType)
        {
            Elements.Add(
                new VLineEle
                    {
                        Position = position,
                        Length = length,
                        Width = width,
                        LineType = lineType,
                    });
        }

        public void AddBox(Point position, BoxType boxType)
        {
            Elements.Add(
                new BoxEle
                    {
                        Position = position,
                        BoxType = boxType,
                    });
        }

        public void AddShade(Point position, int width, int height, int shading)
        {
            Elements.Add(
                new ShadeEle
                {
                    Position = position,
                    Width = width,
                    Height = height,
                    Shading = shading
                });
        }

        public void AddLineBox(Point position, int height, int width, int lineWidth)
        {
            Elements.Add(
                new LineBoxEle
                    {
                        Position = position,
                        Height = height,
                        Width = width,
                        LineWidth = lineWidth
                    });
        }

        public void AddBitmap(Point position, Bitmap bitmap)
        {
            Elements.Add(
                new BitmapEle
                    {
                        Position = position,
                        Bitmap = bitmap
                    });
        }

        public void AddAcknowledgmentBox(Point position, int height, int width, int lineWidth, bool acknowledged)
        {
            Elements.Add(
                new AcknowledgmentBox
                {
                    Position = position,
                    Height = height,
                    Width = width,
                    LineWidth = lineWidth,
                    Acknowledged = acknowledged
                });
        }

        /// <summary>
        /// Fields are copied into FieldEle records in Fields, not Elements, keeping their page,
        /// section, subsection and field indexes. Positions is copied into a new list, so the
        /// record does not share the source's list object.
        /// </summary>
        public void AddField(IField field)
        {
            Fields.Add(
                new FieldEle
                    {
                        TagName = field.TagName,
                        Description = field.Description,
                        RawFlags = field.RawFlags,
                        RawFormat = field.RawFormat,
                        PageIndex = field.PageIndex,
                        SectionIndex = field.SectionIndex,
                        SubSectionIndex = field.SubSectionIndex,
                        FieldIndex = field.FieldIndex,
                        Lines = new List<Rectangle>(field.Positions)
                    });
        }

        public void AddReviewMasterBullet(Point position, int diameter)
        {
            Elements.Add(
                new ReviewMasterBulletEle
                    {
                        Position = position,
                        Diameter = diameter,
                    });
        }

        /// <summary>
        /// Resolves the index that AddText stored. An index beyond the end of Fonts throws
        /// ArgumentOutOfRangeException from the list indexer.
        /// </summary>
        public LOGFONT GetLogFont(TextEle textEle)
        {
            return Fonts[textEle.FontIndex];
        }

        /// <summary>
        /// Walks Fields in order and collects each run that opens with a group-start field and
        /// closes with a group-end field into one FieldGroup. Only fields flagged as start, middle
        /// or end are collected; any other field is skipped.
        /// </summary>
        private void BuildGroups()
        {
            // Once built, the cached groups are reused as they are.
            if (_groups != null)
            {
                return;
            }

            _groups = new List<FieldGroup>();

            IList<FieldEle> buffer = null;

            foreach (var field in Fields)
            {
                if (field.Type.IsGroupStart)
                {
                    // A start field opens a fresh buffer, and any unfinished buffer is dropped.
                    buffer = new List<FieldEle>();
                    buffer.Add(field);
                }

                // The Contains check stops a field flagged as both start and middle from being
                // added twice.
                if (field.Type.IsGroupMiddle && !buffer.Contains(field))
                {
                    buffer.Add(field);
                }

                // A field flagged as both start and end forms a one-field group: the start branch
                // adds it, Contains skips adding it again, and the group closes at once.
                if (field.Type.IsGroupEnd)
                {
                    if (!buffer.Contains(field))
                    {
                        buffer.Add(field);
                    }

                    _groups.Add(
                        new FieldGroup(buffer));

                    // Clearing the buffer means the next group needs its own start field.
                    buffer = null;
                }
            }

        }

        /// <summary>
        /// Copies the section's name and ids into a SectionDefinition and one SubSectionDefinition
        /// per subsection. The page index of both comes from section.ParentPage.Id. The Parent
        /// links let SectionDefinition.Fields filter this page's Fields.
        /// </summary>
        public void DefineSection(ISection section)
        {
            var definition = new SectionDefinition
                                 {
                                     Parent = this,
                                     Name = section.Name,
                                     PageIndex = section.ParentPage.Id,
                                     SectionIndex = section.Id
                                 };

            Sections.Add(definition);

            foreach (var subSection in section.SubSections)
            {
                definition.SubSections.Add(
                    new SubSectionDefinition
                    {
                        Parent = definition,
                        Name = subSection.Name,
                        PageIndex = section.ParentPage.Id,
                        SectionIndex = section.Id,
                        SubSectionIndex = subSection.Id
                    });
            }
        }
    }
}

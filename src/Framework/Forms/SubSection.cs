using System.IO;
using System.Runtime.InteropServices;
using System.ComponentModel;

using NORLETEC.Framework.Tags;

namespace NORLETEC.Framework.Forms
{
    /// <summary>
    /// The innermost part of a page: its name, visual header, drawing functions and the fields
    /// placed in it. The fields themselves are stored with the form, not with the subsection.
    /// </summary>
    [ComVisible(false)]
    internal class SubSection : FormVisualObject, ISubSection
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SubSection(ISection parent, int id, string name)
            : base(id, name)
        {
            this.ParentSection = parent;
            this.Fields = new FieldCollection();
        }

        public override string Name
        {
            get
            {
                // Like sections, an unnamed subsection shows a one-based label.
                if (string.IsNullOrEmpty(base.Name))
                    return string.Format("(SubSection #{0})", Id + 1);

                return base.Name;
            }

            set
            {
                base.Name = value;
            }
        }

        [Category("SubSection")]
        public ISection ParentSection
        {
            get;
            private set;
        }

        /// <summary>
        /// The group is the one of the first field's tag; a subsection without fields has none.
        /// </summary>
        [Category("SubSection")]
        public FormGroup GroupType
        {
            get
            {
                foreach (IField field in Fields)
                    return new TagNameDescriptor(field.TagName).GroupType;

                return FormGroup.None;
            }
        }

        /// <summary>
        /// The iteration of the first field's group, -1 when it has none.
        /// </summary>
        [Category("SubSection")]
        public int GroupIndex
        {
            get
            {
                foreach (IField field in Fields)
                    return new TagNameDescriptor(field.TagName).GroupIteration;

                return -1;
            }
        }

        [Category("SubSection")]
        public bool HasComparables
        {
            get
            {
                switch (GroupType)
                {
                    case FormGroup.ComparableSales:
                    case FormGroup.ComparableRental:
                    case FormGroup.ComparableLand:
                    case FormGroup.ComparableListing:
                    case FormGroup.ComparableListingPath:
                    case FormGroup.ComparableSalesPath:
                    case FormGroup.ComparableSalesSF:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// The data path of the comparable the subsection shows: the first field's tag without
        /// its last part, or empty when the subsection shows no comparable.
        /// </summary>
        [Category("SubSection")]
        public string ComparablePath
        {
            get
            {
                if (!HasComparables)
                    return string.Empty;

                string tagName = Fields[0].TagName;
                int lastSlash = tagName.LastIndexOf('\\');
                return (-1 == lastSlash) ? string.Empty : tagName.Substring(0, lastSlash);
            }
        }

        [Category("SubSection")]
        public bool HasImages
        {
            get
            {
                foreach (IField field in Fields)
                    if (field.Flags.IsImage() || field.Flags.IsImageReadonly())
                        return true;

                return false;
            }
        }

        [Category("SubSection")]
        public bool HasMaps
        {
            get
            {
                foreach (IField field in Fields)
                    if (field.Flags.IsMap() || field.Flags.IsMapReadonly())
                        return true;

                return false;
            }
        }

        #region IFileIO Implementation
        /// <summary>
        /// Stream order must mirror Save: name, header, then functions.
        /// </summary>
        public bool Load(Stream stream)
        {
            _name = ReadString(stream);

            LoadHeader(stream);
            LoadFunctions(stream);

            return true;
        }

        public bool Save(BinaryWriter writer, int nPage, int nSection, int nSubSection)
        {
            WriteString(_name, writer);
            SaveHeader(writer);
            SaveFunctions(writer);

            return true;
        }
        #endregion

        #region IFormObject Implementation
        /// <summary>
        /// Appends this subsection's fields to the list in their order.
        /// </summary>
        public void BuildFieldsArray(ref System.Collections.ArrayList fields)
        {
            foreach (IField field in this.Fields)
                fields.Add(field);
        }
        #endregion
    }
}

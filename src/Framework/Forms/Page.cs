/*
 * Represents one page of a form. A page combines the visual header from FormVisualObject with page
 * type, VMI, HMI and DPI settings and an ordered list of sections that own the fields. Load and
 * Save mirror each other: name, visual header, 14 bytes of page settings, section count, one
 * 4-byte placeholder per section, then each section in turn. Fields flattens the section fields
 * into a new collection on every read.
 */
using System;
using System.Drawing;
using System.IO;

using NORLETEC.Framework.Forms.Collections;

//Hold one page of the form

namespace NORLETEC.Framework.Forms
{
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class Page : FormVisualObject, IPage
    {
        private SectionCollection _sections = new SectionCollection();

        public Page(IForm parentForm, int id, string name)
            : base(id, name)
        {
            this.DPI = 0;
            this.HMI = 0;
            this.VMI = 0;
            this.PageType = 0;
            this.ParentForm = parentForm;
        }

        /// <summary>
        /// An unnamed page shows a one-based label, so Id 0 gives "(Page #1)".
        /// </summary>
        public override string Name
        {
            get
            {
                if (string.IsNullOrEmpty(base.Name))
                {
                    return string.Format("(Page #{0})", Id + 1);
                }
                else
                {
                    return base.Name;
                }
            }
            set
            {
                base.Name = value;
            }
        }

        #region Public Properties
        [System.ComponentModel.Category("Page")]
        public IForm ParentForm { get; private set; }

        [System.ComponentModel.Category("Page")]
        public Int16 PageType { get; set; }

        [System.ComponentModel.Category("Page")]
        public int VMI { get; set; }

        [System.ComponentModel.Category("Page")]
        public int HMI { get; set; }

        [System.ComponentModel.Category("Page")]
        public int DPI { get; set; }

        [System.ComponentModel.Category("Page")]
        public SectionCollection Sections
        {
            get
            {
                return _sections;
            }
        }

        /// <summary>
        /// A new collection is built on every get, so adding to or removing from it does not change
        /// the sections.
        /// </summary>
        [System.ComponentModel.Category("Page")]
        public FieldCollection Fields
        {
            get
            {
                FieldCollection fields = new FieldCollection();

                foreach (Section section in _sections)
                {
                    foreach (IField field in section.Fields)
                    {
                        fields.Add(field);
                    }
                }

                return fields;
            }
        }

        [System.ComponentModel.Category("Page")]
        public ISection this[int section]
        {
            get
            {
                // Invalid indexes, including negative ones, raise FormException instead of the
                // collection's own exception.
                if (section < 0 || section >= _sections.Count)
                {
                    throw new FormException("Invalid Section Index.");
                }
                return (Section)_sections[section];
            }
        }
        #endregion

        public void AddSection(Section section)
        {
            _sections.Add(section);
        }

        #region Saving and Loading
        public bool Load(Stream stream)
        {
            _name = ReadString(stream);
            LoadHeader(stream);

            // The 14 bytes are a 2-byte Int16 page type followed by three 4-byte integers at
            // offsets 2, 6 and 10. This matches what Save writes.
            Byte[] buffer = new Byte[14];
            stream.Read(buffer, 0, 14);

            this.PageType = BitConverter.ToInt16(buffer, 0);
            VMI = BitConverter.ToInt32(buffer, 2);
            HMI = BitConverter.ToInt32(buffer, 6);
            DPI = BitConverter.ToInt32(buffer, 10);

            Int32 nSections = 0;

            stream.Read(m_DWordBuffer, 0, 4);

            nSections = BitConverter.ToInt32(m_DWordBuffer, 0);

            // There is one 4-byte placeholder per section, which is skipped here; Save fills each
            // with m_nEmptyInt.
            for (int i = 0; i < nSections; i++)
            {
                stream.Read(m_DWordBuffer, 0, 4);
            }

            _sections.Clear();

            for (int i = 0; i < nSections; i++)
            {
                // Each section is created with this page as its parent and added to the list
                // before loading. If its Load throws, the partly loaded section stays in the list.
                Section section = new Section(this, i, "NewSection");
                _sections.Add(section);
                section.Load(stream);
            }

            return true;
        }

        /// <summary>
        /// pageIndex is passed to every section together with the section's own position.
        /// </summary>
        public bool Save(BinaryWriter writer, int pageIndex)
        {
            WriteString(_name, writer);
            SaveHeader(writer);

            writer.Write(this.PageType);
            writer.Write(VMI);
            writer.Write(HMI);
            writer.Write(DPI);

            writer.Write(_sections.Count);

            for (int i = 0; i < _sections.Count; i++)
            {
                writer.Write(m_nEmptyInt);
            }

            for (int i = 0; i < _sections.Count; i++)
            {
                ((Section)_sections[i]).Save(writer, pageIndex, i);
            }

            return true;
        }

        public void BuildFieldsArray(ref System.Collections.ArrayList fields)
        {
            foreach (Section section in _sections)
            {
                section.BuildFieldsArray(ref fields);
            }
        }
        #endregion

        /// <summary>
        /// Because the Obsolete attribute is marked as an error, any call to this method fails to
        /// compile.
        /// </summary>
        [Obsolete("Evaluate before removing attribute", true)]
        public FormVisualObject GetContainerByPoint(Point ptLocation)
        {
            foreach (Section section in _sections)
            {
                if (section.AreaRect.Contains(ptLocation))
                {
                    return section.GetContainerByPoint(ptLocation);
                }
            }

            return null;
        }
    }
}

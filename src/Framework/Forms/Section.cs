/*
 * Holds a form section as an ordered list of subsections and reads or writes it in one binary
 * layout: name, header, functions, subsection count, one placeholder int per subsection, then each
 * subsection's own data. Load and Save must keep that field order in step, because Load skips the
 * placeholders by count and then hands the same stream to each new SubSection in turn. Fields and
 * BuildFieldsArray flatten the fields of all subsections in subsection order.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.ComponentModel;

using NORLETEC.Framework.Forms.Collections;

namespace NORLETEC.Framework.Forms
{
    [ComVisible(false)]
    internal class Section : FormVisualObject, ISection
    {
        /// <summary>
        /// Owned list of subsections; its order is the index order used by the indexer, Load and
        /// Save.
        /// </summary>
        SubSectionCollection _subSections = new SubSectionCollection();

        /// <summary>
        /// Constructor
        /// </summary>
        public Section(IPage parent, int id, string name)
            : base(id, name)
        {
            this.ParentPage = parent;
        }

        public override string Name
        {
            get
            {
                // An empty or null stored name is shown as a one-based label, so Id 0 reads as
                // "(Section #1)"; the setter stores the value unchanged.
                if (string.IsNullOrEmpty(base.Name))
                    return string.Format("(Section #{0})", Id + 1);

                return base.Name;
            }

            set
            {
                base.Name = value;
            }
        }

        [Category("Section")]
        public IPage ParentPage
        {
            get;
            private set;
        }

        [Category("Section")]
        public SubSectionCollection SubSections
        {
            get { return _subSections; }
        }

        [Category("Section")]
        public FieldCollection Fields
        {
            // Builds a new collection on every read, so adding to the result does not change any
            // subsection; order follows the subsections, then each subsection's fields.
            get
            {
                // Build a collection composed of all Field objects in the Section object

                FieldCollection fields = new FieldCollection();
                foreach (SubSection subsection in _subSections)
                    foreach (Field field in subsection.Fields)
                        fields.Add(field);

                return fields;
            }
        }

        [Category("Section")]
        public ISubSection this[int subSectionIndex]
        {
            // Valid indexes run from 0 to Count - 1; with no subsections every index throws
            // FormException.
            get
            {
                // requested index < first possible OR requested index > last possible
                if (subSectionIndex < 0 || subSectionIndex >= _subSections.Count)
                    throw new FormException("Invalid SubSection Index.");
                else
                    return _subSections[subSectionIndex];
            }
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Appends without a duplicate check; the subsection keeps whatever id and parent it was
        /// built with.
        /// </summary>
        public void AddSubSection(SubSection subsection)
        {
            _subSections.Add(subsection);
        }

        #region IFileIO Implementation
        public bool Load(Stream stream)
        {
            // Writes the backing field directly, so an empty name read from the stream is kept and
            // Name falls back to its numbered label.
            _name = ReadString(stream);

            LoadHeader(stream);
            LoadFunctions(stream);

            // read number of Subsections, followed by one placeholder per Subsection
            int numSubsections = 0;
            stream.Read(m_DWordBuffer, 0, sizeof(int));
            numSubsections = System.BitConverter.ToInt32(m_DWordBuffer, 0);
            // The placeholder values are read only to move past them; nothing is kept from them.
            for (int ix = 0; ix < numSubsections; ix++)
                stream.Read(m_DWordBuffer, 0, sizeof(int));


            // Clearing before the loop makes a second Load replace the subsections rather than
            // append to them.
            _subSections.Clear();

            for (int i = 0; i < numSubsections; i++)
            {
                SubSection subsection = new SubSection(this, i, "NewSubSection");
                // Each subsection gets its position as id and is added before it reads its own
                // data from the stream that Load is advancing.
                _subSections.Add(subsection);
                subsection.Load(stream);
            }

            return true;
        }

        public bool Save(BinaryWriter writer, int nPage, int nSection)
        {
            WriteString(_name, writer);
            SaveHeader(writer);
            SaveFunctions(writer);

            // Count, placeholders and subsection data are written in the order Load reads them.
            writer.Write(_subSections.Count);

            for (int i = 0; i < _subSections.Count; i++)
            {
                // One placeholder int per subsection, matching the values Load skips.
                writer.Write(m_nEmptyInt);
            }

            // The page and section numbers passed in, plus the subsection's index, are handed to
            // each subsection's Save.
            for (int i = 0; i < _subSections.Count; i++)
            {
                ((SubSection)_subSections[i]).Save(writer, nPage, nSection, i);
            }

            return true;
        }

        #endregion


        #region IFormObject Implementation

        /// <summary>
        /// Appends into the caller's list rather than building a new one, so repeated calls add the
        /// same fields again.
        /// </summary>
        public void BuildFieldsArray(ref System.Collections.ArrayList fields)
        {
            foreach (SubSection subsection in _subSections)
                subsection.BuildFieldsArray(ref fields);
        }

        /// <summary>
        /// Marked obsolete as an error, so any code calling it fails to compile; it returns the
        /// first subsection whose AreaRect contains the point, or null.
        /// </summary>
        [System.Obsolete("Evaluate before removing attribute", true)]
        public FormVisualObject GetContainerByPoint(System.Drawing.Point ptLocation)
        {
            foreach (SubSection item in SubSections)
            {
                if (item.AreaRect.Contains(ptLocation))
                {
                    return item;
                }
            }

            return null;
        }
        #endregion
    }
}

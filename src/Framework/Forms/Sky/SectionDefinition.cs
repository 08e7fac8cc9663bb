namespace NORLETEC.Framework.Forms.Sky
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines a section of a form.
    /// </summary>
    [DebuggerDisplay("{Name}")]
    public class SectionDefinition
    {
        /// <summary>
        /// Cached field list built on first use; it is not refreshed if the parent page gains
        /// fields later.
        /// </summary>
        [IgnoreDataMember]
        private List<FieldEle> _fields;

        /// <summary>
        /// Initializes a new instance of the <see cref="SectionDefinition"/> class.
        /// </summary>
        public SectionDefinition()
        {
            SubSections = new List<SubSectionDefinition>();
        }
        /// <summary>
        /// Gets or sets the page number.
        /// </summary>
        /// <value>The page number.</value>
        public int PageIndex { get; set; }

        /// <summary>
        /// Gets or sets the section number.
        /// </summary>
        /// <value>The section number.</value>
        public int SectionIndex { get; set; }

        /// <summary>
        /// Gets or sets the section name.
        /// </summary>
        /// <value>The name of the section.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets a list of subsections.
        /// </summary>
        public List<SubSectionDefinition> SubSections { get; set; }

        /// <summary>
        /// Gets a reference to the parent page.
        /// </summary>
        [IgnoreDataMember]
        public PageDefinition Parent { get; set; }

        /// <summary>
        /// Gets a list of all fields in the section.
        /// </summary>
        [IgnoreDataMember]
        public IEnumerable<FieldEle> Fields
        {
            get
            {
                // Fields are selected by section index only, so Parent must be set before the
                // first read or it throws.
                if (_fields == null)
                {
                    // Section order follows the page's Fields order because the query keeps source
                    // order.
                    _fields = new List<FieldEle>(
                        from f in Parent.Fields
                        where f.SectionIndex == this.SectionIndex
                        select f);
                }
                
                return _fields;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this section has images.
        /// </summary>
        [IgnoreDataMember]
        public bool HasImages
        {
            // Stops at the first image field; a section with no fields reports false.
            get
            {
                foreach (var field in Fields)
                {
                    if (field.Type.IsImage)
                    {
                        return true;
                    }
                }
                
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this section has maps.
        /// </summary>
        [IgnoreDataMember]
        public bool HasMaps
        {
            get
            {
                foreach (var field in Fields)
                {
                    if (field.Type.IsMap)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }

    /// <summary>
    /// Defines a subsection of a form section.
    /// </summary>
    [DebuggerDisplay("{Name}")]
    public class SubSectionDefinition
    {
        /// <summary>
        /// Built once on first read and never refreshed afterwards.
        /// </summary>
        [IgnoreDataMember]
        private List<FieldEle> _fields;

        /// <summary>
        /// Gets or sets the page number.
        /// </summary>
        /// <value>The page number.</value>
        public int PageIndex { get; set; }

        /// <summary>
        /// Gets or sets the section number.
        /// </summary>
        /// <value>The section number.</value>
        public int SectionIndex { get; set; }

        /// <summary>
        /// Gets or sets the subsection number.
        /// </summary>
        /// <value>The subsection number.</value>
        public int SubSectionIndex { get; set; }

        /// <summary>
        /// Gets or sets the section name.
        /// </summary>
        /// <value>The name of the section.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets a reference to the parent section.
        /// </summary>
        [IgnoreDataMember]
        public SectionDefinition Parent { get; set; }

        /// <summary>
        /// Gets a list of all fields in the subsection.
        /// </summary>
        [IgnoreDataMember]
        public IEnumerable<FieldEle> Fields
        {
            get {
                // Filtering runs over the parent section's fields, so a subsection only sees
                // fields of its own section even when subsection numbers repeat across sections.
                if (_fields == null)
                {
                    // Needs Parent set before first use, and only matches on subsection index
                    // within that section.
                    _fields = new List<FieldEle>(
                        from f in Parent.Fields
                        where f.SubSectionIndex == this.SubSectionIndex
                        select f);
                }

                return _fields;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this subsection has images.
        /// </summary>
        [IgnoreDataMember]
        public bool HasImages
        {
            get
            {
                foreach (var field in Fields)
                {
                    if (field.Type.IsImage)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this subsection has maps.
        /// </summary>
        [IgnoreDataMember]
        public bool HasMaps
        {
            get
            {
                foreach (var field in Fields)
                {
                    if (field.Type.IsMap)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}

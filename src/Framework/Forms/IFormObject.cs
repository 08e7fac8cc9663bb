using NORLETEC.Framework.Forms.Collections;

namespace NORLETEC.Framework.Forms {
    // IForm
    //   hasPages, hasExtraInfoRecords
    // IPage
    //   hasSections, pageType, VMI, HMI, dpi
    // ISection
    //   hasSubsections
    // ISubSection - hasFields
    // IField

    public interface IFormObject {
        /// <summary>
        /// Id is read-only; Name and Fields are shared by forms, pages, sections and subsections.
        /// </summary>
        int Id { get; }
        string Name { get; set; }
        FieldCollection Fields { get; }
    }
}

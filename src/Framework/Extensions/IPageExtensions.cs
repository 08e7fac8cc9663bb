/*
 * Gathers the subsections of all of a page's sections into one new list, in section order.
 */
namespace NORLETEC.Framework.Extensions {
  using System.Collections.Generic;
  using NORLETEC.Framework.Forms;

  static class IPageExtensions {
    public static IEnumerable<ISubSection> GetSubSections(this IPage source) {
      var subsections = new List<ISubSection>();
      foreach (var section in source.Sections) {
        subsections.AddRange(section.SubSections);
      }
      return subsections;
    }
  }
}

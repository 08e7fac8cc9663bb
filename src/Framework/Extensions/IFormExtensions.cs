/*
 * Flattens a form's page hierarchy into lists: every section, every subsection, or only the
 * sections whose name equals a given name ignoring case. Each result is a new list built in page
 * order, then in section order within a page, and it is empty when nothing matches.
 */
namespace NORLETEC.Framework.Extensions {
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using NORLETEC.Framework.Forms;
  using NORLETEC.Framework.Forms.Collections;

  static class IFormExtensions {
    public static IEnumerable<ISubSection> GetSubSections(this IForm source) {
      var subsections = new List<ISubSection>();
      foreach (var page in source.Pages) {
        subsections.AddRange(page.GetSubSections());
      }
      return subsections;
    }
    public static IEnumerable<ISection> GetSections(this IForm source) {
      var sections = new List<ISection>();
      foreach (var page in source.Pages) {
        sections.AddRange(page.Sections);
      }
      return sections;
    }
    public static IEnumerable<ISection> GetNamedSection(this IForm source, string name) {
      var sections = new List<ISection>();
      foreach (var page in source.Pages) {
        sections.AddRange(page.Sections.Where(section => 0 == String.Compare(section.Name, name, true)));
      }
      return sections;
    }
  }
}

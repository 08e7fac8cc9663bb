/*
 * Carries the descriptive header of a form definition, as filled in by the converter or the
 * factory.
 */
using System.Diagnostics;

namespace NORLETEC.Framework.Forms.Sky
{
  [DebuggerDisplay( "FormId={FormId}" )]
  public class FormDefinitionInfo
  {
    public string FormId { get; set; }
    public int Version { get; set; }
    public string Description { get; set; }
    public string DesignCommandLine { get; set; }
    public string CommonRoot { get; set; }
    public bool IsMain { get; set; }
    public bool IsReplicated { get; set; }
    public bool IsSupplemental { get; set; }
    public StockFormIcon Icon { get; set; }
    public string IconType { get; set; }
    public Language Language { get; set; }

    /// <summary>
    /// Splits on commas with no trimming, so "a,b" gives two entries; DesignCommandLine must be
    /// non-null.
    /// </summary>
    public string[] ParsedCommandLine { get { return DesignCommandLine.Split( ',' ); } }
  }
}

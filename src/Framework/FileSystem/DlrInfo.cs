/*
 * Parses a semicolon-separated record of four colon-delimited fields into string properties and
 * splits the rule id into high and low parts. Parse resets every property first, so input with the
 * wrong field count leaves them all empty.
 */
using System;
using System.Text.RegularExpressions;

namespace NORLETEC.Framework.FileSystem
{
  internal class DlrInfo
  {
    /// <summary>
    /// .NET also yields an empty match after each run, so four non-empty fields give eight matches,
    /// with the fields at even indices.
    /// </summary>
    private static Regex TokenRegex = new Regex(@"[^;]*");

    public string DlrName { get; set; }
    public string DlrDate { get; set; }
    public string PlaylistDate { get; set; }
    public string RefId { get; set; }
    public string RuleId { get; set; }
    /// <summary>
    /// "123456" gives "12"; empty when RuleId has four or fewer characters.
    /// </summary>
    public string RuleIdHigh
    {
      get
      {
        string high = String.Empty;
        if (RuleId.Length > 4)
          high = RuleId.Substring(0, RuleId.Length - 4);
        return high;
      }
    }

    /// <summary>
    /// "123456" gives "3456"; empty, not RuleId itself, when RuleId is four characters or shorter.
    /// </summary>
    public string RuleIdLow
    {
      get
      {
        string low = String.Empty;
        if (RuleId.Length > 4)
          low = RuleId.Substring(RuleId.Length - 4);
        return low;
      }
    }

    public DlrInfo()
    {
      Reset();
    }
    public DlrInfo(string dlrInfo)
    {
      Parse(dlrInfo);
    }
    public void Parse(string dlrInfo)
    {
      try
      {
        Reset();
        MatchCollection tokens = TokenRegex.Matches(dlrInfo);
        if (8 != tokens.Count)
        {
          return;
        }

        // A field without a colon makes index 1 throw, leaving earlier properties already set.
        DlrName = tokens[0].Value.Split(':')[0];
        DlrDate = tokens[0].Value.Split(':')[1];
        PlaylistDate = tokens[2].Value.Split(':')[1];
        RefId = tokens[4].Value.Split(':')[1];
        RuleId = tokens[6].Value.Split(':')[1];
      }
      catch (Exception)
      {
        throw;
      }
    }

    private void Reset()
    {
      DlrName = DlrDate = PlaylistDate = RefId = RuleId = string.Empty;
    }
  }
}

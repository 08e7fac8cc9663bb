/*
 * Converts the image pages of an XML document into an existing or a newly created report file.
 * ToNorletec sets Options, parses the XML, opens the report and resets config.ini flags when
 * overwriting. It then offers each form element to both strategies in turn, and every strategy
 * that accepts the element handles it. The image strategies resolve a form definition and register
 * the form in config.ini; then, for each redirecting tag element, they write tag data plus image
 * and thumbnail bytes into the report. Strategies use the translator's Options, report file and
 * message list directly, so they work only inside a ToNorletec call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Text.RegularExpressions;
using NORLETEC.Framework.Forms;
using NORLETEC.Framework.Forms.Sky;
using NORLETEC.Framework.Extensions;
using NORLETEC.Framework.FileSystem;
using NORLETEC.Framework.SOA;

namespace NORLETEC.Framework.NorletecXml {
  class Xml2NorletecImageUtils : IXml2NorletecImageUtils {
    /// <summary>
    /// Collects the status messages of a run. ToNorletec clears it near the start of each run and
    /// returns it through Messages.
    /// </summary>
    private readonly List<StatusMessage> _messages;
    /// <summary>
    /// _document and _reportFile are set during ToNorletec and read by the nested strategies.
    /// </summary>
    private XDocument _document;
    private IReportFile _reportFile;
    private IList<FormStrategy> _formStrategies;

    public Xml2NorletecImageUtils(IFormDefinitionFactory formDefinitionFactory) {
      FormDefinitionFactory = formDefinitionFactory;
      _messages             = new List<StatusMessage>();
      // Both strategies receive this translator so that they can use its options, report file and
      // messages.
      _formStrategies       = new List<FormStrategy>() {
        new NonReplicatedImageFormStrategy(this),
        new ReplicatedImageFormStrategy(this)
      };

      AddInfoMessage("Norletec Xml Translator created.");
    }

    public IFormDefinitionFactory FormDefinitionFactory { get; set; }
    public NorletecXmlImageUtilsOptions Options { get; private set; }
    public IEnumerable<StatusMessage> Messages { get { return _messages; } }


    public NorletecXmlTranslatorResult ToNorletec(string xmlFilename, string norletecFilename, NorletecXmlImageUtilsOptions options) {
      AddInfoMessage("NorletecXmlTranslator.ToNorletec - start");
      var successful = false;
      var elapsed    = 0;

      // Options must be set before the report is opened, because GetReportOpenFlags and
      // PrepConfigIni read it.
      Options = options;
      _messages.Clear();

      try {
        var startTicks = Environment.TickCount;

        OpenXmlDocument(xmlFilename);

        // The using block disposes the report file even when a strategy throws. The config.ini
        // save below happens only when the loop ends normally.
        using (_reportFile = new ReportFile(norletecFilename, GetReportOpenFlags())) {
          PrepConfigIni();

          //Loop thru multiple forms instances, find matching strategy to compare
          //with and use the right strategy to handle the conversion.
          var formElements = _document.DataElement().FormDescendants();
          foreach (var formElement in formElements) {
            // The inner loop does not stop at the first match, so a form accepted by both
            // strategies would be handled twice.
            foreach (var strategy in _formStrategies) {
              if (strategy.CanHandleToNorletec(formElement)) {
                strategy.HandleToNorletec(formElement);
              }
            }
          }
          //Write config.ini if its dirty.  before disposing report file handle
          if (_reportFile.DefaultConfigIniFile.Dirty) {
            _reportFile.DefaultConfigIniFile.Save();
          }
        }

        successful = true;
        // Elapsed is the TickCount difference in milliseconds, and it stays 0 when an exception
        // ends the run.
        elapsed    = Environment.TickCount - startTicks;
      }

      catch (Exception ex) {
        // Any exception, including one from reading or parsing the XML file, is caught here and
        // reported as an error in the result instead of propagating.
        AddMessage(StatusSeverity.Error, ex, "Unhandled exception occured translating Xml to Norletec. Message: '{0}'", ex.Message);
      }

      AddInfoMessage("NorletecXmlTranslator.ToNorletec - finished");
      return new NorletecXmlTranslatorResult(successful, Messages, elapsed);
    }

    private void PrepConfigIni() {
      // Only a freshly created report (overwrite mode) gets these flags cleared and the pack name
      // set. An opened report keeps its existing config.ini values.
      if (!Options.OverwriteNorletecFile) {
        return;
      }

      //need to reset these flags of the config file
      _reportFile.DefaultConfigIniFile.NeedsFormatFlags    = false;
      _reportFile.DefaultConfigIniFile.NeedsCompanyInfo    = false;
      _reportFile.DefaultConfigIniFile.UpdateAddenda       = false;
      _reportFile.DefaultConfigIniFile.NeedsTOC            = false;
      _reportFile.DefaultConfigIniFile.PostConvertImport   = false;
      _reportFile.DefaultConfigIniFile.VITOrderAccept      = false;
      _reportFile.DefaultConfigIniFile.PakName             = "Default";
    }

    private LegacyOpenFlags GetReportOpenFlags() {
      // Overwrite creates the report file; otherwise an existing one is opened for reading and
      // writing.
      return Options.OverwriteNorletecFile ? LegacyOpenFlags.CreateReadWrite : LegacyOpenFlags.OpenReadWrite;
    }

    private void OpenXmlDocument(string xmlFilename) {
      _document = XDocument.Parse(File.ReadAllText(xmlFilename));
    }

    void AddInfoMessage(string format, params object[] args) {
      AddMessage(StatusSeverity.Information, null, format, args);
    }
    void AddErrorMessage(string format, params object[] args) {
      AddMessage(StatusSeverity.Error, null, format, args);
    }
    void AddErrorMessage(Exception ex, string format, params object[] args) {
      AddMessage(StatusSeverity.Error, ex, format, args);
    }
    void AddMessage(StatusSeverity severity, string format, params object[] args) {
      AddMessage(severity, null, format, args);
    }
    /// <summary>
    /// Every overload above ends here. It formats the text with String.Format and attaches the
    /// exception when one is given.
    /// </summary>
    void AddMessage(StatusSeverity severity, Exception ex, string format, params object[] args) {
      _messages.Add(new StatusMessage {
        Severity  = severity,
        Text      = String.Format(format, args),
        Exception = ex
      });
    }

    /// <summary>
    /// Base for the per-form handlers. ToNorletec calls CanHandleToNorletec first and calls
    /// HandleToNorletec only when that returns true. The base class also keeps duplicate pack
    /// entries out of config.ini.
    /// </summary>
    internal abstract class FormStrategy {
      protected Xml2NorletecImageUtils Translator;

      public abstract bool CanHandleToNorletec(XElement formElement);
      public abstract void HandleToNorletec(XElement formElement);

      protected FormStrategy(Xml2NorletecImageUtils translator) {
        Translator = translator;
      }

      protected void AddToConfigIniIfNeeded(FormDefinition formDef) {
        AddToConfigIniIfNeeded(formDef.Info.FormId, formDef.Info.DesignCommandLine);
      }
      protected void AddToConfigIniIfNeeded(FormDefinition formDef, int replicatedIndex) {
        // Replicated forms put their 1-based instance number in place of %NUM%, so index 2 turns
        // "X%NUM%" into "X2" and each copy gets a distinct command line.
        AddToConfigIniIfNeeded(formDef.Info.FormId, formDef.Info.DesignCommandLine.Replace("%NUM%", replicatedIndex.ToString()));
      }
      protected void AddToConfigIniIfNeeded(string formId, string commandLine) {
        // %PRIMARY% is replaced with the report's main form before the comparison below, so stored
        // entries hold the expanded text.
        commandLine = commandLine.Replace("%PRIMARY%", Translator._reportFile.DefaultConfigIniFile.MainForm);

        //prune first argument out of command line for config ini entries.
        //ie.  Header Layout,GRID4,FRML-1, => GRID4,FRML-1
        if (-1 != commandLine.IndexOf(',')) {
          // Everything after the first comma is kept, so "A,B,C" becomes "B,C". A command line
          // with no comma is used whole.
          commandLine = commandLine.Substring(commandLine.IndexOf(',') + 1);
        }

        //bail if this form and commandline are added already
        foreach (IPakEntry entry in Translator._reportFile.DefaultConfigIniFile.PakEntryList) {
          var idsMatch   = 0 == String.Compare(entry.Moniker, formId, StringComparison.InvariantCultureIgnoreCase);
          var cmdsMatch  = 0 == String.Compare(entry.CommandLineText, commandLine, StringComparison.InvariantCultureIgnoreCase);
          // An entry is skipped only when both the moniker and the command line match, ignoring
          // case. The same form Id with a different command line gets another entry, which is how
          // replicated copies accumulate.
          if (idsMatch) {
            if (cmdsMatch) {
              return;
            }
          }
        }

        Translator._reportFile.DefaultConfigIniFile.PakEntryList.Add(new PakEntry(formId, commandLine));
      }
    }

    internal abstract class ImageFormStrategy : FormStrategy {
      protected readonly Regex _replicatedNumRegEx = new Regex(@"@(?<num>\d[\d]*)");
      /// <summary>
      /// Matches "." followed by one or more digits, such as ".0", and captures them as num.
      /// </summary>
      protected readonly Regex _imageIndexRegEx    = new Regex(@"\.(?<num>\d[\d]*)");

      protected ImageFormStrategy(Xml2NorletecImageUtils translator)
        : base(translator) {
      }

      public override bool CanHandleToNorletec(XElement formElement) {
        // Images are handled only when the caller asked for them. Subclasses add their own
        // form-name checks on top of this.
        return Translator.Options.IncludeImages;
      }

      /// <summary>
      /// Shared by both strategies. It maps each XML tag to a field of formDef, expands the field's
      /// tag name for this replicated index, and writes tag data and image bytes. An error on one
      /// tag is logged, and the next tag is still processed.
      /// </summary>
      protected void HandleToNorletec(XElement formElement, FormDefinition formDef, int replicatedIndex) {
        var tagElements = formElement.TagElements();

        foreach (var tagElement in tagElements) {
          var xpath = tagElement.Value;

          // Only tags whose value points into the attachments list carry images. Other tags are
          // logged and skipped.
          if (!IsRedirector(xpath)) {
            Translator.AddInfoMessage("Skipping tag: '{0}'.", tagElement.TagName());
            continue;
          }
          Translator.AddInfoMessage("Processing image form: '{0}', tag: '{1}', redirector: '{2}'.", formElement.FormName(), tagElement.TagName(), xpath);

          //strip "@#" out of norletec tag name
          try {
            var xmlTagname   = tagElement.TagName();
            // Takes the first field whose tag name contains the XML tag name, ignoring case. When
            // none does, field is null, and the exception on the next line is caught and logged
            // below.
            var field        = formDef.AllFields.FirstOrDefault(f => f.TagName.IndexOf(xmlTagname, 0, StringComparison.InvariantCultureIgnoreCase) >= 0);
            var norletecTagname   = field.TagName;
            Match match;
            int   num;
            // Each "@n" is replaced by argument n of the parsed command line until none remain;
            // for example, "IMG@1" with argument 1 "PHT" becomes "IMGPHT". Replace swaps every
            // occurrence of that exact match at once.
            while (_replicatedNumRegEx.IsMatch(norletecTagname)) {
              match        = _replicatedNumRegEx.Match(norletecTagname);
              num          = Int32.Parse(match.Groups[1].Value);
              norletecTagname = norletecTagname.Replace(match.Value, formDef.Info.ParsedCommandLine[num]);
            }
            // %NUM% becomes the replicated index, which is 1 for non-replicated forms.
            norletecTagname = norletecTagname.Replace("%NUM%", replicatedIndex.ToString());


            var groupName = String.Empty;
            // The group index is read from the field's original tag name, not the expanded one. A
            // ".0" suffix selects argument 1 of the parsed command line because the index is
            // offset by one. Without a suffix, groupName stays empty.
            var tagMatch  = _imageIndexRegEx.Match(field.TagName);
            if (tagMatch.Success) {
              var groupIndex = Int32.Parse(tagMatch.Groups["num"].Value) + 1;
              groupName      = formDef.Info.ParsedCommandLine[groupIndex].Replace("%NUM%", replicatedIndex.ToString());
            }

            var norletecSubPath = String.Format(@"\IMAGES\{0}\IMAGE", groupName);
            var norletecThumbSubPath = String.Format(@"\IMAGES\{0}\THUMBNAIL", groupName);
            // The redirector XPath is evaluated relative to the tag element, to find the element
            // that holds the image data.
            var imageElement = tagElement.XPathSelectElement(xpath);
            
            // Tag data is written before the bytes, and it is written even when the element yields
            // no image or thumbnail.
            Translator._reportFile.WriteTagData(norletecTagname, groupName, field.Flags, field.Format);

            var imageBytes = imageElement.ImageBinaryValue();
            // Null bytes are skipped, so a missing image or thumbnail writes nothing at its path.
            if (null != imageBytes) {
              Translator._reportFile.WriteAllBytes(norletecSubPath, imageBytes);
            }

            var thumbBytes = imageElement.ThumbnailBinaryValue();
            if (null != thumbBytes) {
              Translator._reportFile.WriteAllBytes(norletecThumbSubPath, thumbBytes);
            }
          }
          catch (Exception ex) {
            Translator.AddErrorMessage(ex, "Error processing image tag, error '{0}'.", ex.Message);
          }
        }//for each img tag
      }
      protected bool IsRedirector(string xPath) {
        // A plain substring test: any value containing this text counts as a redirector.
        return xPath.Contains("attachments/attachment[@key=");
      }
    }

    /// <summary>
    /// Handles the fixed set of single-instance photo and map pages. Each page maps to one form Id
    /// and is always written with index 1.
    /// </summary>
    internal class NonReplicatedImageFormStrategy : ImageFormStrategy {
      /// <summary>
      /// Keys are compared ignoring case, like the replicated pages' names.
      /// </summary>
      private readonly IDictionary<string, string> _canHandleFormIds = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) {
        { "subjectphotopage",     "SUB3" },
        { "compsphotopage1",      "CP13" },
        { "compsphotopage2",      "CP23" },
        { "locationmappage",      "LMAP" }
      };

      public NonReplicatedImageFormStrategy(Xml2NorletecImageUtils translator)
        : base(translator) {
      }

      public override bool CanHandleToNorletec(XElement formElement) {
        if (!base.CanHandleToNorletec(formElement)) {
          return false;
        }

        var id = formElement.FormName();
        return _canHandleFormIds.ContainsKey(id);
      }
      public override void HandleToNorletec(XElement formElement) {
        Translator.AddInfoMessage("Handing non replicated image form: '{0}'.", formElement.FormName());

        // This lookup relies on CanHandleToNorletec having accepted the name; an unknown name
        // would throw here.
        var formId     = _canHandleFormIds[formElement.FormName()];
        var formDef    = Translator.FormDefinitionFactory.GetFormDefinition(formId);
        // A missing definition is logged and the form is skipped, which leaves config.ini
        // unchanged.
        if (null == formDef) {
          Translator.AddErrorMessage("Unable to get form definition for form Id: '{0}'", formId);
          return;
        }

        AddToConfigIniIfNeeded(formDef);
        
        HandleToNorletec(formElement, formDef, 1);
      }
    }

    /// <summary>
    /// Handles pages that may appear several times, and numbers each copy by how many config.ini
    /// entries its form Id already has.
    /// </summary>
    internal class ReplicatedImageFormStrategy : ImageFormStrategy {
      /// <summary>
      /// This dictionary uses the default comparer, but GetFormId compares keys ignoring case
      /// itself, so the case of form names does not matter.
      /// </summary>
      private readonly IDictionary<string, string> _canHandleFormIds = new Dictionary<string, string> {
        { "photopage",            "PHT3" },
        { "extramappage",         "EMAP" }
      };

      public ReplicatedImageFormStrategy(Xml2NorletecImageUtils translator)
        : base(translator) {
      }

      public override bool CanHandleToNorletec(XElement formElement) {
        if (!base.CanHandleToNorletec(formElement)) {
          return false;
        }

        return !String.IsNullOrEmpty(GetFormId(formElement));
      }
      public override void HandleToNorletec(XElement formElement) {
        Translator.AddInfoMessage("Handing replicated image form: '{0}'.", formElement.FormName());

        var formId     = GetFormId(formElement);
        // Counts the existing pack entries for this form Id. The first photo page sees 0, is
        // written as copy 1 and adds an entry, so the next one sees 1 and becomes copy 2. Entries
        // already present in an opened report are counted as well.
        var replIndex  = Translator._reportFile.DefaultConfigIniFile.PakEntryList.Count(p => 0 == String.Compare(p.Moniker, formId, StringComparison.OrdinalIgnoreCase));
        var formDef    = Translator.FormDefinitionFactory.GetFormDefinition(formId, replIndex);
        
        if (null == formDef) {
          Translator.AddErrorMessage("Unable to get form definition for form Id: '{0}', replicated index: {1}", formId, replIndex);
          return;
        }

        // The config entry and the images use replIndex + 1, while the definition lookup above
        // uses the 0-based replIndex.
        AddToConfigIniIfNeeded(formDef, replIndex + 1);

        HandleToNorletec(formElement, formDef, replIndex + 1);
      }

      /// <summary>
      /// Matches on a name prefix ignoring case, so "PhotoPage 2" maps to the same Id as
      /// "PhotoPage". Returns empty when nothing matches, which CanHandleToNorletec treats as "not
      /// mine".
      /// </summary>
      private string GetFormId(XElement formElement) {
        //each replicated form, matches the beginning of the forms instance name, 
        //ie. "PhotoPage" matches "PhotoPage" (1) & "PhotoPage 2" (2).
        foreach (var key in _canHandleFormIds.Keys) {
          var name = formElement.FormName();
          // Names shorter than the key are skipped so that Substring cannot run past the end of
          // the name.
          if (name.Length < key.Length) {
            continue;
          }
          var sub  = name.Substring(0, key.Length);
          var comp = String.Compare(key, sub, StringComparison.OrdinalIgnoreCase);
          // The first key whose prefix matches wins, in dictionary enumeration order.
          if (0 == comp) {
            return _canHandleFormIds[key];
          }
        }
        return String.Empty;
      }
    }
  }
}

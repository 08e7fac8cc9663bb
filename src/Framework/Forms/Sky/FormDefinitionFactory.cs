/*
 * Resolves form definitions through a REST client or, when none is given, from files in the form
 * manager's forms folder. Locally, a .formdef file is used when present, otherwise a .form file is
 * converted on demand. A few forms with several instances map to numbered variant ids.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using NORLETEC.Framework.SOA;

namespace NORLETEC.Framework.Forms.Sky
{
  internal class FormDefinitionFactory : IFormDefinitionFactory
  {
    public IFormsServiceRestClient RestClient { get; private set; }
    public IFormDefinitionConverter Converter { get; private set; }

    private IFormFileManager _formFileManager;
    public IFormFileManager FormFileManager
    { 
      get 
      {
        // Created lazily, so a default manager exists even if none was assigned.
        if( _formFileManager == null ) {
          _formFileManager = new FormFileManager();
        }
        return _formFileManager;
      }
      set 
      {
        _formFileManager = value;
      }
    }

    /// <summary>
    /// Forms that have per-instance variants; matching ignores case.
    /// </summary>
    private IList<string> SpecialForms = new List<string> { "PHT3", "PHT3L", "PHT4", "PHT4L" };

    public FormDefinitionFactory( IFormsServiceRestClient restClient )
    {
      RestClient = restClient;
    }

    public IEnumerable<FormDefinitionInfo> AllFormDefInfos
    {
      get {
        if( RestClient == null ) {
          IList<FormDefinitionInfo> infos = new List<FormDefinitionInfo>();
          // Each local entry carries only FormId and DesignCommandLine; the other fields keep
          // their defaults.
          string[] files = Directory.GetFiles( FormFileManager.FormsFolder, "*.form" );
          foreach( string file in files ) {
            IFormPeekInfo info = FormFileManager.PeekFormByFilename( file, false );
            infos.Add( new FormDefinitionInfo { FormId = info.FormId, DesignCommandLine = info.CommandLine } );
          }
          return infos;
        }
        return RestClient.GetAllFormInfoDtos().Select( d => d.Info );
      }
    }

    public FormDefinition GetFormDefinition( string formId, int instance )
    {
      if( SpecialForms.Contains( formId, StringComparer.OrdinalIgnoreCase ) ) {
        // Instances 0 to 2 map to suffixes _1 to _3, and instance 3 or above falls back to the
        // first variant: PHT3 with instance 1 gives PHT3_2, and with instance 5 gives PHT3_1.
        if( instance >= 3 ) {
          instance = 0;
        }

        return GetFormDefinition( string.Format( "{0}_{1}", formId, instance + 1 ) );
      }

      return GetFormDefinition( formId );
    }

    public string GetFormName( string formId, int instance )
    {
      if( SpecialForms.Contains( formId, StringComparer.OrdinalIgnoreCase ) ) {
        // Uses the same mapping as GetFormDefinition(formId, instance), so names and definitions
        // stay in step.
        if( instance >= 3 ) {
          instance = 0;
        }

        return string.Format( "{0}_{1}", formId, instance + 1 );
      }

      return formId;
    }

    public FormDefinition GetFormDefinition( string formId )
    {
      if( RestClient == null ) {
        return GetFromLocal( formId );
      }

      return GetFromService( formId );
    }

    private FormDefinition GetFromLocal( string formId )
    {
      if( FormFileManager == null ) {
        FormFileManager = new FormFileManager();
      }

      string formDefFile = Path.Combine( FormFileManager.FormsFolder, formId + ".formdef" );
      // .formdef is checked before .form, so a prebuilt definition takes precedence over
      // converting the source form.
      if( File.Exists( formDefFile ) ) {
        return FormDefinition.FromFile( formDefFile );
      }

      string formFile = Path.Combine( FormFileManager.FormsFolder, formId + ".form" );
      if( File.Exists( formFile ) ) {
        // The converter is created once and kept for later calls.
        if( Converter == null ) {
          Converter = new FormDefinitionConverter();
        }
        return Converter.FromForm( formFile );
      }

      // Null when neither file exists, so callers must handle a missing form.
      return null;
    }

    private FormDefinition GetFromService( string formId )
    {
      return RestClient.GetFormDefinition( formId );
    }
  }
}

/*
 * Compiles each form's generated script once into an in-memory assembly and sends display,
 * location and size calls to it by form id and method id. Results are cached per form id. Each
 * call falls back to the caller's default when the form is unknown or has no events instance.
 */
using System;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.Collections.Generic;
using System.CodeDom.Compiler;

namespace NORLETEC.Framework.Forms.Sky
{
  internal class FormScriptHost : IFormScriptHost
  {
    public CompilerResults AddScript( string formId, string scriptSource )
    {
      // A second AddScript for the same id returns the first results and ignores the new source.
      if( _formEvents.ContainsKey( formId ) ) {
        return _formEvents[formId].Results;
      }

      FormEventsInfo info = new FormEventsInfo { Results = CompileScript( scriptSource ) };
      _formEvents.Add( formId, info );

      return info.Results;
    }

    public bool CallOnDisplay( IScriptDataSource dataSource, string formId, int methodId )
    {
      // Falls back to true when no script result is available.
      return CallOnDisplay( dataSource, formId, methodId, true );
    }

    public bool CallOnDisplay( IScriptDataSource dataSource, string formId, int methodId, bool defaultValue )
    {
      // Unknown form ids and scripts that did not compile are not an error; the caller's default
      // is used.
      if( !_formEvents.ContainsKey( formId ) || null == _formEvents[formId].FormEvents ) {
        return defaultValue;
      }

      return _formEvents[formId].FormEvents.OnDisplay( dataSource, methodId, defaultValue );
    }

    public Point CallOnLocation( IScriptDataSource dataSource, string formId, int methodId, Point defaultValue )
    {
      if( !_formEvents.ContainsKey( formId ) || null == _formEvents[formId].FormEvents ) {
        return defaultValue;
      }

      return _formEvents[formId].FormEvents.OnLocation( dataSource, methodId, defaultValue );
    }

    public Size CallOnSize( IScriptDataSource dataSource, string formId, int methodId, Size defaultValue )
    {
      if( !_formEvents.ContainsKey( formId ) || null == _formEvents[formId].FormEvents ) {
        return defaultValue;
      }

      return _formEvents[formId].FormEvents.OnSize( dataSource, methodId, defaultValue );
    }

    private CompilerResults CompileScript( string scriptSource )
    {
      string language = CodeDomProvider.GetLanguageFromExtension( ".cs" );
      CodeDomProvider provider = CodeDomProvider.CreateProvider( language );
      // Compiled in memory as a library without debug information, not as an executable.
      CompilerParameters parameters = new CompilerParameters { GenerateExecutable = false, GenerateInMemory = true, IncludeDebugInformation = false, };
      Assembly assembly = Assembly.GetExecutingAssembly();
      // The running assembly is referenced by file name so the script can see EventsBase and
      // IScriptDataSource; System.Drawing supplies Point and Size.
      parameters.ReferencedAssemblies.Add( Path.GetFileName( assembly.Location ) );
      parameters.ReferencedAssemblies.Add( "System.dll" );
      parameters.ReferencedAssemblies.Add( "System.Drawing.dll" );

      return provider.CompileAssemblyFromSource( parameters, new[] { scriptSource } );
    }

    /// <summary>
    /// Form ids are matched ignoring case under the current culture.
    /// </summary>
    private IDictionary<string, FormEventsInfo> _formEvents = new Dictionary<string, FormEventsInfo>( StringComparer.CurrentCultureIgnoreCase );
  }
}

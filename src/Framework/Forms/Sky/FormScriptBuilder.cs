/*
 * Collects OnDisplay, OnLocation and OnSize expressions with their defaults and generates C#
 * source for one class that derives from EventsBase, with one method per expression. Each Add call
 * returns an integer id, and that same number is used to build the method name. A caller later
 * passes the id to FormScriptHost as methodId. CreateSource reads the collected expressions
 * without clearing them.
 */
using System.Collections.Generic;
using System.Drawing;

namespace NORLETEC.Framework.Forms.Sky
{
  internal class FormScriptBuilder : IFormScriptBuilder
  {
    public int AddOnDisplay( string expression, bool defaultValue )
    {
      // Keys follow the insertion count, so the first display expression gets 0 and the second
      // gets 1; the three kinds are numbered independently.
      int key = _onDisplays.Count;

      _onDisplays.Add( key, new OnDisplayExpressionInfo { Expression = expression, Default = defaultValue } );
      return key;
    }

    public int AddOnLocation( string expression, Point defaultValue )
    {
      int key = _onLocations.Count;

      _onLocations.Add( key, new OnLocationExpressionInfo { Expression = expression, Default = defaultValue } );
      return key;
    }

    public int AddOnSize( string expression, Size defaultValue )
    {
      int key = _onSizes.Count;

      _onSizes.Add( key, new OnSizeExpressionInfo { Expression = expression, Default = defaultValue } );
      return key;
    }

    public string CreateSource( string formId )
    {
      IEnumerable<string> dispFxs = BuildMethods( _onDisplays, OnDisplayTemplate, EventsBase.OnDisplayName );
      IEnumerable<string> locFxs = BuildMethods( _onLocations, OnLocationTemplate, EventsBase.OnLocationName );
      IEnumerable<string> sizeFxs = BuildMethods( _onSizes, OnSizeTemplate, EventsBase.OnSizeName );

      // The class is named EventsFor plus the form id, for example EventsForPHT3_1.
      string source = ClassTemplate.Replace( "{{class-name}}", string.Format( "EventsFor{0}", formId ) );
      source = AddMethods( source, dispFxs, "// OnDisplay\r\n" );
      source = AddMethods( source, locFxs, "// OnLocation\r\n" );
      source = AddMethods( source, sizeFxs, "// OnSize\r\n" );

      return source;
    }

    private string AddMethods( string source, IEnumerable<string> fxs, string insertToken )
    {
      foreach( string fx in fxs ) {
        // Each method goes right after the marker comment, ahead of those inserted earlier, so the
        // class lists methods in reverse order of addition; if the marker is absent the method is
        // dropped.
        int index = source.IndexOf( insertToken );
        if( -1 != index ) {
          source = source.Insert( index + insertToken.Length, fx );
        }
      }

      return source;
    }

    private IEnumerable<string> BuildMethods( IDictionary<int, ExpressionInfo> expressions, string template, string baseName )
    {
      IList<string> methods = new List<string>();
      foreach( int key in expressions.Keys ) {
        string methodName = EventsBase.BuildEventName( baseName, key );
        // Placeholders are replaced as plain text: the expression is pasted as-is and can use the
        // dataSource parameter and the local Default variable.
        string method = template
          .Replace( "{{method-name}}", methodName )
          .Replace( "{{default}}", expressions[key].DefaultToScript() )
          .Replace( "{{expression}}", expressions[key].Expression );
        methods.Add( method );
      }

      return methods;
    }

    private string ClassTemplate
    {
      get {
        // The marker comments here must match the insert tokens in CreateSource exactly, including
        // the CRLF line endings.
        return "using System;\r\nusing System.Drawing;\r\nusing NORLETEC.Framework.Forms.Sky;\r\n\r\nnamespace NORLETEC.FormDefinitionScript\r\n{\r\n   public class {{class-name}} : EventsBase\r\n   {\r\n      // OnDisplay\r\n\r\n      // OnLocation\r\n\t  \r\n      // OnSize\r\n   }\r\n}\r\n";
      }
    }

    private string OnDisplayTemplate
    {
      get {
        return "public bool {{method-name}}( IScriptDataSource dataSource ){ bool Default = {{default}}; return {{expression}}; }\r\n";
      }
    }

    private string OnLocationTemplate
    {
      get {
        return "public Point {{method-name}}( IScriptDataSource dataSource ){ Point Default = {{default}}; return {{expression}}; }\r\n";
      }
    }

    private string OnSizeTemplate
    {
      get {
        return "public Size {{method-name}}( IScriptDataSource dataSource ){ Size Default = {{default}}; return {{expression}}; }\r\n";
      }
    }

    private IDictionary<int, ExpressionInfo> _onDisplays = new Dictionary<int, ExpressionInfo>();
    private IDictionary<int, ExpressionInfo> _onLocations = new Dictionary<int, ExpressionInfo>();
    private IDictionary<int, ExpressionInfo> _onSizes = new Dictionary<int, ExpressionInfo>();
  }
}

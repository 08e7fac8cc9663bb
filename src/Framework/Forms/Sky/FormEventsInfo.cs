/*
 * Holds the compiler results for one form's script. On first access it creates an instance of the
 * first type in the compiled assembly as that form's EventsBase, then caches it.
 */
using System;
using System.Linq;
using System.Reflection;
using System.CodeDom.Compiler;

namespace NORLETEC.Framework.Forms.Sky
{
  internal class FormEventsInfo
  {
    // Stored
    public CompilerResults Results { get; set; }

    // Calculated
    public Assembly Assembly
    {
      get {
        if( Results == null ) {
          return null;
        }
        return Results.CompiledAssembly;
      }
    }

    private EventsBase _formEvents;
    public EventsBase FormEvents {
      get {
        GetFormEvents();
        return _formEvents;
      }
    }

    private void GetFormEvents()
    {
      if( _formEvents != null ) {
        return;
      }

      if( null == Assembly ) {
        return;
      }

      // The source from FormScriptBuilder declares one class, which is taken as the events class.
      Type type = Assembly.GetTypes().FirstOrDefault();
      if( null == type ) {
        return;
      }

      _formEvents = (EventsBase)Activator.CreateInstance( type );
    }
  }
}

/*
 * Builds a FormDefinition from a form file or a loaded IForm. It copies header fields into a
 * FormDefinitionInfo, renders each page onto one capture canvas, and collects the renderer's
 * status messages. If an attacher is set, it then works on the finished definition.
 */
using System;
using System.Collections.Generic;

namespace NORLETEC.Framework.Forms.Sky
{
  internal class FormDefinitionConverter : IFormDefinitionConverter
  {
    public bool LogToDebug { get; set; }
    public ITagDescriptionAttacher Attacher { get; set; }
    public List<SOA.StatusMessage> Messages { get; private set; }

    public FormDefinitionConverter() : this( null ) { }
    public FormDefinitionConverter( ITagDescriptionAttacher attacher )
    {
      Attacher = attacher;
      Messages = new List<SOA.StatusMessage>();
    }

    public FormDefinition FromForm( string formFilename )
    {
      return FromForm( new Form( formFilename ) );
    }

    public FormDefinition FromForm( IForm form )
    {
      FormDefinitionInfo info = new FormDefinitionInfo();
      info.FormId = form.FormId;
      info.Description = form.Description;
      info.CommonRoot = form.CommonRoot;
      info.DesignCommandLine = form.ActualCommandLine;

      info.Icon = form.Header.Icon;
      // IconType holds the enum member name of the icon, or null when the value has no named
      // member.
      info.IconType = Enum.GetName( typeof( StockFormIcon ), form.Header.Icon );
      info.IsMain = form.Header.IsMain;
      info.IsReplicated = form.Header.IsReplicated;
      info.IsSupplemental = form.Header.IsSupplemental;

      FormDefinition formDefinition = new FormDefinition( info );
      formDefinition.TagDataPaths = new List<string>( form.TagDataPaths );

      // Render
      IElementGeneratorCanvas canvas = new CaptureCanvas { LogToDebug = LogToDebug };
      IPageRenderer pageRenderer = new PageRenderer();

      // Cleared on each call, so Messages holds only the most recent conversion's output.
      Messages.Clear();
      int pageNumber = 1;
      foreach( IPage page in form.Pages ) {
        Messages.AddRange( pageRenderer.Render( page, canvas ) );
        // The single canvas is reused for all pages, so its PageDefinition is read and linked
        // right after each Render and before the next page is drawn.
        canvas.PageDefinition.Parent = formDefinition;
        canvas.PageDefinition.PageType = (PageType)(ushort)page.PageType;
        // Page numbers start at 1 and follow the order of form.Pages.
        canvas.PageDefinition.PageNumber = pageNumber++;
        formDefinition.Add( canvas.PageDefinition );
      }

      if( Attacher != null ) {
        Attacher.Attach( formDefinition );
      }

      return formDefinition;
    }
  }
}

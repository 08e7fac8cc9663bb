/*
 * Each ExpressionInfo pairs a script expression with a default value and turns that default into
 * C# source text for the generated event methods. Subclasses check the runtime type of Default and
 * throw InvalidOperationException when it does not match what they render.
 */
namespace NORLETEC.Framework.Forms.Sky
{
  internal abstract class ExpressionInfo
  {
    public string Expression { get; set; }
    public object Default { get; set; }

    public abstract string DefaultToScript();
  }

  internal class OnDisplayExpressionInfo : ExpressionInfo
  {
    public override string DefaultToScript()
    {
      if( !( Default is bool ) ) {
        throw new System.InvalidOperationException( "Default is not of type bool." );
      }
      // Emits lowercase literals so the text is valid C# after "bool Default =" in the generated
      // method.
      return ( (bool)Default ) ? "true" : "false";
    }
  }

  internal class OnLocationExpressionInfo : ExpressionInfo
  {
    public override string DefaultToScript()
    {
      if( !( Default is System.Drawing.Point ) ) {
        throw new System.InvalidOperationException( "Default is not of type Point." );
      }
      // A Point of (3, 7) becomes " new Point( 3, 7 )"; the generated class imports
      // System.Drawing, so the short type name resolves.
      return string.Format( " new Point( {0}, {1} )", ( (System.Drawing.Point)Default ).X, ( (System.Drawing.Point)Default ).Y );
    }
  }

  internal class OnSizeExpressionInfo : ExpressionInfo
  {
    public override string DefaultToScript()
    {
      if( !( Default is System.Drawing.Size ) ) {
        throw new System.InvalidOperationException( "Default is not of type Size." );
      }
      return string.Format( " new Size( {0}, {1} )", ( (System.Drawing.Size)Default ).Width, ( (System.Drawing.Size)Default ).Height );
    }
  }
}

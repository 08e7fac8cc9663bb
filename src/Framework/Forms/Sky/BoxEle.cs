/*
 * Records a box element as its position and one of the predefined box types, shown read-only under
 * a Box category in a property grid.
 */
using System.ComponentModel;
using NORLETEC.Framework.Forms.Designer;

namespace NORLETEC.Framework.Forms.Sky
{
    public class BoxEle : Element
    {
        public override string Name
        {
            get { return "Box"; }
        }

        public override string Attributes
        {
            get { return string.Empty; }
        }

        [Category("Box")]
        [ReadOnly(true)]
        public BoxType BoxType { get; set; }

        public override string ToString()
        {
            return string.Format("Box @[{0},{1}], BoxType = {2}", Position.X, Position.Y, BoxType);
        }
    }
}

/*
 * Base for every recorded page element: a fixed display name and attribute string, a position
 * hidden from the property grid, and three event strings the grid shows.
 */
using System.ComponentModel;
using System.Drawing;

namespace NORLETEC.Framework.Forms.Sky
{
    public abstract class Element
    {
        [Browsable(false)]
        public abstract string Name { get; }

        [Browsable(false)]
        public abstract string Attributes { get; }

        [ReadOnly(true)]
        [Browsable(false)]
        [Category("Element")]
        public Point Position { get; set; }

        [Category("Events")]
        public string OnDisplay { get; set; }

        [Category("Events")]
        public string OnLocation { get; set; }

        [Category("Events")]
        public string OnSize { get; set; }
    }
}

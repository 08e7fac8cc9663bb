using NORLETEC.Framework.Forms.Collections;
using NORLETEC.Framework.InteropServices;

namespace NORLETEC.Framework.Forms.Sky {
    /// <summary>A canvas that builds a page definition.</summary>
    internal interface IElementGeneratorCanvas : IAbstractCanvas {
        /// <summary>
        /// The page definition built by the drawing commands played between Begin and End.
        /// </summary>
        PageDefinition PageDefinition { get; }
    }
}

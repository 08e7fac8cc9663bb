using System.Collections.Generic;

using NORLETEC.Framework.Forms.Designer;
using NORLETEC.Framework.Forms.Sky;
using NORLETEC.Framework.InteropServices;
using NORLETEC.Framework.PInvoke;
using NORLETEC.Framework.SOA;

namespace NORLETEC.Framework.Forms.Sky {
    /// <summary>Prints form pages.</summary>
    internal interface IPageRenderer {
        /// <summary>Obtains pixel measurements using the given parameter. Use 
        /// the pixel measurement as a scale to convert VMI and HMI to pixels.
        /// </summary>
        IEnumerable<StatusMessage> Render(IPage page, IAbstractCanvas canvas);
    }
}

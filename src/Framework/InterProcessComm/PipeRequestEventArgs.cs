using System;

namespace NORLETEC.Framework.InterProcessComm {
    /// <summary>A request that came in over a pipe.</summary>
    internal class PipeRequestEventArgs : EventArgs {
    }
}

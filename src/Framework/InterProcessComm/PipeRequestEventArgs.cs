using System;

namespace NORLETEC.Framework.InterProcessComm {
    /// <summary>A request that came in over a pipe; the handler sets the response sent back.</summary>
    internal class PipeRequestEventArgs : EventArgs {
        public PipeRequestEventArgs(string request) {
            Request = request;
        }

        public string Request { get; private set; }

        public string Response { get; set; }
    }
}

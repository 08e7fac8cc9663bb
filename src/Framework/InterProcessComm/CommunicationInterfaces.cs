/*
 * Declares the parts of a pipe-based inter-process channel. A disposable connection reads and
 * writes text or bytes and reports its state, a server-side manager listens on a named pipe and
 * receives a request handler through Initialize, and a disposable client channel sends a request
 * as a string, stream or object. Also declares structs in the layout of the Win32
 * SECURITY_ATTRIBUTES and SECURITY_DESCRIPTOR.
 */
using System;
using System.IO;

namespace NORLETEC.Framework.InterProcessComm {
    /// <summary>The state of an inter-process connection.</summary>
    internal enum InterProcessConnectionState {
        /// <summary>
        /// Most states come in pairs, an in-progress state followed by its finished one, such as
        /// Writing then WroteData.
        /// </summary>
        NotSet,
        Error,

        Creating,
        Created,

        WaitingForClient,
        ConnectedToClient,

        ConnectingToServer,
        ConnectedToServer,

        Reading,
        ReadData,

        Writing,
        WroteData,

        Flushing,
        FlushedData,

        Disconnecting,
        Disconnected,

        Closing,
        Closed
    }

    /// <summary>Handles inter-process connections.</summary>
    internal interface IInterProcessConnection : IDisposable {

        /// <summary>The handle to the named pipe.</summary>
        int NativeHandle { get; }

        void Connect();

        void Close();

        string Read();
        byte[] ReadBytes();
    
        void Write(string text);
        void WriteBytes(byte[] bytes);

        InterProcessConnectionState GetState();

    }

    /// <summary>Manages the server side pipe channels.</summary>
    internal interface IChannelManager {
        string PipeName { get; set; }

        event EventHandler<PipeRequestEventArgs> PipeRequestHandler;

        void Initialize(EventHandler<PipeRequestEventArgs> pipeRequestHandler);
        void Stop();
        string HandleRequest(string request);

        bool Listen { get; set; }

        void WakeUp();
        void RemoveServerChannel(object param);
    }

    /// <summary>Sends requests to the server.</summary>
    internal interface IClientChannel : IDisposable {
        string HandleRequest(string request);
        string HandleRequest(Stream request);
        object HandleRequest(object request);
        IClientChannel Create();
    }

    internal struct SECURITY_ATTRIBUTES {
        public int nLength;
        public IntPtr lpSecurityDescriptor;
        /// <summary>
        /// Under default marshalling a bool field becomes a 4-byte Win32 BOOL.
        /// </summary>
        public bool bInheritHandle;
    }

    /// <summary>
    /// All fields are private, so managed code cannot set them; their order follows the Win32
    /// descriptor.
    /// </summary>
    internal struct SECURITY_DESCRIPTOR {
        private byte Revision;
        private byte Sbz1;
        private ushort Control;
        private IntPtr Owner;
        private IntPtr Group;
        private IntPtr Sacl;
        private IntPtr Dacl;
    }
}

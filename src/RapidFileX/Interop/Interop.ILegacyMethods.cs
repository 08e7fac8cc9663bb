/*
 * Declares a COM interface through which managed code calls a native storage component. Calls go
 * by virtual-table slot through IUnknown, so the methods must keep the order, signatures and
 * return types the native object expects. Most methods take or return plain int values, passed in
 * parameters named hStorage or hStream, rather than managed objects. String arguments cross the
 * boundary as null-terminated ANSI text.
 */
namespace NORLETEC.RapidFileX.Interop
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The Guid must equal the interface identifier the native object answers to in QueryInterface.
    /// With InterfaceIsIUnknown, each method maps to a slot by its place in this declaration, so
    /// inserting, removing or reordering members shifts every later call onto the wrong native
    /// method.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("B190D93C-8619-4EC8-B879-D39AE1C5A06C")]
    internal interface ILegacyMethods
    {
        /// <summary>
        /// LPStr marshals each string as ANSI in the current code page. Characters that code page
        /// cannot represent may be replaced by best-fit or substitute characters before the native
        /// side sees them.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        int OpenRapid([In, MarshalAs(UnmanagedType.LPStr)] string pszRapidFile, [In, MarshalAs(UnmanagedType.LPStr)] string pszMode);
        [MethodImpl(MethodImplOptions.InternalCall)]
        int OpenRapidEx([In, MarshalAs(UnmanagedType.LPStr)] string pszRapidFile, [In] uint dwMode);
        [MethodImpl(MethodImplOptions.InternalCall)]
        int SetLicense([In, MarshalAs(UnmanagedType.LPStr)] string pszLicenseString);
        [MethodImpl(MethodImplOptions.InternalCall)]
        int CloseRapid([In] int hStorage);
        [MethodImpl(MethodImplOptions.InternalCall)]
        int FlushRapid([In] int hStorage);
        [MethodImpl(MethodImplOptions.InternalCall)]
        int MkDir([In] int hStorage, [In, MarshalAs(UnmanagedType.LPStr)] string pszPath);
        [MethodImpl(MethodImplOptions.InternalCall)]
        int ChDir([In] int hStorage, [In, MarshalAs(UnmanagedType.LPStr)] string pszPath);
        [MethodImpl(MethodImplOptions.InternalCall)]
        int RmDir([In] int hStorage, [In, MarshalAs(UnmanagedType.LPStr)] string pszPath);
        /// <summary>
        /// For an LPStr return value, the marshaler copies the returned native string into a new
        /// managed string. It then frees the native pointer with CoTaskMemFree. The szBuf argument
        /// is marked In, so text the native side writes into that buffer does not flow back into
        /// the caller's string.
        /// </summary>
        [return: MarshalAs(UnmanagedType.LPStr)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        string GetCWD([In] int hStorage, [In, MarshalAs(UnmanagedType.LPStr)] string szBuf, [In] int iBufLen);
        [MethodImpl(MethodImplOptions.InternalCall)]
        int Rename([In] int hStorage, [In, MarshalAs(UnmanagedType.LPStr)] string pszOldName, [In, MarshalAs(UnmanagedType.LPStr)] string pszNewName);
        /// <summary>
        /// ffblk is passed as a plain int by value, not as a structure, and FindNext receives the
        /// same kind of value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        int FindFirst([In] int hStorage, [In, MarshalAs(UnmanagedType.LPStr)] string pszPathName, [In] int ffblk, [In] ushort wAttrib);
        [MethodImpl(MethodImplOptions.InternalCall)]
        int FindNext([In] int hStorage, [In] int ffblk);
        [MethodImpl(MethodImplOptions.InternalCall)]
        int Open([In] int hStorage, [In, MarshalAs(UnmanagedType.LPStr)] string pszPathAndName, [In, MarshalAs(UnmanagedType.LPStr)] string pszMode);
        /// <summary>
        /// The password is passed together with a separate length, iLen, instead of relying only on
        /// the string terminator.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        int OpenEx([In] int hStorage, [In, MarshalAs(UnmanagedType.LPStr)] string pszPathAndName, [In] ushort wFlags, [In, MarshalAs(UnmanagedType.LPStr)] string pszPassword, [In] int iLen);
        [MethodImpl(MethodImplOptions.InternalCall)]
        int Seek([In] int hStream, [In] uint dwOffset, [In] int iWhence);
        /// <summary>
        /// Passing ref byte hands over the address of a single byte. A caller supplying an array
        /// passes ref buffer[0] so the native side receives the array's start. Both wSize and n are
        /// ushort, so each is limited to 0 through 65535.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        uint Write([In] ref byte pData, [In] ushort wSize, [In] ushort n, [In] int hStream);
        [MethodImpl(MethodImplOptions.InternalCall)]
        uint Read([In] ref byte pData, [In] ushort wSize, [In] ushort n, [In] int hStream);
        [return: MarshalAs(UnmanagedType.LPStr)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        string GetS([In, MarshalAs(UnmanagedType.LPStr)] string pszS, [In] int iN, [In] int hStream);
        [MethodImpl(MethodImplOptions.InternalCall)]
        int PutS([In, MarshalAs(UnmanagedType.LPStr)] string pszS, [In] int hStream);
        [MethodImpl(MethodImplOptions.InternalCall)]
        int Flush([In] int hStream);
        /// <summary>
        /// Close is declared void, so unlike the other calls it returns no status to check.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Close([In] int hStream);
        [MethodImpl(MethodImplOptions.InternalCall)]
        int DelFile([In] int hStorage, [In, MarshalAs(UnmanagedType.LPStr)] string pszPath);
        [MethodImpl(MethodImplOptions.InternalCall)]
        uint Tell([In] int hStream);
        [MethodImpl(MethodImplOptions.InternalCall)]
        uint Length([In] int hStream);
        [MethodImpl(MethodImplOptions.InternalCall)]
        int DelDirectory([In] int hStorage, [In, MarshalAs(UnmanagedType.LPStr)] string pszPath);
        [return: MarshalAs(UnmanagedType.LPStr)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        string GetFTime([In] int lTime);
        [MethodImpl(MethodImplOptions.InternalCall)]
        int OpenRapidHandle([In] int hHandle);
        [MethodImpl(MethodImplOptions.InternalCall)]
        uint SetDirCRC([In] int hStorage);
        [MethodImpl(MethodImplOptions.InternalCall)]
        int CheckDirCRC([In] int hStorage);
        [MethodImpl(MethodImplOptions.InternalCall)]
        int Purge([In] int hStream);
        [MethodImpl(MethodImplOptions.InternalCall)]
        int ReOpen([In] int hStream, [In] ushort wFlags);
        [MethodImpl(MethodImplOptions.InternalCall)]
        int Copy([In] int hSourceStorage, [In, MarshalAs(UnmanagedType.LPStr)] string pszSourceName, [In] int hDestStorage, [In, MarshalAs(UnmanagedType.LPStr)] string pszDestName);
        [MethodImpl(MethodImplOptions.InternalCall)]
        int SetPassword([In] int hStream, [In, MarshalAs(UnmanagedType.LPStr)] string pszNewPassword, [In] int iNewLen);
        /// <summary>
        /// This GetType takes an int, so a call with an argument binds here, while the
        /// parameterless GetType() still resolves to object's.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        ushort GetType([In] int hStorage);
    }
}

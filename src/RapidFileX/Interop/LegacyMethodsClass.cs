/*
 * Exposes a registered COM class, identified by its GUID, to managed code as a creatable class.
 * Every method is an extern call that the runtime forwards to the native object. The class holds
 * no managed state. Values named as storage and stream handles are plain 32-bit integers passed by
 * value. Strings travel as null-terminated ANSI text, and byte buffers as the address of their
 * first element.
 */
namespace NORLETEC.RapidFileX.Interop {
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// ComImport with this Guid makes new LegacyMethodsClass() create the native object from its
    /// registered CLSID, and it throws a COMException if that class is not registered.
    /// ClassInterfaceType.None means no class interface is generated, so callers reach the methods
    /// through the implemented interfaces.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [Guid("FB36C92D-BAC1-416E-A9D0-CAC084D6D250")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComImport()]
    internal class LegacyMethodsClass : ILegacyMethods,LegacyMethods {
        
        /// <summary>
        /// None of these methods has a managed body: InternalCall on a ComImport class makes the
        /// runtime dispatch each call to the COM object. LPStr converts the string to ANSI, where
        /// characters outside the current code page are best-fit mapped or replaced, so non-ASCII
        /// paths may not round-trip.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int OpenRapid([In, MarshalAs(UnmanagedType.LPStr)] string pszRapidFile, [In, MarshalAs(UnmanagedType.LPStr)] string pszMode);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int OpenRapidEx([In, MarshalAs(UnmanagedType.LPStr)] string pszRapidFile, [In] uint dwMode);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int SetLicense([In, MarshalAs(UnmanagedType.LPStr)] string pszLicenseString);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int CloseRapid([In] int hStorage);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int FlushRapid([In] int hStorage);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int MkDir([In] int hStorage, [In, MarshalAs(UnmanagedType.LPStr)] string pszPath);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int ChDir([In] int hStorage, [In, MarshalAs(UnmanagedType.LPStr)] string pszPath);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int RmDir([In] int hStorage, [In, MarshalAs(UnmanagedType.LPStr)] string pszPath);
        
        /// <summary>
        /// szBuf is marked In and passed as a string, so any text the native side writes into it is
        /// not copied back. The result comes only from the return value, which the marshaler copies
        /// and then frees with CoTaskMemFree.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        public virtual extern string GetCWD([In] int hStorage, [In, MarshalAs(UnmanagedType.LPStr)] string szBuf, [In] int iBufLen);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int Rename([In] int hStorage, [In, MarshalAs(UnmanagedType.LPStr)] string pszOldName, [In, MarshalAs(UnmanagedType.LPStr)] string pszNewName);
        
        /// <summary>
        /// ffblk is an int passed by value, so the native side receives only that number, not a
        /// managed structure it could fill in.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int FindFirst([In] int hStorage, [In, MarshalAs(UnmanagedType.LPStr)] string pszPathName, [In] int ffblk, [In] ushort wAttrib);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int FindNext([In] int hStorage, [In] int ffblk);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int Open([In] int hStorage, [In, MarshalAs(UnmanagedType.LPStr)] string pszPathAndName, [In, MarshalAs(UnmanagedType.LPStr)] string pszMode);
        
        /// <summary>
        /// pszPassword is marshaled to null-terminated ANSI, and iLen is sent exactly as given
        /// rather than computed from that string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int OpenEx([In] int hStorage, [In, MarshalAs(UnmanagedType.LPStr)] string pszPathAndName, [In] ushort wFlags, [In, MarshalAs(UnmanagedType.LPStr)] string pszPassword, [In] int iLen);
        
        /// <summary>
        /// dwOffset is unsigned 32-bit, so positions run from 0 up to 4,294,967,295 and no negative
        /// offset can be expressed. Tell and Length return the same unsigned type.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int Seek([In] int hStream, [In] uint dwOffset, [In] int iWhence);
        
        /// <summary>
        /// ref byte pins the caller's byte and passes its address, so passing ref buffer[0] hands
        /// over the array's memory for the duration of the call. wSize and n are 16-bit, so each is
        /// capped at 65,535.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern uint Write([In] ref byte pData, [In] ushort wSize, [In] ushort n, [In] int hStream);
        
        /// <summary>
        /// A byte is blittable and pinned, so values the native side stores through this address
        /// land directly in the caller's array despite the In attribute.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern uint Read([In] ref byte pData, [In] ushort wSize, [In] ushort n, [In] int hStream);
        
        /// <summary>
        /// As with GetCWD, pszS is input-only, and the returned string is a separate copy of the
        /// native result.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        public virtual extern string GetS([In, MarshalAs(UnmanagedType.LPStr)] string pszS, [In] int iN, [In] int hStream);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int PutS([In, MarshalAs(UnmanagedType.LPStr)] string pszS, [In] int hStream);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int Flush([In] int hStream);
        
        /// <summary>
        /// Close returns void, so unlike the other calls it gives the caller no status to check.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Close([In] int hStream);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int DelFile([In] int hStorage, [In, MarshalAs(UnmanagedType.LPStr)] string pszPath);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern uint Tell([In] int hStream);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern uint Length([In] int hStream);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int DelDirectory([In] int hStorage, [In, MarshalAs(UnmanagedType.LPStr)] string pszPath);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        public virtual extern string GetFTime([In] int lTime);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int OpenRapidHandle([In] int hHandle);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern uint SetDirCRC([In] int hStorage);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int CheckDirCRC([In] int hStorage);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int Purge([In] int hStream);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int ReOpen([In] int hStream, [In] ushort wFlags);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int Copy([In] int hSourceStorage, [In, MarshalAs(UnmanagedType.LPStr)] string pszSourceName, [In] int hDestStorage, [In, MarshalAs(UnmanagedType.LPStr)] string pszDestName);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int SetPassword([In] int hStream, [In, MarshalAs(UnmanagedType.LPStr)] string pszNewPassword, [In] int iNewLen);
        
        /// <summary>
        /// This GetType takes a parameter, so it overloads rather than hides object.GetType, and
        /// calling GetType() with no arguments still returns the managed Type.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern ushort GetType([In] int hStorage);
    }
}

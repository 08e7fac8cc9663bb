/*
 * Imports the COM IEnumSTATSTG interface, which walks the elements of a compound file storage in
 * batches of STATSTG records.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace NORLETEC.Framework.PInvoke {

    /// <summary>Enumerates the elements of a compound file storage.</summary>
    [ComImport]
    [Guid("0000000d-0000-0000-C000-000000000046"), InterfaceType( ComInterfaceType.InterfaceIsIUnknown)]
    unsafe internal interface IEnumSTATSTG {

       /// <summary>
       /// PreserveSig returns the raw HRESULT instead of throwing, so S_FALSE, meaning fewer than
       /// celt were fetched, can be seen; pceltFetched holds the count.
       /// </summary>
       [PreserveSig]
       uint Next( uint celt,
         [MarshalAs(UnmanagedType.LPArray), Out]
           System.Runtime.InteropServices.STATSTG[] rgelt,
         out uint pceltFetched );

       void Skip(uint celt);
       void Reset();

       [return: MarshalAs(UnmanagedType.Interface)]
       IEnumSTATSTG Clone();
    }
}

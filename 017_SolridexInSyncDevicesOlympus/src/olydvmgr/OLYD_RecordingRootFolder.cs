/*
 * Declares three COM dispatch interfaces from olydvmgr for use from .NET. Their members carry
 * DispIds and runtime-implemented stubs, so their bodies come from COM interop rather than C#. One
 * interface reads storage facts such as the maximum volume count, a string per volume number and
 * the card status. One receives device notifications, string messages and error reports as
 * three-parameter callbacks, and one hands out further interfaces by interface ID.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace olydvmgr
{
    #region Declared Interop Code

    [ComImport]
    [Guid("C360BD8D-3839-4ED6-AD34-16B924BE5CDD")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IOLDMStorageOperation
    {
        [DispId(2)]
        uint NumOfMaxVolume
        {
            [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }

        /// <summary>
        /// Exposed to C# as an indexer and to other .NET languages under the name LogicalVolume;
        /// the BSTR result arrives as a managed string.
        /// </summary>
        [DispId(3), IndexerName("LogicalVolume")]
        string this[[In] uint VolNo]
        {
            [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        [DispId(5)]
        uint CardStatus
        {
            [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
    }

    [ComImport]
    [Guid("5736805D-43BE-478A-AE36-D2867252E9C5")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IOLDMDeviceNotification
    {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OnDeviceNotify([In] uint Param1, [In] uint Param2, [In] uint Param3);

        /// <summary>
        /// Same three-value shape as OnDeviceNotify, except that the third value is a BSTR string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(2)]
        void OnDeviceNotifyString([In] uint Param1, [In] uint Param2, [MarshalAs(UnmanagedType.BStr), In] string Param3);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(3)]
        void OnDeviceErrorNotify([In] uint Param1, [In] uint Param2, [In] uint Param3);
    }

    [ComImport]
    [Guid("10D853BF-C87A-4607-A2E1-BE45188A2541")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IOLDMOlympusDeviceInfo
    {
        /// <summary>
        /// Takes an interface ID by reference and returns a raw IntPtr, which the caller converts
        /// to a managed object itself.
        /// </summary>
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void QueryODIInterface([In] ref Guid riid, out IntPtr ppObject);
    }

    #endregion
}

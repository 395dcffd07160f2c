/*
 * Declares the COM interfaces through which .NET code reaches the recorder device manager. The
 * manager hands out a device enumerator and devices, and a device exposes identity properties and
 * returns further interfaces as raw pointers from QueryFunctionInterface. Those interfaces carry
 * configuration values, folder and work type name tables, and recording settings. Each is a
 * ComImport interface identified by its Guid attribute, and without an InterfaceType attribute
 * each is treated as dual. Its members therefore map to vtable slots after the seven of IUnknown
 * and IDispatch, in declaration order, so moving or inserting a member shifts every slot after it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace olydvmgr
{
    #region Declared Interop Code

    // The rest of the device manager's interop declarations, written from the calls this part
    // makes: only those members are declared, in the order of first use, so their vtable slots
    // and dispatch ids are not those of the vendor's type library. The interface ids are those
    // the part queries (Guids.cs); a COLDM interface carries the id of its default interface.

    [ComImport]
    [Guid("4EF9F698-1860-4922-BC05-4C7C424F2319")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface COLDeviceManager
    {
        /// <summary>
        /// Advise returns a cookie that is the value Unadvise takes for the same sink, so it has to
        /// be kept for as long as the sink stays registered.
        /// </summary>
        void Advise([In] IOLDMDeviceNotification pNotify, out uint pdwCookie);
        void Unadvise([In] uint dwCookie);
        void EnumDevices(out COLDMEnumDevice ppEnum);
        void GetDevice([In] uint DeviceHandle, out COLDMDevice ppDevice);
    }

    [ComImport]
    [Guid("4F33D41E-2217-49E5-B60C-B7AE15CE1512")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface COLDMEnumDevice
    {
        uint DeviceCount { get; }
        /// <summary>
        /// The device arrives as an out interface wrapped in a runtime callable wrapper;
        /// Marshal.ReleaseComObject frees its native reference without waiting for garbage
        /// collection.
        /// </summary>
        void Next(out COLDMDevice ppDevice);
    }

    /// <summary>
    /// A connected recorder; other interfaces are reached through QueryFunctionInterface.
    /// </summary>
    [ComImport]
    [Guid("D2518B38-50BA-4715-B384-9EEFA62DB4ED")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface COLDMDevice
    {
        uint DeviceHandle { get; }
        uint VenderID { get; }
        /// <summary>
        /// With BStr on the return, the runtime copies the returned BSTR into a managed string and
        /// frees the native one.
        /// </summary>
        string Product { [return: MarshalAs(UnmanagedType.BStr)] get; }
        uint ProductID { get; }
        uint Version { get; }
        string Manufacture { [return: MarshalAs(UnmanagedType.BStr)] get; }
        string SerialNumber { [return: MarshalAs(UnmanagedType.BStr)] get; }
        /// <summary>
        /// The result is a raw IntPtr rather than a wrapped interface, so the caller owns a COM
        /// reference. It must turn the pointer into an object, for example with
        /// Marshal.GetObjectForIUnknown, and release the pointer with Marshal.Release, or the
        /// reference leaks.
        /// </summary>
        void QueryFunctionInterface([In] ref Guid riid, out IntPtr ppObject);
    }

    /// <summary>
    /// Declares no members of its own; calls go through the members of IOLDMStorageOperation.
    /// </summary>
    [ComImport]
    [Guid("C360BD8D-3839-4ED6-AD34-16B924BE5CDD")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface COLDMStorageOperation : IOLDMStorageOperation
    {
    }

    [ComImport]
    [Guid("86E8EB03-6A5E-4506-B416-AA75907E6BFB")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface COLDMDVRConfiguration
    {
        string SerialID { [return: MarshalAs(UnmanagedType.BStr)] get; }
        /// <summary>
        /// The setter marshals the new value as a BSTR too, so a null string is passed as a null
        /// BSTR.
        /// </summary>
        string UserID { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }
        /// <summary>
        /// A DateTime crosses COM as an OLE Automation DATE, a double count of days, so
        /// DateTimeKind is not carried and precision below a millisecond is lost.
        /// </summary>
        DateTime DateAndTime { set; }
        /// <summary>
        /// Returns a raw pointer with the same ownership rule as QueryFunctionInterface.
        /// </summary>
        void QueryOlympusDeviceInfoEx([In] ref Guid riid, out IntPtr ppObject);
    }

    [ComImport]
    [Guid("10D853BF-C87A-4607-A2E1-BE45188A2541")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface COLDMOlympusDeviceInfo : IOLDMOlympusDeviceInfo
    {
    }

    [ComImport]
    [Guid("F0B4D2D1-3B2B-4AB7-9268-DAEDEE52F9CE")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface COLDMRecorderCoreInfo
    {
        ushort NumOfMaxVoiceFolder { get; }
        uint SupportDSSMode { get; }
        uint SupportMediaChange { get; }
    }

    /// <summary>
    /// The folder name table; names are indexed by folder number.
    /// </summary>
    [ComImport]
    [Guid("53418F54-F322-48FE-A11A-12EEB78ED482")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IOLDMFolderTableInfo
    {
        ushort NumOfMaxFolderNameTemplate { get; }

        /// <summary>
        /// IndexerName makes the accessors get_FolderName and set_FolderName instead of get_Item
        /// and set_Item. The folder number is a uint here, while the work type list is indexed by
        /// ushort.
        /// </summary>
        [IndexerName("FolderName")]
        string this[[In] uint FolderNo] { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

        void Flush();
    }

    /// <summary>
    /// Carries the same IID as IOLDMFolderTableInfo and adds no members, so a cast to either one
    /// queries the same interface id.
    /// </summary>
    [ComImport]
    [Guid("53418F54-F322-48FE-A11A-12EEB78ED482")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface COLDMFolderTableInfo : IOLDMFolderTableInfo
    {
    }

    /// <summary>
    /// The recorder's work types; names are indexed from 0.
    /// </summary>
    [ComImport]
    [Guid("FAC94433-5A9A-44C6-A9F1-EEE47466F9C3")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface COLDMWorktypeList
    {
        ushort NumOfWorktype { get; }

        [IndexerName("WorktypeName")]
        string this[[In] ushort Index] { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

        void Flush();
    }

    [ComImport]
    [Guid("DCF13F0E-CF97-412E-93FC-EE1BDA1FDABD")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface COLDMRecordSupportInfo
    {
        /// <summary>
        /// RecMode here is a uint, while COLDMVoiceRecordInfo.RecMode is a byte; they are separate
        /// properties on separate interfaces, with different widths.
        /// </summary>
        uint RecMode { get; }
    }

    [ComImport]
    [Guid("22CD5916-DF57-4272-A627-9CBDF208CA3E")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface COLDMDictationSetting
    {
        /// <summary>
        /// The declaration gives these bytes no range or meaning, so any byte value can be passed
        /// to the setters.
        /// </summary>
        byte DSSModeSetting { get; set; }
        byte DSSModeLockSetting { get; set; }
        void Flush();
    }

    [ComImport]
    [Guid("4C3494F9-E8F7-4FF4-9BCA-FE6FF1366E0F")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface COLDMBasicRecordingSetting
    {
        byte RecordingFormatSetting { get; set; }
        void Flush();
    }

    [ComImport]
    [Guid("97800013-8379-4172-983B-0D03E0F56F1F")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface COLDMVoiceRecordInfo
    {
        byte RecMode { get; set; }
        void Flush();
    }

    [ComImport]
    [Guid("518B9A39-9296-4819-82CA-E4C3480C32BE")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface COLDMGeneralMenuInfo
    {
        /// <summary>
        /// The same read-only property name also appears on COLDMBasicGeneralSetting; each is
        /// reached through its own interface id.
        /// </summary>
        byte ActiveMediaSetting { get; }
    }

    [ComImport]
    [Guid("BCD934DE-6893-4825-977E-6135F80D6D75")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface COLDMBasicGeneralSetting
    {
        byte ActiveMediaSetting { get; }
    }

    [ComImport]
    [Guid("B8EAB8E4-CDF8-4A4F-B811-7A55EA7CEC6A")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface COLDMAdvancedGeneralSetting
    {
        byte EnableRemovableMediaSetting { get; }
    }

    // Interfaces this part only fetches and releases.

    [ComImport]
    [Guid("6D769846-4799-4F8C-8F4E-7034FC432530")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface COLDMHIDOperation
    {
    }

    /// <summary>
    /// Like the other member-less interfaces here, this one can only be obtained by cast and
    /// released. A member added to it would take the first slot after the seven IUnknown and
    /// IDispatch slots.
    /// </summary>
    [ComImport]
    [Guid("8669920E-6058-4908-93AF-D737A7C05A05")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface COLDMDirectrecConfiguration
    {
    }

    [ComImport]
    [Guid("762A1072-118D-47B3-9F75-153A19F930A3")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface COLDMDirectrecConfigurationEx
    {
    }

    [ComImport]
    [Guid("3D427F0B-2973-4F6E-9328-86C8EBFC0FFB")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface COLDMAudioControl
    {
    }

    [ComImport]
    [Guid("E66EAB27-7E3C-4CFD-B8CE-0AFAF1B6C7F7")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IOLDMJobDatabaseInfo
    {
    }

    [ComImport]
    [Guid("F6B141DB-8377-44A9-B5BF-FDBF4C0EB653")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IOLDMAuthorIDTable
    {
    }

    /// <summary>
    /// Same IID as IOLDMAuthorIDTable with no added members, as with the folder table pair.
    /// </summary>
    [ComImport]
    [Guid("F6B141DB-8377-44A9-B5BF-FDBF4C0EB653")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface COLDMAuthorIDTable : IOLDMAuthorIDTable
    {
    }

    [ComImport]
    [Guid("A6CACBB0-B117-432E-8C61-5CCED3366C31")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IOLDMSecuritySetting
    {
    }

    [ComImport]
    [Guid("2AE6A693-055B-4DA7-AE0D-38120F3510A4")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface COLDMAuthorProfileList
    {
    }

    #endregion
}

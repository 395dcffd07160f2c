/*
 * Resolves optional COM sub-interfaces of a recorder device by their interface GUIDs and exposes
 * them as extension methods on the interop wrapper types. A caller starts from a COLDMDevice and
 * reaches its DVR configuration. From that it gets the device-info object, and from that the
 * setting and table interfaces. Each hop goes through one of the private GetDeviceInterface
 * overloads, which passes a GUID to the source object's query method and wraps the returned
 * IUnknown pointer in a runtime-callable wrapper. Get methods let a failed query surface as
 * NotSupportedException, while TryGet methods turn any failure into false with a null out value,
 * so callers can probe for features a connected model may lack.
 */
using System;
using System.Runtime.InteropServices;
using olydvmgr;
namespace Solridex.InSync.Devices.Olympus
{
 /// <summary>
 /// Holds the GUID table and the extension accessors. The fields carry no access modifier and are
 /// therefore private, so outside code reaches an interface only through the public Get and TryGet
 /// methods.
 /// </summary>
 internal static class Guids

        {
  /// <summary>
  /// Each field is an interface identifier handed to a native query method. A value must match the
  /// identifier the native library answers to, or the query fails and surfaces as
  /// NotSupportedException or a false TryGet result.
  /// </summary>
  static readonly Guid IID_IOLDMStorageOperation = new Guid(0xC360BD8D, 0x3839, 0x4ED6, 0xAD, 0x34, 0x16, 0xB9, 0x24, 0xBE, 0x5C, 0xDD);
  static readonly Guid IID_IOLDMButtonNotification = new Guid(0xDF7B17A6, 0x5CD3, 0x48BC, 0x8E, 0xAC, 0xF9, 0xA3, 0xD9, 0xC1, 0xF6, 0x41);
  static readonly Guid IID_IOLDMHIDOperation = new Guid(0x6D769846, 0x4799, 0x4F8C, 0x8F, 0x4E, 0x70, 0x34, 0xFC, 0x43, 0x25, 0x30);
  static readonly Guid IID_IOLDMOlympusDeviceInfo = new Guid(0x10D853BF, 0xC87A, 0x4607, 0xA2, 0xE1, 0xBE, 0x45, 0x18, 0x8A, 0x25, 0x41);
  static readonly Guid IID_IOLDMDVRConfiguration = new Guid(0x86E8EB03, 0x6A5E, 0x4506, 0xB4, 0x16, 0xAA, 0x75, 0x90, 0x7E, 0x6B, 0xFB);
  static readonly Guid IID_IOLDMFolderTableInfo = new Guid(0x53418F54, 0xF322, 0x48FE, 0xA1, 0x1A, 0x12, 0xEE, 0xB7, 0x8E, 0xD4, 0x82);
  static readonly Guid IID_IOLDMRecorderCoreInfo = new Guid(0xF0B4D2D1, 0x3B2B, 0x4AB7, 0x92, 0x68, 0xDA, 0xED, 0xEE, 0x52, 0xF9, 0xCE);
  static readonly Guid IID_IOLDMDirectrecConfiguration = new Guid(0x8669920E, 0x6058, 0x4908, 0x93, 0xAF, 0xD7, 0x37, 0xA7, 0xC0, 0x5A, 0x05);
  static readonly Guid IID_IOLDMDirectrecConfigurationEx = new Guid(0x762A1072, 0x118D, 0x47B3, 0x9F, 0x75, 0x15, 0x3A, 0x19, 0xF9, 0x30, 0xA3);
  /// <summary>
  /// Unlike its neighbours, this field has no IID_ prefix and has exactly the same name as an
  /// interop class used as a type argument further down. Inside this class the simple name binds to
  /// this field in expression position and to the class in a type-argument position.
  /// </summary>
  static readonly Guid COLDMOlympusDeviceInfo = new Guid(0xDF9616B2, 0xB868, 0x40E7, 0xB1, 0x73, 0x27, 0x1D, 0x44, 0xC4, 0x3A, 0xF3);
  static readonly Guid IID_IOLDMAudioControl = new Guid(0x3D427F0B, 0x2973, 0x4F6E, 0x93, 0x28, 0x86, 0xC8, 0xEB, 0xFC, 0x0F, 0xFB);
  static readonly Guid IID_IOLDMGeneralMenuInfo = new Guid(0x518B9A39, 0x9296, 0x4819, 0x82, 0xCA, 0xE4, 0xC3, 0x48, 0x0C, 0x32, 0xBE);
  static readonly Guid IID_IOLDMJobDatabaseInfo = new Guid(0xE66EAB27, 0x7E3C, 0x4CFD, 0xB8, 0xCE, 0x0A, 0xFA, 0xF1, 0xB6, 0xC7, 0xF7);
  static readonly Guid IID_IOLDMDevice = new Guid(0xD2518B38, 0x50BA, 0x4715, 0xB3, 0x84, 0x9E, 0xEF, 0xA6, 0x2D, 0xB4, 0xED);
  static readonly Guid IID_IOLDMEnumDevice = new Guid(0x4F33D41E, 0x2217, 0x49E5, 0xB6, 0x0C, 0xB7, 0xAE, 0x15, 0xCE, 0x15, 0x12);
  static readonly Guid IID_IOLDMDeviceNotification = new Guid(0x5736805D, 0x43BE, 0x478A, 0xAE, 0x36, 0xD2, 0x86, 0x72, 0x52, 0xE9, 0xC5);
  static readonly Guid IID_IOLDMAdvancedGeneralSetting = new Guid(0xB8EAB8E4, 0xCDF8, 0x4A4F, 0xB8, 0x11, 0x7A, 0x55, 0xEA, 0x7C, 0xEC, 0x6A);
  static readonly Guid IID_IOLDMAdvancedDisplaySetting = new Guid(0x4A072D9F, 0x740B, 0x4CC9, 0xBC, 0xB7, 0x5B, 0x52, 0xE4, 0x65, 0x71, 0x0E);
  static readonly Guid IID_IOLDeviceManager = new Guid(0x4EF9F698, 0x1860, 0x4922, 0xBC, 0x05, 0x4C, 0x7C, 0x42, 0x4F, 0x23, 0x19);
  static readonly Guid IID_IOLDMAlarmPlaybackInfo = new Guid(0x8D47C77A, 0xC915, 0x4412, 0x87, 0x54, 0x20, 0xA9, 0x99, 0x47, 0x68, 0xD9);
  static readonly Guid IID_IOLDMAuthorIDTable = new Guid(0xF6B141DB, 0x8377, 0x44A9, 0xB5, 0xBF, 0xFD, 0xBF, 0x4C, 0x0E, 0xB6, 0x53);
  static readonly Guid IID_IOLDMAuthorProfileList = new Guid(0x2AE6A693, 0x055B, 0x4DA7, 0xAE, 0x0D, 0x38, 0x12, 0x0F, 0x35, 0x10, 0xA4);
  static readonly Guid IID_IOLDMBarcodeSetting = new Guid(0x995AA4A2, 0xD454, 0x4A08, 0x8A, 0xD0, 0x4F, 0xDF, 0xCA, 0xCE, 0xD4, 0x64);
  static readonly Guid IID_IOLDMBasicDisplaySetting = new Guid(0x707314F7, 0xB351, 0x4284, 0xA0, 0xDF, 0x21, 0x9F, 0x31, 0x43, 0xA3, 0x63);
  static readonly Guid IID_IOLDMBasicGeneralSetting = new Guid(0xBCD934DE, 0x6893, 0x4825, 0x97, 0x7E, 0x61, 0x35, 0xF8, 0x0D, 0xD6, 0x75);
  static readonly Guid IID_IOLDMBasicPlaybackSetting = new Guid(0x3922C883, 0x15BF, 0x4096, 0xB8, 0xFC, 0x7C, 0x22, 0x64, 0x13, 0x3E, 0xE0);
  static readonly Guid IID_IOLDMBasicRecordingSetting = new Guid(0x4C3494F9, 0xE8F7, 0x4FF4, 0x9B, 0xCA, 0xFE, 0x6F, 0xF1, 0x36, 0x6E, 0x0F);
  static readonly Guid IID_IOLDMCommentTableInfo = new Guid(0x27150A88, 0x0B63, 0x449F, 0xA0, 0x99, 0xB6, 0x3A, 0xAF, 0xDA, 0x53, 0x8C);
  static readonly Guid IID_IOLDMCustomizeButtonInfo = new Guid(0xF90883BB, 0xAFBD, 0x4262, 0xB3, 0x36, 0x7C, 0x69, 0x47, 0x30, 0xB0, 0x22);
  static readonly Guid IID_IOLDMDictationSetting = new Guid(0x22CD5916, 0xDF57, 0x4272, 0xA6, 0x27, 0x9C, 0xBD, 0xF2, 0x08, 0xCA, 0x3E);
  static readonly Guid IID_IOLDMDisplaySupportInfo = new Guid(0x31B5CCFE, 0x8FDE, 0x42B1, 0x83, 0x58, 0x50, 0x2C, 0x45, 0x55, 0x97, 0x66);
  static readonly Guid IID_IOLSPInnerDeviceNotification = new Guid(0xEDEDEAEE, 0xD1EC, 0x4F9C, 0x9E, 0xB4, 0xC8, 0x54, 0x37, 0x20, 0xA9, 0x6B);
  static readonly Guid IID_IOLDMFolderPropertyList = new Guid(0x667039BC, 0xC115, 0x4E08, 0x8A, 0x6B, 0x82, 0x46, 0xD9, 0xE7, 0xEC, 0xD0);
  static readonly Guid IID_IOLDMFootPedalOperation = new Guid(0xD92FDA2A, 0xE919, 0x4CF8, 0x90, 0xDB, 0x50, 0x74, 0x9B, 0xDD, 0x6D, 0xC6);
  static readonly Guid IID_IOLDMWorktypeList = new Guid(0xFAC94433, 0x5A9A, 0x44C6, 0xA9, 0xF1, 0xEE, 0xE4, 0x74, 0x66, 0xF9, 0xC3);
  static readonly Guid IID_IOLDMSecuritySetting = new Guid(0xA6CACBB0, 0xB117, 0x432E, 0x8C, 0x61, 0x5C, 0xCE, 0xD3, 0x36, 0x6C, 0x31);
  static readonly Guid IID_IOLDMOptionItemNameTable = new Guid(0x6BE34086, 0xE875, 0x4B98, 0x80, 0xEE, 0x61, 0xA0, 0x7E, 0xEB, 0x4B, 0xF5);
  static readonly Guid IID_IOLDMOptionItemIDTable = new Guid(0x7CD57EFE, 0x4993, 0x4731, 0xA6, 0xB7, 0x44, 0x75, 0xE1, 0xEE, 0x35, 0x08);
  static readonly Guid IID_IOLDMWorktypeIDTable = new Guid(0x86FF828D, 0xBA84, 0x4900, 0x87, 0x31, 0xE2, 0x8A, 0xB1, 0xA6, 0x0D, 0x6D);
  static readonly Guid IID_IOLDMTimerRecordingInfo = new Guid(0x4A8F9F6F, 0x4981, 0x4641, 0xAD, 0xE4, 0x9A, 0xFE, 0x95, 0x2C, 0x9C, 0xDC);
  static readonly Guid IID_IOLDMVoiceGuidanceInfo = new Guid(0x1390B694, 0x9103, 0x4A33, 0xB1, 0xD9, 0x49, 0x25, 0xA8, 0x5A, 0x8E, 0x55);
  static readonly Guid IID_IOLDMRecordVoiceGuidance = new Guid(0x27823FFC, 0x477B, 0x44A5, 0x93, 0xFD, 0x6A, 0x1E, 0x95, 0x43, 0x2B, 0xE4);
  static readonly Guid IID_IOLDMVoiceDispInfo = new Guid(0x3A327EC6, 0x05AB, 0x446A, 0x9D, 0x27, 0x11, 0x4E, 0x40, 0xD5, 0xCB, 0xE3);
  static readonly Guid IID_IOLDMVoiceRecordInfo = new Guid(0x97800013, 0x8379, 0x4172, 0x98, 0x3B, 0x0D, 0x03, 0xE0, 0xF5, 0x6F, 0x1F);
  static readonly Guid IID_IOLDMVoicePlaybackInfo = new Guid(0x819E4C6F, 0xB3C5, 0x4172, 0x9F, 0xFA, 0x60, 0xE9, 0x7D, 0xFA, 0x4D, 0x77);
  static readonly Guid IID_IOLDMRecordIconData = new Guid(0xCC60F8D8, 0xD4A5, 0x47F1, 0xBA, 0x68, 0xC7, 0x0F, 0x1A, 0x40, 0xAA, 0x8C);
  static readonly Guid IID_IOLDMRecordSupportInfo = new Guid(0xDCF13F0E, 0xCF97, 0x412E, 0x93, 0xFC, 0xEE, 0x1B, 0xDA, 0x1F, 0xDA, 0xBD);
  static readonly Guid IID_IOLDMPlaybackSupportInfo = new Guid(0x30892CC5, 0xC25B, 0x44B0, 0xBB, 0x08, 0x9A, 0x7B, 0x9D, 0xDF, 0x72, 0x44);
  static readonly Guid IID_IOLDMMusicPlaybackInfo = new Guid(0x91517812, 0xA321, 0x45DF, 0xA2, 0x0B, 0xB1, 0x05, 0xCD, 0x3F, 0xEA, 0xD5);
  static readonly Guid IID_IOLDMMusicDispPlayInfo = new Guid(0x5B951098, 0x4DEC, 0x49DF, 0x9B, 0x1D, 0xC6, 0xD0, 0x24, 0xEA, 0xB6, 0xEA);
  static readonly Guid IID_IOLDMGreetingMessageTable = new Guid(0x554F4313, 0x3C1B, 0x4FEC, 0x8B, 0xF2, 0x57, 0x3F, 0x58, 0x4E, 0xEE, 0x28);
  static readonly Guid IID_IOLDMFunctionCustomizeInfo = new Guid(0x6DAD6E5E, 0x6111, 0x422E, 0xAB, 0x2A, 0x82, 0x34, 0x2A, 0x98, 0xA8, 0x8C);
  static readonly Guid IID_IOLDMFunctionButtonSetting = new Guid(0x64317C91, 0x9F3B, 0x4AB5, 0x8D, 0x86, 0x51, 0x3D, 0x2B, 0xA6, 0x9D, 0x53);
  static readonly Guid IID_IOLDMFootPedalSetting = new Guid(0x6D5301A3, 0x4B0E, 0x4DAB, 0x8E, 0x31, 0x4B, 0x20, 0x8C, 0xA4, 0x5E, 0x0C);
  /// <summary>
  /// First hop helper: asks the device's function-interface table for interfaceGuid and wraps the
  /// pointer it returns. Any exception thrown by the native call is rethrown as
  /// NotSupportedException with the original as the inner exception, so callers see one exception
  /// type for a query the device refuses.
  /// </summary>
  private static T GetDeviceInterface<T>(this COLDMDevice device, Guid interfaceGuid) where T : class
        {
            Guid guid = interfaceGuid;
            IntPtr objPtr;
            try
            {
                // The query takes the GUID by ref and returns the interface as a raw pointer
                // through objPtr, so the result must be converted to a managed object before it
                // can be cast.
                device.QueryFunctionInterface(ref guid, out objPtr);
            }
            catch (Exception ex)
            {
                throw new NotSupportedException("The device does not support this operation", ex);
            }

            // Runs outside the try, so a failure here is not converted. GetObjectForIUnknown
            // throws ArgumentNullException if the query returned IntPtr.Zero without throwing, and
            // the cast throws InvalidCastException if the object cannot be cast to T.
            return (T)Marshal.GetObjectForIUnknown(objPtr);
        }

        

        /// <summary>
        /// Same pattern as the device overload, but asks a DVR configuration through its extended
        /// device-info query. This is the step from a configuration to a device-info object in the
        /// chain.
        /// </summary>
        private static T GetDeviceInterface<T>(this COLDMDVRConfiguration dvrConfiguration, Guid interfaceGuid) where T : class
        {
            Guid guid = interfaceGuid;
            IntPtr objPtr;
            try
            {
                dvrConfiguration.QueryOlympusDeviceInfoEx(ref guid, out objPtr);
            }
            catch (Exception ex)
            {
                throw new NotSupportedException("The device does not support this operation", ex);
            }

            return (T)Marshal.GetObjectForIUnknown(objPtr);
        }

        /// <summary>
        /// Asks a device-info object through QueryODIInterface for one of its setting or table
        /// interfaces. There are two overloads because extension methods bind on the receiver's
        /// static type: this one serves the class wrapper.
        /// </summary>
        private static T GetDeviceInterface<T>(this COLDMOlympusDeviceInfo deviceInfo, Guid interfaceGuid) where T : class
        {
            Guid guid = interfaceGuid;
            IntPtr objPtr;
            try
            {
                deviceInfo.QueryODIInterface(ref guid, out objPtr);
            }
            catch (Exception ex)
            {
                throw new NotSupportedException("The device does not support this operation", ex);
            }

            return (T)Marshal.GetObjectForIUnknown(objPtr);
        }

        /// <summary>
        /// Interface-typed twin of the previous overload. Most TryGet and several Get accessors
        /// below extend the interface, so they resolve here rather than to the class overload.
        /// </summary>
        private static T GetDeviceInterface<T>(this IOLDMOlympusDeviceInfo deviceInfo, Guid interfaceGuid) where T : class
        {
            Guid guid = interfaceGuid;
            IntPtr objPtr;
            try
            {
                deviceInfo.QueryODIInterface(ref guid, out objPtr);
            }
            catch (Exception ex)
            {
                throw new NotSupportedException("The device does not support this operation", ex);
            }

            return (T)Marshal.GetObjectForIUnknown(objPtr);
        }


        /// <summary>
        /// Throws NotSupportedException when the device does not expose the storage-operation
        /// interface. There is no TryGet variant for this one.
        /// </summary>
        public static COLDMStorageOperation GetStorageOperation(this COLDMDevice device)
        {
            return device.GetDeviceInterface<COLDMStorageOperation>(IID_IOLDMStorageOperation);
        }

        /// <summary>
        /// Also throws NotSupportedException on an unsupported device, through the device overload
        /// of the helper.
        /// </summary>
        public static COLDMHIDOperation GetHIDOperation(this COLDMDevice device)

        {
            return device.GetDeviceInterface<COLDMHIDOperation>(IID_IOLDMHIDOperation);
        }
    
        /// <summary>
        /// First step toward the device-info chain. The bare catch also swallows the
        /// ArgumentNullException or InvalidCastException that the helper lets escape, so every
        /// failure, not only an unsupported interface, yields false with value set to null.
        /// </summary>
        public static bool TryGetDVRConfiguration(this COLDMDevice device, out COLDMDVRConfiguration value)
        {
            try
            {
                value = device.GetDeviceInterface<COLDMDVRConfiguration>(IID_IOLDMDVRConfiguration);
                return true;
            }
            catch
            {
                value = null;
                return false; 
            }

        }

        /// <summary>
        /// Throwing accessor, like GetDirectrecConfigurationEx below; each queries its own GUID, so
        /// a device may support one and not the other.
        /// </summary>
        public static COLDMDirectrecConfiguration GetDirectrecConfiguration(this COLDMDevice device)
        {
            return device.GetDeviceInterface<COLDMDirectrecConfiguration>(IID_IOLDMDirectrecConfiguration);
        }

        public static COLDMDirectrecConfigurationEx GetDirectrecConfigurationEx(this COLDMDevice device)
        { 
            return device.GetDeviceInterface<COLDMDirectrecConfigurationEx>(IID_IOLDMDirectrecConfigurationEx);
        }



        /// <summary>
        /// Throws NotSupportedException if the audio-control interface is not offered.
        /// </summary>
        public static COLDMAudioControl GetAudioControl(this COLDMDevice device)
        {
            return device.GetDeviceInterface<COLDMAudioControl>(IID_IOLDMAudioControl);
        }


        /// <summary>
        /// Second hop: turns a DVR configuration into the class-typed device-info object. False
        /// with a null out value means none of the class-receiver accessors below can be reached
        /// from this configuration.
        /// </summary>
        public static bool TryGetOlympusDeviceInfo(this COLDMDVRConfiguration dvrConfiguration, out COLDMOlympusDeviceInfo deviceInfo)
        {
            try
            {
                // The argument is the Guid field declared with the same name as the type argument,
                // not the IID_-prefixed constant. This query therefore sends a different GUID from
                // the throwing Ex accessor further down.
                deviceInfo = dvrConfiguration.GetDeviceInterface<COLDMOlympusDeviceInfo>(COLDMOlympusDeviceInfo);
                return true;
            }
            catch (Exception)
            {
                deviceInfo = null;
                return false;
            }
        }

        /// <summary>
        /// Returns false rather than throwing when the recorder-core interface is absent.
        /// GetRecorderCoreInfo further down is the throwing version for a class-typed receiver.
        /// </summary>
        public static bool TryGetRecorderCoreInfo(this IOLDMOlympusDeviceInfo deviceInfo, out COLDMRecorderCoreInfo recorderCoreInfo)
        {
            try
            {
                recorderCoreInfo = deviceInfo.GetDeviceInterface<COLDMRecorderCoreInfo>(IID_IOLDMRecorderCoreInfo);
                return true;
            }
            catch (Exception)
            {
                recorderCoreInfo = null;
                return false;
            }

        }
        /// <summary>
        /// Throwing counterpart of the TryGet above. It reaches the device-info object with the
        /// IID_-prefixed constant and throws NotSupportedException on failure.
        /// </summary>
        public static COLDMOlympusDeviceInfo GetOlympusDeviceInfoEx(this COLDMDVRConfiguration dvrConfiguration)
        {
            return dvrConfiguration.GetDeviceInterface<COLDMOlympusDeviceInfo>(IID_IOLDMOlympusDeviceInfo);
        }
 
        
        /// <summary>
        /// Extends the class wrapper and routes through the class overload of the helper; it throws
        /// rather than returning false.
        /// </summary>
        public static COLDMRecorderCoreInfo GetRecorderCoreInfo(this COLDMOlympusDeviceInfo deviceInfo)

        {
            return deviceInfo.GetDeviceInterface<COLDMRecorderCoreInfo>(IID_IOLDMRecorderCoreInfo);
        }

        /// <summary>
        /// Class-receiver version returning the class wrapper. The interface overload below uses
        /// the same GUID but returns the interface type, so the receiver's static type picks which
        /// one binds.
        /// </summary>
        public static COLDMFolderTableInfo GetFolderTableInfo(this COLDMOlympusDeviceInfo deviceInfo)
        {
            return deviceInfo.GetDeviceInterface<COLDMFolderTableInfo>(IID_IOLDMFolderTableInfo);
        }

        /// <summary>
        /// Interface-receiver version; T is the interface, so the cast at the end of the helper
        /// targets IOLDMFolderTableInfo.
        /// </summary>
        public static IOLDMFolderTableInfo GetFolderTableInfo(this IOLDMOlympusDeviceInfo deviceInfo)
        {
            return deviceInfo.GetDeviceInterface<IOLDMFolderTableInfo>(IID_IOLDMFolderTableInfo);
        }

        /// <summary>
        /// Throws NotSupportedException if the device-info object has no job-database interface.
        /// </summary>
        public static IOLDMJobDatabaseInfo GetJobDatabaseInfo(this IOLDMOlympusDeviceInfo deviceInfo)
        {
            return deviceInfo.GetDeviceInterface<IOLDMJobDatabaseInfo>(IID_IOLDMJobDatabaseInfo);
        }


        /// <summary>
        /// Throwing accessor returning the interface type. TryGetAuthorIdTable further down queries
        /// the same GUID but returns the class wrapper and reports failure as false.
        /// </summary>
        public static IOLDMAuthorIDTable GetAuthorIdTable(this IOLDMOlympusDeviceInfo deviceInfo)
        {
            return deviceInfo.GetDeviceInterface<IOLDMAuthorIDTable>(IID_IOLDMAuthorIDTable);
        }

        /// <summary>
        /// Throws NotSupportedException when no security-setting interface is available.
        /// </summary>
        public static IOLDMSecuritySetting GetSecuritySetting(this IOLDMOlympusDeviceInfo deviceInfo)
        {
            return deviceInfo.GetDeviceInterface<IOLDMSecuritySetting>(IID_IOLDMSecuritySetting);
        }

        /// <summary>
        /// Like every TryGet in this class, it catches all exceptions, so false can mean an
        /// unsupported interface, a null pointer or a failed cast; worktypeList is null in each of
        /// those cases.
        /// </summary>
        public static bool TryGetWorktypeList(this IOLDMOlympusDeviceInfo deviceInfo, out COLDMWorktypeList worktypeList)
        {
            try
            {
                worktypeList = deviceInfo.GetDeviceInterface<COLDMWorktypeList>(IID_IOLDMWorktypeList);
                return true;
            }
            catch (Exception)
            {
                worktypeList = null;
                return false;
            }
        }

        /// <summary>
        /// Non-throwing pair of GetAuthorIdTable. It returns the class wrapper, so the out type
        /// differs from that method's return type.
        /// </summary>
        public static bool TryGetAuthorIdTable(this IOLDMOlympusDeviceInfo deviceInfo, out COLDMAuthorIDTable authorIDTable)
        {
            try
            {
                authorIDTable = deviceInfo.GetDeviceInterface<COLDMAuthorIDTable>(IID_IOLDMAuthorIDTable);
                return true;
            }
            catch (Exception)
            {
                authorIDTable = null;
                return false;
            }

        }


        /// <summary>
        /// Non-throwing version of the folder-table query for an interface-typed receiver. On
        /// failure folderTable is null and the result is false.
        /// </summary>
        public static bool TryGetFolderTableInfo(this IOLDMOlympusDeviceInfo deviceInfo, out COLDMFolderTableInfo folderTable)
        {
            try
            {
                folderTable = deviceInfo.GetDeviceInterface<COLDMFolderTableInfo>(IID_IOLDMFolderTableInfo);
                return true;
            }
            catch (Exception)
            {
                folderTable = null;
                return false;
            }
        }

        /// <summary>
        /// Reports a missing author-profile interface as false with a null out value.
        /// </summary>
        public static bool TryGetAuthorProfileList(this IOLDMOlympusDeviceInfo deviceInfo, out COLDMAuthorProfileList authorProfileList)
        {
            try
            {
                authorProfileList = deviceInfo.GetDeviceInterface<COLDMAuthorProfileList>(IID_IOLDMAuthorProfileList);
                return true;
            }
            catch (Exception)
            {
                authorProfileList = null;
                return false;
            }
            


        }


        /// <summary>
        /// Probes for the record-support interface; callers should branch on the result instead of
        /// using recordSupportInfo when it is false.
        /// </summary>
        public static bool TryGetRecordSupportInfo(this IOLDMOlympusDeviceInfo deviceInfo, out COLDMRecordSupportInfo recordSupportInfo)
        {
            try
            {
                recordSupportInfo = deviceInfo.GetDeviceInterface<COLDMRecordSupportInfo>(IID_IOLDMRecordSupportInfo);
                return true;
            }
            catch (Exception)
            {
                recordSupportInfo = null;
                return false;
            }
        }

        /// <summary>
        /// The bare catch here behaves like catch (Exception) in the earlier methods, and
        /// dictationSetting is null whenever the result is false.
        /// </summary>
        public static bool TryGetDictationSetting(this IOLDMOlympusDeviceInfo deviceInfo, out COLDMDictationSetting dictationSetting)
        {
            try
            {
                dictationSetting = deviceInfo.GetDeviceInterface<COLDMDictationSetting>(IID_IOLDMDictationSetting);
                return true;
            }
            catch
            {
                dictationSetting = null;
                return false;
            }
        }

        /// <summary>
        /// Same probe pattern for the basic recording settings, leaving basicRecordingSetting null
        /// on any failure.
        /// </summary>
        public static bool TryGetBasicRecordingSetting(this IOLDMOlympusDeviceInfo deviceInfo, out COLDMBasicRecordingSetting basicRecordingSetting)
        {
            try
            {
                basicRecordingSetting = deviceInfo.GetDeviceInterface<COLDMBasicRecordingSetting>(IID_IOLDMBasicRecordingSetting);
                return true;
            }
            catch
            {
                basicRecordingSetting = null;
                return false;
            }
        }

        /// <summary>
        /// Same probe pattern; a false result leaves voiceRecordInfo null.
        /// </summary>
        public static bool TryGetVoiceRecordInfo(this IOLDMOlympusDeviceInfo deviceInfo, out COLDMVoiceRecordInfo voiceRecordInfo)
        {
            try
            {
                voiceRecordInfo = deviceInfo.GetDeviceInterface<COLDMVoiceRecordInfo>(IID_IOLDMVoiceRecordInfo);
                return true;
            }
            catch
            {
                voiceRecordInfo = null;
                return false;
            }
        }
        /// <summary>
        /// Same probe pattern; a false result leaves generalMenuInfo null.
        /// </summary>
        public static bool TryGetGeneralMenuInfo(this IOLDMOlympusDeviceInfo deviceInfo, out COLDMGeneralMenuInfo generalMenuInfo)
        {
            try
            {
                generalMenuInfo = deviceInfo.GetDeviceInterface<COLDMGeneralMenuInfo>(IID_IOLDMGeneralMenuInfo);
                return true;
            }
            catch
            {
                generalMenuInfo = null;
                return false;
            }
        }
        /// <summary>
        /// Basic general settings are queried with their own GUID, independently of the advanced
        /// ones below, so either can succeed while the other fails.
        /// </summary>
        public static bool TryGetBasicGeneralSetting(this IOLDMOlympusDeviceInfo deviceInfo, out COLDMBasicGeneralSetting basicGeneralSetting)
        {
            try
            {
                basicGeneralSetting = deviceInfo.GetDeviceInterface<COLDMBasicGeneralSetting>(IID_IOLDMBasicGeneralSetting);
                return true;
            }
            catch
            {
                basicGeneralSetting = null;
                return false;
            }
        }

        /// <summary>
        /// Last accessor, with the same pattern: any failure yields false and a null
        /// advancedGeneralSetting.
        /// </summary>
        public static bool TryGetAdvancedGeneralSetting(this IOLDMOlympusDeviceInfo deviceInfo, out COLDMAdvancedGeneralSetting advancedGeneralSetting)
        {
            try
            {
                advancedGeneralSetting = deviceInfo.GetDeviceInterface<COLDMAdvancedGeneralSetting>(IID_IOLDMAdvancedGeneralSetting);
                return true;
            }
            catch
            {
                advancedGeneralSetting = null;
                return false;
            }
        }

    }
}

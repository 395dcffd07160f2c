// Stand-in for the Olympus device manager COM server (olydvmgr) and a recorder attached to it,
// which are the vendor's and run only on Windows with a recorder plugged in. It implements the
// interop interfaces that 017 (Solridex.InSync.Devices.Olympus) declares in src/olydvmgr, so that
// 017's OlympusDevice and folders can run against a recorder whose volumes are folders on disk.
// Only the members 017 calls are there; the interfaces a recorder offers are the objects it is
// given, looked up by interface or class id as the COM server does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace olydvmgr
{
    /// <summary>
    /// The interfaces an object offers through its Query...Interface call.
    /// </summary>
    public class FunctionInterfaces
    {
        private const int E_NOINTERFACE = unchecked((int)0x80004002);

        private readonly List<object> objects = new List<object>();

        public void Add(object functionObject)
        {
            objects.Add(functionObject);
        }

        /// <summary>
        /// Hands out the object whose class or one of whose interfaces has the id, as COM does:
        /// a counted IUnknown pointer. E_NOINTERFACE when none has it.
        /// </summary>
        public void Query(ref Guid riid, out IntPtr ppObject)
        {
            var id = riid;
            var found = objects.FirstOrDefault(i => i.GetType().GUID == id || i.GetType().GetInterfaces().Any(j => j.GUID == id));
            if (found == null)
            {
                throw new COMException("No such interface", E_NOINTERFACE);
            }
            ppObject = Marshal.GetIUnknownForObject(found);
        }
    }

    public class COLDMDeviceClass : COLDMDevice
    {
        public COLDMDeviceClass(uint deviceHandle, uint venderID, string product, uint productID, uint version, string manufacture, string serialNumber)
        {
            DeviceHandle = deviceHandle;
            VenderID = venderID;
            Product = product;
            ProductID = productID;
            Version = version;
            Manufacture = manufacture;
            SerialNumber = serialNumber;
            Interfaces = new FunctionInterfaces();
        }

        public FunctionInterfaces Interfaces { get; private set; }

        public uint DeviceHandle { get; private set; }
        public uint VenderID { get; private set; }
        public string Product { get; private set; }
        public uint ProductID { get; private set; }
        public uint Version { get; private set; }
        public string Manufacture { get; private set; }
        public string SerialNumber { get; private set; }

        public void QueryFunctionInterface(ref Guid riid, out IntPtr ppObject)
        {
            Interfaces.Query(ref riid, out ppObject);
        }
    }

    /// <summary>
    /// The recorder's storage: its volumes by number from 1, and the card status bits (1 card
    /// inserted, 2 write protected).
    /// </summary>
    public class COLDMStorageOperationClass : COLDMStorageOperation
    {
        private readonly string[] volumes;

        public COLDMStorageOperationClass(uint cardStatus, params string[] volumes)
        {
            CardStatus = cardStatus;
            this.volumes = volumes;
        }

        public uint NumOfMaxVolume { get { return (uint)volumes.Length; } }

        public string this[uint VolNo] { get { return volumes[VolNo - 1]; } }

        public uint CardStatus { get; private set; }
    }

    public class COLDMDVRConfigurationClass : COLDMDVRConfiguration
    {
        public COLDMDVRConfigurationClass(string serialID, string userID)
        {
            SerialID = serialID;
            UserID = userID;
            Interfaces = new FunctionInterfaces();
        }

        public FunctionInterfaces Interfaces { get; private set; }

        public string SerialID { get; private set; }
        public string UserID { get; set; }

        /// <summary>
        /// The recorder's clock, as last set.
        /// </summary>
        public DateTime Clock { get; private set; }
        public DateTime DateAndTime { set { Clock = value; } }

        public void QueryOlympusDeviceInfoEx(ref Guid riid, out IntPtr ppObject)
        {
            Interfaces.Query(ref riid, out ppObject);
        }
    }

    /// <summary>
    /// Carries the device manager's class id, which OlympusDevice asks for.
    /// </summary>
    [Guid("DF9616B2-B868-40E7-B173-271D44C43AF3")]
    public class COLDMOlympusDeviceInfoClass : COLDMOlympusDeviceInfo
    {
        public COLDMOlympusDeviceInfoClass()
        {
            Interfaces = new FunctionInterfaces();
        }

        public FunctionInterfaces Interfaces { get; private set; }

        public void QueryODIInterface(ref Guid riid, out IntPtr ppObject)
        {
            Interfaces.Query(ref riid, out ppObject);
        }
    }

    public class COLDMRecorderCoreInfoClass : COLDMRecorderCoreInfo
    {
        public COLDMRecorderCoreInfoClass(ushort numOfMaxVoiceFolder, uint supportDSSMode, uint supportMediaChange)
        {
            NumOfMaxVoiceFolder = numOfMaxVoiceFolder;
            SupportDSSMode = supportDSSMode;
            SupportMediaChange = supportMediaChange;
        }

        public ushort NumOfMaxVoiceFolder { get; private set; }
        public uint SupportDSSMode { get; private set; }
        public uint SupportMediaChange { get; private set; }
    }

    /// <summary>
    /// Folder names by folder number; a folder never named has an empty name.
    /// </summary>
    public class COLDMFolderTableInfoClass : COLDMFolderTableInfo
    {
        private readonly Dictionary<uint, string> names = new Dictionary<uint, string>();

        public COLDMFolderTableInfoClass(ushort numOfMaxFolderNameTemplate)
        {
            NumOfMaxFolderNameTemplate = numOfMaxFolderNameTemplate;
        }

        public ushort NumOfMaxFolderNameTemplate { get; private set; }

        public string this[uint FolderNo]
        {
            get
            {
                string name;
                return names.TryGetValue(FolderNo, out name) ? name : string.Empty;
            }
            set { names[FolderNo] = value; }
        }

        public void Flush()
        {
        }
    }
}

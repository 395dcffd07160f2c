/*
 * Declares actions on connected devices: configure, ignore, unignore, explore and upload files.
 * Only configure and upload are asynchronous.
 */
using System.Threading.Tasks;
using Solridex.InSync.ViewModels;

namespace Solridex.InSync.Windows.Home.Sinks
{
    public interface IConnectedDevicesSink
    {
        Task OnConfigureDeviceAsync(DeviceViewModel device);
        void OnIgnoreDevice(DeviceViewModel device);
        void OnUnignoreDevice(DeviceViewModel device);
        void OnExploreDevice(DeviceViewModel device);
        Task OnUploadFilesAsync();
    }
}

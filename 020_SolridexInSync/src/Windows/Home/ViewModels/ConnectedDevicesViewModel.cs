/*
 * Binds the connected devices list and five commands that each forward to the sink given to the
 * constructor. Four commands take the DeviceViewModel passed as their command parameter and hand
 * it to the sink unchanged; UploadFiles takes no parameter. Configure and upload await the sink's
 * asynchronous methods inside their lambdas.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Home.Sinks;

namespace Solridex.InSync.Windows.Home.ViewModels
{
    /// <summary>
    /// The connected devices tab: the devices now connected, and the actions on them. The device
    /// commands take the device as their parameter and pass it on to the sink.
    /// </summary>
    public class ConnectedDevicesViewModel : INotifyPropertyChanged
    {
        private IConnectedDevicesSink sink;

        public ConnectedDevicesViewModel(IConnectedDevicesSink sink)
        {
            // The sink is stored before the commands are built. The lambdas read this.sink when
            // they run, not when they are created.
            this.sink = sink;

            ConfigureDevice = new ActionCommand<DeviceViewModel>(async device => await this.sink.OnConfigureDeviceAsync(device));
            IgnoreDevice = new ActionCommand<DeviceViewModel>(device => this.sink.OnIgnoreDevice(device));
            UnignoreDevice = new ActionCommand<DeviceViewModel>(device => this.sink.OnUnignoreDevice(device));
            ExploreDevice = new ActionCommand<DeviceViewModel>(device => this.sink.OnExploreDevice(device));
            UploadFiles = new ActionCommand(async () => await this.sink.OnUploadFilesAsync());
        }

        /// <summary>
        /// Unlike the commands, this list is not created in the constructor, so it stays null until
        /// assigned.
        /// </summary>
        private ObservableCollection<DeviceViewModel> _ConnectedDevices;
        public ObservableCollection<DeviceViewModel> ConnectedDevices { get { return _ConnectedDevices; } set { if (!ReferenceEquals(_ConnectedDevices, value)) { _ConnectedDevices = value; OnPropertyChanged(nameof(ConnectedDevices)); } } }

        public ICommand ConfigureDevice { get; }
        public ICommand IgnoreDevice { get; }
        public ICommand UnignoreDevice { get; }
        public ICommand ExploreDevice { get; }
        public ICommand UploadFiles { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

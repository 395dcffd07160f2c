using System;

namespace Solridex.InSync.Subsystems.WindowsHook
{
    /// <summary>
    /// The root path of the drive that was added or removed, for example "E:\".
    /// </summary>
    public class DriveChangedEventArgs : EventArgs
    {
        public DriveChangedEventArgs(string driveLetter)
        {
            DriveLetter = driveLetter;
        }

        public string DriveLetter { get; }
    }
}

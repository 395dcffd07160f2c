using System.Collections.Generic;
using System.Threading.Tasks;

namespace Solridex.InSync.Microphones
{
    /// <summary>
    /// A microphone whose buttons the options let the user set up. Each physical button sends a
    /// button function, and the program's settings map functions to its commands.
    /// </summary>
    public interface IConfigurableMicrophone : IMicrophone
    {
        /// <summary>
        /// The product name the device reports.
        /// </summary>
        string Name { get; }

        IEnumerable<MicrophoneDeviceButton> SupportedButtons { get; }

        /// <summary>
        /// The function each physical button sends as the device leaves the factory.
        /// </summary>
        Task<IEnumerable<ButtonConfiguration>> GetDefaultConfigurationAsync();

        /// <summary>
        /// Puts the device's buttons back to their default configuration.
        /// </summary>
        Task ResetAsync();
    }
}

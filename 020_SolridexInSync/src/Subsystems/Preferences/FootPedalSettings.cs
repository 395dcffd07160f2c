/*
 * Holds foot pedal preferences as a list of mappings, each tying a device identifier and a button
 * identifier to an optional action.
 */
using System;
using System.Collections.Generic;
using Solridex.InSync.ViewModels;

namespace Solridex.InSync.Subsystems.Preferences
{
    public class FootPedalSettings
    {
        /// <summary>
        /// The list starts out empty rather than null.
        /// </summary>
        public List<FootPedalDeviceButtonMapping> DeviceButtonMappings { get; set; } = new List<FootPedalDeviceButtonMapping>();
    }

    public class FootPedalDeviceButtonMapping
    {
        public string DeviceId { get; set; }
        public string ButtonId { get; set; }
        public FootPedalAction? Action { get; set; }
    }
}

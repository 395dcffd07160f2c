/*
 * Drives the foot pedal DeviceManager through HidSharp with a scripted device list, a pedal whose
 * stream returns queued input reports, and a sink that records each callback as a line of text.
 * The test enumerates two devices and expects only the pedal to connect. It then queues a press
 * and a release report, removes the pedal and passes a message through WndProc to get the
 * disconnect. Sink.Next waits for each event, so callbacks that arrive on other threads are
 * collected in order without polling.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using HidSharp;
using Solridex.FootPedals;
using Xunit;

namespace Solridex.InSync.Microphones.Tests
{
    public class FootPedalTests
    {
        /// <summary>
        /// Stands in for the pedal hardware: a HID device whose input reports the test queues.
        /// </summary>
        private class Pedal : HidDevice
        {
            private readonly int vendorId;
            private readonly int productId;
            /// <summary>
            /// Reports is a blocking queue that the pedal's stream takes from, so each read waits
            /// until the test adds a report.
            /// </summary>
            public readonly BlockingCollection<byte[]> Reports = new BlockingCollection<byte[]>();

            public Pedal(int vendorId, int productId)
            {
                this.vendorId = vendorId;
                this.productId = productId;
            }

            /// <summary>
            /// DevicePath includes both ids, so each device's path and the events built from it are
            /// distinct.
            /// </summary>
            public override string DevicePath => "pedal " + vendorId + ":" + productId;
            public override int VendorID => vendorId;
            public override int ProductID => productId;
            public override int ReleaseNumberBcd => 0;
            public override string GetFileSystemName() => DevicePath;
            /// <summary>
            /// Input reports are two bytes long, matching the reports the test queues.
            /// </summary>
            public override int GetMaxInputReportLength() => 2;
            public override int GetMaxOutputReportLength() => 0;
            public override int GetMaxFeatureReportLength() => 0;
            /// <summary>
            /// Opening the device returns a PedalStream bound to this pedal, which is how queued
            /// reports reach the manager.
            /// </summary>
            protected override DeviceStream OpenDeviceDirectly(OpenConfiguration openConfig) => new PedalStream(this);
        }

        private class PedalStream : HidStream
        {
            private readonly Pedal pedal;

            public PedalStream(Pedal pedal) : base(pedal)
            {
                this.pedal = pedal;
            }

            public override int ReadTimeout { get; set; }
            public override int WriteTimeout { get; set; }

            /// <summary>
            /// Read blocks on Take until a report is queued, copies it whole into the buffer at
            /// offset and returns its length; count is not used, so each queued report has to fit
            /// in the space after offset.
            /// </summary>
            public override int Read(byte[] buffer, int offset, int count)
            {
                byte[] report = pedal.Reports.Take();
                Array.Copy(report, 0, buffer, offset, report.Length);
                return report.Length;
            }

            /// <summary>
            /// Writes and feature reports throw, since the pedal only delivers input reports here.
            /// </summary>
            public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
            public override void GetFeature(byte[] buffer, int offset, int count) => throw new NotSupportedException();
            public override void SetFeature(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        }

        private class Devices : DeviceList
        {
            /// <summary>
            /// All is a plain list, so the test can remove the pedal before sending the message
            /// that makes the manager check again.
            /// </summary>
            public readonly List<HidSharp.Device> All = new List<HidSharp.Device>();
            public override IEnumerable<HidSharp.Device> GetAllDevices() => All;
            public override bool AreDriversBeingInstalled => false;
        }

        private class Sink : IDeviceManagerSink
        {
            public readonly BlockingCollection<string> Events = new BlockingCollection<string>();
            /// <summary>
            /// Next waits up to five seconds and returns "(none)" on timeout, so a missing event
            /// fails the assertion instead of hanging.
            /// </summary>
            public string Next() => Events.TryTake(out var line, 5000) ? line : "(none)";
            public void DeviceConnected(Solridex.FootPedals.Device device) => Events.Add("connected " + device.Id);
            public void DeviceDisconnected(Solridex.FootPedals.Device device) => Events.Add("disconnected " + device.Id);
            public void DeviceEnumerationError(Exception exc) => Events.Add("enumeration error");
            public void DeviceError(Solridex.FootPedals.Device device, Exception exc) => Events.Add("error " + exc.Message);
            public void PressedButton(Solridex.FootPedals.Device device, string button) => Events.Add("pressed " + button);
            public void ReleasedButton(Solridex.FootPedals.Device device, string button) => Events.Add("released " + button);
        }

        [Fact]
        public void APedalPressAndReleaseReachTheSink()
        {
            // The other listed device has different ids and must not produce a connect event; only
            // the pedal does.
            var pedal = new Pedal(0x05F3, 0x00FF);
            var devices = new Devices();
            devices.All.Add(new Pedal(0x046D, 0xC077));
            devices.All.Add(pedal);
            var sink = new Sink();
            var manager = new DeviceManager(devices);
            // The sink is added before enumeration so it receives the connect event.
            manager.AddListener(sink);
            manager.Initialize();
            manager.EnumerateDevices();
            Assert.Equal("connected " + pedal.DevicePath, sink.Next());

            // A report with 0x02 in its second byte is read as Button2 going down, and the
            // following all-zero report as Button2 being released.
            pedal.Reports.Add(new byte[] { 0, 0x02 });
            pedal.Reports.Add(new byte[] { 0, 0x00 });
            Assert.Equal("pressed Button2", sink.Next());
            Assert.Equal("released Button2", sink.Next());

            devices.All.Remove(pedal);
            bool handled = false;
            // With the pedal gone from the list, passing this message to WndProc makes the manager
            // report the disconnect.
            manager.WndProc(IntPtr.Zero, 0x0219, new IntPtr(0x8004), IntPtr.Zero, ref handled);
            Assert.Equal("disconnected " + pedal.DevicePath, sink.Next());
            // A short extra wait confirms that no further event follows, such as a second
            // disconnect or an error.
            Assert.Equal("(none)", sink.Events.TryTake(out var more, 200) ? more : "(none)");
        }
    }
}

/*
 * Drives the static Core directly. A pen registered in the constructor turns each event it raises
 * into a string in a blocking queue, and each test feeds packets or input reports in and reads the
 * strings back in order with Next. Core's PID, PenDevice and PenButtonState are static and shared
 * by every test in the run, which the assembly runs one at a time. So the constructor brings the
 * pen back to "up", and tests that change PID or PenDevice set them back afterwards. Private
 * members of SpecifiedUSBDevice and Core are reached by reflection, and the last test uses the
 * Python pen script as a connected device.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Pegasus.Components;
using Pegasus.Library;
using Pegasus.Library.Internal;
using Xunit;

namespace Tests.PegasusLibrary
{
    public class CoreRulesTests : IDisposable
    {
        /// <summary>
        /// Thread-safe, so handlers on the UI thread and the test thread can share it; Next waits
        /// at most 5 seconds, so a missing event fails the test instead of hanging it.
        /// </summary>
        private readonly BlockingCollection<string> events = new BlockingCollection<string>();
        private readonly PegasusPen pen;

        public CoreRulesTests()
        {
            // Built, subscribed and registered inside Ui.Run so the pen belongs to the shared UI
            // thread; the Container is not kept, and the pen is only unregistered in Dispose.
            pen = Ui.Run(() =>
            {
                PegasusPen p = new PegasusPen(new Container());
                p.OnPenDown += (s, e) => events.Add("down " + e.X + " " + e.Y);
                p.OnPenMove += (s, e) => events.Add("move " + e.X + " " + e.Y);
                p.OnPenUp += (s, e) => events.Add("up");
                p.OnPenHover += (s, e) => events.Add("hover " + e.X + " " + e.Y);
                p.OnPenButtonDown += (s, e) => events.Add("button down");
                p.OnPenButtonUp += (s, e) => events.Add("button up");
                p.OnBatteryStatus += (s, e) => events.Add("battery " + e.Status);
                Core.RegisterComponent(p);
                return p;
            });
            // Clearing the button state and parsing a packet with no flag bits returns the shared
            // Core to pen up; the "up" this raises is taken here so each test's first Next sees
            // only its own events.
            Core.PenButtonState = false;
            Core.ParsePacket(Packet(0x40, 0, 0, 0));
            Assert.Equal("up", Next());
        }

        public void Dispose()
        {
            // Unregistering on the UI thread stops this pen from receiving events raised by later
            // tests.
            Ui.Run(() => Core.UnRegisterComponent(pen));
        }

        [Fact]
        public void ParsePacketTurnsContactHoverAndButtonBitsIntoPenEvents()
        {
            // A packet is a first byte, a flag byte, then X and Y as little-endian 16-bit values.
            // Here a first byte of 0x41 yields "battery Low" and 0x42 later yields "battery
            // Normal"; flag 0x01 is contact, 0x08 hover and 0x02 the button.
            Core.ParsePacket(Packet(0x41, 0x01, 10, 20));
            // -21 goes in as 0xEB, 0xFF and comes back as -21, so coordinates are signed; contact
            // that stays set becomes a move, not a second down.
            Core.ParsePacket(Packet(0x40, 0x01, 11, -21));
            // Contact dropped with hover set gives "up" and then "hover".
            Core.ParsePacket(Packet(0x40, 0x08, 12, 22));
            // 0x0A is hover plus button, and the hover is raised before "button down".
            Core.ParsePacket(Packet(0x40, 0x0A, 13, 23));
            // With the button still held, 0x02 alone raises only the hover and no second button
            // event.
            Core.ParsePacket(Packet(0x40, 0x02, 14, 24));
            // With every bit cleared, "battery Normal" is followed by the lift and then the button
            // release, in that order.
            Core.ParsePacket(Packet(0x42, 0x00, 15, 25));

            string[] expected =
            {
                "battery Low", "down 10 20", "move 11 -21", "up", "hover 12 22", "hover 13 23", "button down",
                "hover 14 24", "battery Normal", "up", "button up"
            };
            foreach (string e in expected)
            {
                Assert.Equal(e, Next());
            }
        }

        [Fact]
        public void PenEventsReachTheUiThreadInTheOrderOfThePackets()
        {
            // One down and then 300 moves with X from 1 to 300 must come out in exactly that
            // sequence, so nothing is reordered or dropped between ParsePacket and the handlers.
            Core.ParsePacket(Packet(0x40, 0x01, 0, 0));
            for (int x = 1; x <= 300; x++)
            {
                Core.ParsePacket(Packet(0x40, 0x01, x, 0));
            }
            Assert.Equal("down 0 0", Next());
            for (int x = 1; x <= 300; x++)
            {
                Assert.Equal("move " + x + " 0", Next());
            }
        }

        [Fact]
        public void ReplyScannerTakesSeveralPacketsInOneReportAndDropsASplitReply()
        {
            // Made through the non-public constructor and never opened; only its receive path is
            // driven.
            SpecifiedUSBDevice device = (SpecifiedUSBDevice)Activator.CreateInstance(typeof(SpecifiedUSBDevice), true);
            // One report carries two 6-byte pen packets and then an 11-byte reply starting 0x80
            // 0xA9. In the reply, 0x22 becomes Core.PID, 3 and 4 become firmware "3.4", and the
            // last byte, 2, makes GetTabletMode true.
            byte[] report = Report(
                0x40, 0x01, 5, 0, 6, 0,
                0x40, 0x01, 7, 0, 8, 0,
                0x80, 0xA9, 0x22, 3, 4, 0, 0, 0, 0, 0, 2);
            Receive(device, report, report.Length);
            Assert.Equal("down 5 6", Next());
            Assert.Equal("move 7 8", Next());
            Assert.Equal(0x22u, Core.PID);
            Assert.Equal("3.4", Core.GetFirmwareVersion());
            Assert.True(Core.GetTabletMode());

            FieldInfo result = typeof(SpecifiedUSBDevice).GetField("ResultBuffer", BindingFlags.Instance | BindingFlags.NonPublic);
            // Only four of the six reply bytes arrive, so the reply is dropped and ResultBuffer
            // stays null; the whole six-byte reply that follows is kept byte for byte.
            byte[] split = Report(0x81, 0xD1, 0x2A, 0);
            Receive(device, split, 5);
            Assert.Null(result.GetValue(device));

            byte[] whole = Report(0x81, 0xD1, 0x2A, 0, 0, 0);
            Receive(device, whole, whole.Length);
            Assert.Equal(new byte[] { 0x81, 0xD1, 0x2A, 0, 0, 0 }, (byte[])result.GetValue(device));
            // Resetting the static PID keeps this test's value out of later tests.
            Core.PID = 0;
        }

        [Fact]
        public void AFailedDetectOrSynchronousDownloadReportsItsError()
        {
            pen.OnDetectCompleted += (s, e) => events.Add("detected " + e.Detected + ": " + e.Error.Message);
            // The private completion handler is invoked on the UI thread with a null sender and
            // arguments that carry an error, the way a background worker reports a failed probe.
            MethodInfo detectCompleted = typeof(Core).GetMethod("DetectBackgroundWorker_RunWorkerCompleted", BindingFlags.Static | BindingFlags.NonPublic);
            RunWorkerCompletedEventArgs failed = new RunWorkerCompletedEventArgs(null, new PegasusPenException("probe failed"), false);
            Ui.Run(() => detectCompleted.Invoke(null, new object[] { null, failed }));
            Assert.Equal("detected False: probe failed", Next());

            // A device that can't be written to fails the download on the worker.
            Core.PenDevice = (IPenDevice)Activator.CreateInstance(typeof(SpecifiedUSBDevice), true);
            try
            {
                // Ui.Run goes through Control.Invoke, so the error may come back wrapped;
                // GetBaseException reaches the innermost exception, which must be the HID
                // device's.
                Exception error = Record.Exception(() => Ui.Run(() => Core.DownloadSync2(pen)));
                Assert.IsType<HIDDeviceException>(error?.GetBaseException());
            }
            finally
            {
                // Resetting PenDevice keeps the unopened device out of the tests that follow.
                Core.PenDevice = null;
            }
        }

        [Fact]
        public void ADownloadHeaderLaterThanTheCommandIsWaitedForAndPenPacketsFollowIt()
        {
            bool connected = false;
            // The pen script is started first: its constructor sets PEGASUS_HID_ROOT and waits for
            // "plugged" before the pen is enabled and looks for a device.
            using (PenStandIn standIn = new PenStandIn())
            using (PenOnForm form = new PenOnForm(p => p.OnConnect += (s, e) => connected = true))
            {
                Ui.Waiting(() => connected);
                SpecifiedUSBDevice device = (SpecifiedUSBDevice)Core.PenDevice;
                // GetNotesSize waits for a download header, so it runs on a task while the test
                // plays the device's part.
                Task<int> size = Task.Run(() => device.GetNotesSize());
                // "cmd B5" shows the command has reached the script; the 100 ms pause makes the
                // header arrive after GetNotesSize has started waiting.
                standIn.Expect("cmd B5");
                Thread.Sleep(100);
                // The header's 0, 2 gives a count of 2, so the size returned is two input reports'
                // worth.
                byte[] header = Report(0xAA, 0xAA, 0xAA, 0xAA, 0xAA, 0, 2, 0x55, 0x55);
                Receive(device, header, header.Length);
                Assert.Equal(2 * device.InputReportLength, size.Result);
                // After the header the script must receive B7, and a pen line sent afterwards must
                // still reach events through the pen registered in the constructor.
                standIn.Expect("cmd B7");
                standIn.Send("down 3 4");
                Assert.Equal("down 3 4", Next());
            }
        }

        private static void Receive(SpecifiedUSBDevice device, byte[] report, int length)
        {
            // Hands the report and length to the device's private receive handler, as the read
            // thread would.
            typeof(SpecifiedUSBDevice).GetMethod("HandleDataReceived", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(device, new object[] { report, length });
        }

        /// <summary>
        /// An input report as the read thread hands it on: report ID 0, then the bytes.
        /// </summary>
        private static byte[] Report(params int[] bytes)
        {
            byte[] report = new byte[bytes.Length + 1];
            // Index 0 stays 0 as the report ID; every value is truncated to a byte.
            for (int i = 0; i < bytes.Length; i++) report[i + 1] = (byte)bytes[i];
            return report;
        }

        private static byte[] Packet(int first, int flags, int x, int y)
        {
            // X and Y are split low byte first; for example, x = 300 gives 0x2C, 0x01.
            return new byte[] { (byte)first, (byte)flags, (byte)x, (byte)(x >> 8), (byte)y, (byte)(y >> 8) };
        }

        private string Next()
        {
            string e;
            Assert.True(events.TryTake(out e, 5000), "no event came");
            return e;
        }
    }
}

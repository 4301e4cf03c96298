/*
 * Runs the pen library against the Python pen script. Each test starts a PenStandIn, enables a
 * PenOnForm pen whose handlers write strings into a blocking queue, and then drives the device,
 * either by sending lines to the script or by setting device properties. It then checks the events
 * raised and the lines the script prints. Next waits up to 15 seconds for an event, and Expect
 * skips printed lines until one contains the text asked for. Pen and device properties are changed
 * inside Ui.Run because the pen belongs to the UI thread.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;
using Pegasus.Library;
using Xunit;

namespace Tests.PegasusLibrary
{
    public class PenJobsTests
    {
        [Fact]
        public void ConnectsOnTheUiThreadAndFollowsUnplugAndPlug()
        {
            BlockingCollection<string> events = new BlockingCollection<string>();
            using (PenStandIn standIn = new PenStandIn())
            using (PenOnForm form = new PenOnForm(pen =>
            {
                // Each handler records the thread it ran on, so the test can check that connect
                // and disconnect arrive on the UI thread.
                pen.OnConnect += (s, e) => events.Add("connect " + Thread.CurrentThread.ManagedThreadId);
                pen.OnDisconnect += (s, e) => events.Add("disconnect " + Thread.CurrentThread.ManagedThreadId);
            }))
            {
                // Ui.ThreadId asks the UI thread for its own managed thread id.
                string ui = " " + Ui.ThreadId;
                Assert.Equal("connect" + ui, Next(events));
                Assert.True(form.Pen.Connected);
                // Firmware "1.7" and product ID 10 are what the script's device reports; both are
                // read on the UI thread.
                Assert.Equal("1.7", Ui.Run(() => form.Pen.Device.Firmware));
                Assert.Equal(10u, Ui.Run(() => form.Pen.Device.ProductID));

                // "unplug" and "plug" make the script remove and re-add its device, and the pen
                // follows each change with an event.
                standIn.Send("unplug");
                Assert.Equal("disconnect" + ui, Next(events));
                Assert.False(form.Pen.IsPenConnected());

                standIn.Send("plug");
                Assert.Equal("connect" + ui, Next(events));

                // Turning the pen off and on again finds the device still present and raises one
                // more connect.
                Ui.Run(() => form.Pen.Enabled = false);
                Ui.Run(() => form.Pen.Enabled = true);
                Assert.Equal("connect" + ui, Next(events));
                // The script prints each OS command it receives, here as "os 3".
                Ui.Run(() => form.Pen.SendOSCommand(3));
                standIn.Expect("os 3");
            }
        }

        [Fact]
        public void PenLinesReachTheEventsUnlessActivityEventsAreHeldBack()
        {
            BlockingCollection<string> events = new BlockingCollection<string>();
            using (PenStandIn standIn = new PenStandIn())
            using (PenOnForm form = new PenOnForm(pen =>
            {
                pen.OnConnect += (s, e) => events.Add("connect");
                pen.OnPenDown += (s, e) => events.Add("down " + e.X + " " + e.Y);
                pen.OnPenMove += (s, e) => events.Add("move " + e.X + " " + e.Y);
                pen.OnPenUp += (s, e) => events.Add("up");
                pen.OnPenHover += (s, e) => events.Add("hover " + e.Location.X + " " + e.Location.Y);
                pen.OnPenButtonDown += (s, e) => events.Add("button down");
                pen.OnPenButtonUp += (s, e) => events.Add("button up");
            }))
            {
                Assert.Equal("connect", Next(events));
                // All five lines go out before any event is read, and the queue keeps the events
                // in order.
                foreach (string line in new[] { "down 100 200", "move -5 -7", "up", "hover 30 40", "button 1" })
                {
                    standIn.Send(line);
                }
                Assert.Equal("down 100 200", Next(events));
                Assert.Equal("move -5 -7", Next(events));
                Assert.Equal("up", Next(events));
                // "button 1" arrives while hovering at 30, 40, so that hover is raised again
                // before "button down", and the hover appears twice.
                Assert.Equal("hover 30 40", Next(events));
                Assert.Equal("hover 30 40", Next(events));
                Assert.Equal("button down", Next(events));

                // With activity events off, "down 1 1" raises nothing while the button release
                // still does, so the next event read is "button up".
                Ui.Run(() => form.Pen.EnableActivityEvents = false);
                standIn.Send("down 1 1");
                standIn.Send("button 0");
                Assert.Equal("button up", Next(events));

                // No handler is attached for battery here, so the test polls Device.BatteryStatus
                // on the UI thread until the low reading appears.
                standIn.Send("battery low");
                Ui.Waiting(() => Ui.Run(() => form.Pen.Device.BatteryStatus) == BatteryStatus.Low);
            }
        }

        [Fact]
        public void DeviceSettingsReachTheDeviceAndReadBack()
        {
            BlockingCollection<string> events = new BlockingCollection<string>();
            // The script is started with VID 04F3 and PID 000A instead of the defaults.
            using (PenStandIn standIn = new PenStandIn("04F3", "000A"))
            using (PenOnForm form = new PenOnForm(pen =>
            {
                pen.OnConnect += (s, e) => events.Add("connect");
                // Each raw event is recorded as "raw" followed by the event's text, which begins
                // with a space.
                pen.OnRawDataReceived += (s, e) => events.Add("raw" + e);
                pen.OnPenUp += (s, e) => events.Add("up");
            }))
            {
                Assert.Equal("connect", Next(events));
                Device device = form.Pen.Device;
                // Everything below runs on the UI thread. Expect still works there because the
                // script's lines are collected by the process's error-output reader, not by the UI
                // loop.
                Ui.Run(() =>
                {
                    // Tablet mode and pen mode reach the device together: tablet mode on prints
                    // pen mode 0 and tablet mode 2, and pen mode Mouse then prints pen mode 2 and
                    // tablet mode 0.
                    device.TabletMode = true;
                    standIn.Expect("pen mode 0 tablet mode 2");
                    Assert.True(device.TabletMode);
                    device.PenMode = PenMode.Mouse;
                    standIn.Expect("pen mode 2 tablet mode 0");

                    device.DeviceID = 1234;
                    Assert.Equal(1234, device.DeviceID);
                    device.ClearDeviceID();
                    Assert.Equal(0, device.DeviceID);
                    Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 }, device.DeviceChipID);

                    // The script answers the raw B3 command with "disconnect", yet port, product
                    // ID and firmware still read back afterwards.
                    device.SendCommand(new byte[] { 0xB3 });
                    Assert.Equal("disconnect", After(standIn.Expect("B3")));
                    Assert.Equal("USB", device.Port);
                    Assert.Equal(10u, device.ProductID);
                    Assert.Equal("1.7", device.Firmware);

                    // These settings are checked only by reading them back.
                    device.MouseEmulation = true;
                    Assert.True(device.MouseEmulation);
                    device.DeviceAngle = 12.5f;
                    Assert.Equal(12.5f, device.DeviceAngle);
                    device.DeviceOffset = new Point(5, 10);
                    Assert.Equal(new Point(5, 10), device.DeviceOffset);
                    device.MouseResolution = 150;
                    Assert.Equal(150u, device.MouseResolution);
                    device.DevicePosition = DevicePosition.Left;
                    Assert.Equal(DevicePosition.Left, device.DevicePosition);
                    Assert.False(device.OrientationSupport);

                    // Each element goes out as its own command, scaled by 10000 apart from the
                    // offsets. Matrix(1.25, 0.5, -0.25, 1, 300, -40) gives CA 12500 from 1.25, CB
                    // -2500 from the third element, CC 5000 from the second element, CD 10000 from
                    // 1, and CE 300 and CF -40 unscaled. The two middle elements are therefore
                    // sent in swapped order.
                    form.Pen.SetCalibration(new Matrix(1.25f, 0.5f, -0.25f, 1f, 300f, -40f));
                    Assert.Equal("calibration CA 12500", After(standIn.Expect("CA")));
                    Assert.Equal("calibration CB -2500", After(standIn.Expect("CB")));
                    Assert.Equal("calibration CC 5000", After(standIn.Expect("CC")));
                    Assert.Equal("calibration CD 10000", After(standIn.Expect("CD")));
                    Assert.Equal("calibration CE 300", After(standIn.Expect("CE")));
                    Assert.Equal("calibration CF -40", After(standIn.Expect("CF")));
                    form.Pen.SendOSCommand(3);
                    Assert.Equal("os 3", After(standIn.Expect("os")));

                    // In raw mode, "down 1 2" reaches OnRawDataReceived as report ID 00, 0x40,
                    // flag 01, and then X 1 and Y 2, each low byte first.
                    device.RawMode = true;
                    Assert.True(device.RawMode);
                });
                standIn.Send("down 1 2");
                Assert.StartsWith("raw 00 40 01 01 00 02 00 00", Next(events));
                // Leaving raw mode sends command 99, which the script prints as "raw mode off".
                Ui.Run(() => device.RawMode = false);
                Assert.Equal("raw mode off", After(standIn.Expect("99")));

                // Mouse emulation (left on above) moves the pointer by the pen's motion.
                Ui.Run(() => Cursor.Position = new Point(200, 200));
                // From 200, 200 the pen moves by 10, 5 between down and move, so the pointer ends
                // at 210, 205; waiting for "up" makes sure all three lines were handled before the
                // cursor is read.
                foreach (string line in new[] { "down 100 100", "move 110 105", "up" }) standIn.Send(line);
                Assert.Equal("up", Next(events));
                Assert.Equal(new Point(210, 205), Ui.Run(() => Cursor.Position));
                // With emulation off, the same kind of gesture, here by 50, 50, leaves the pointer
                // where it was.
                Ui.Run(() => device.MouseEmulation = false);
                foreach (string line in new[] { "down 100 100", "move 150 150", "up" }) standIn.Send(line);
                Assert.Equal("up", Next(events));
                Assert.Equal(new Point(210, 205), Ui.Run(() => Cursor.Position));
            }
        }

        private static string Next(BlockingCollection<string> events)
        {
            string e;
            Assert.True(events.TryTake(out e, 15000), "no event came");
            return e;
        }

        /// <summary>
        /// The stand-in's words after the command bytes it prints.
        /// </summary>
        private static string After(string line)
        {
            // Searching from index 5 passes over any ": " in the first five characters, and adding
            // 2 skips the ": " itself.
            return line.Substring(line.IndexOf(": ", 5) + 2);
        }
    }
}

using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;

namespace Pegasus.Library.Internal
{
    /// <summary>
    /// A HID device reached through the Linux hidraw interface. Reports on the node are 64 bytes;
    /// the buffers here are 65 bytes with the report ID first. A read thread hands each input
    /// report to HandleDataReceived, or, while HoldAsyncRead is set, keeps it for the direct reads.
    /// </summary>
    internal abstract class HIDDevice : IDisposable
    {
        private const int NodeReportLength = 64;
        private const int ReadTimeout = 500;

        private FileStream file;
        private Thread readThread;
        private bool holdAsyncRead;
        private readonly BlockingCollection<byte[]> heldReports = new BlockingCollection<byte[]>();

        /// <summary>
        /// Raised on the read thread when a read fails: the device is gone.
        /// </summary>
        public event EventHandler DeviceRemoved;

        public int InputReportLength { get { return NodeReportLength + 1; } }

        public int OutputReportLength { get { return NodeReportLength + 1; } }

        /// <summary>
        /// While set, input reports are kept for readRawReportFromDevice and
        /// readSingleReportFromDevice instead of going to HandleDataReceived. Clearing it drops the
        /// reports that nobody read.
        /// </summary>
        protected bool HoldAsyncRead
        {
            get { return holdAsyncRead; }
            set
            {
                holdAsyncRead = value;
                if (!value)
                {
                    byte[] report;
                    while (heldReports.TryTake(out report)) { }
                }
            }
        }

        public static string AssemblyDirectory
        {
            get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); }
        }

        /// <summary>
        /// The folder that holds sys/ and dev/: "/" unless PEGASUS_HID_ROOT names another.
        /// </summary>
        private static string Root
        {
            get { return Environment.GetEnvironmentVariable("PEGASUS_HID_ROOT") ?? "/"; }
        }

        /// <summary>
        /// Finds the hidraw node whose uevent holds HID_ID=0003:0000VVVV:0000PPPP, opens it and
        /// returns it as an instance of type, or null when there is none or it can't be opened.
        /// </summary>
        public static HIDDevice FindDevice(int vendor_id, int product_id, Type type)
        {
            string classFolder = Path.Combine(Root, "sys/class/hidraw");
            if (!Directory.Exists(classFolder))
            {
                return null;
            }
            string hidId = string.Format("HID_ID=0003:{0:X8}:{1:X8}", vendor_id, product_id);
            foreach (string node in Directory.GetDirectories(classFolder))
            {
                try
                {
                    string uevent = File.ReadAllText(Path.Combine(node, "device/uevent"));
                    if (uevent.IndexOf(hidId, StringComparison.OrdinalIgnoreCase) < 0)
                    {
                        continue;
                    }
                    FileStream file = new FileStream(Path.Combine(Root, "dev/" + Path.GetFileName(node)),
                        FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
                    HIDDevice device = (HIDDevice)Activator.CreateInstance(type, true);
                    device.Open(file);
                    return device;
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
            return null;
        }

        private void Open(FileStream stream)
        {
            file = stream;
            readThread = new Thread(ReadThreadProc);
            readThread.IsBackground = true;
            readThread.Name = "HID read";
            readThread.Start();
        }

        private void ReadThreadProc()
        {
            try
            {
                while (true)
                {
                    // Byte 0 is the report ID, which hidraw leaves out for unnumbered reports.
                    byte[] report = new byte[InputReportLength];
                    for (int count = 1; count < report.Length; )
                    {
                        int read = file.Read(report, count, report.Length - count);
                        if (read <= 0)
                        {
                            throw new IOException("The device is gone.");
                        }
                        count += read;
                    }
                    if (HoldAsyncRead)
                    {
                        heldReports.Add(report);
                    }
                    else
                    {
                        HandleDataReceived(report, report.Length);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugString("Read failed: " + ex.Message);
                Dispose();
                EventHandler removed = DeviceRemoved;
                if (removed != null)
                {
                    removed(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Called on the read thread with each input report.
        /// </summary>
        protected abstract void HandleDataReceived(byte[] data, int dataLength);

        public virtual void SendUSBCommand(byte[] Command)
        {
            Write(Command);
        }

        /// <summary>
        /// Sends an output report as it is, report ID first.
        /// </summary>
        public void Write(byte[] report)
        {
            try
            {
                file.Write(report, 0, report.Length);
                file.Flush();
            }
            catch (Exception ex)
            {
                throw HIDDeviceException.GenerateError(ex.Message);
            }
        }

        /// <summary>
        /// Reads the next input report into buffer; false when none comes within the timeout.
        /// </summary>
        protected bool readRawReportFromDevice(ref byte[] buffer, ref int bytesRead)
        {
            byte[] report;
            bytesRead = 0;
            if (!heldReports.TryTake(out report, ReadTimeout))
            {
                return false;
            }
            Array.Copy(report, buffer, report.Length);
            bytesRead = report.Length;
            return true;
        }

        /// <summary>
        /// Returns the next input report, or null when none comes within the timeout.
        /// </summary>
        protected byte[] readSingleReportFromDevice()
        {
            byte[] report;
            return heldReports.TryTake(out report, ReadTimeout) ? report : null;
        }

        protected void DebugString(string message)
        {
            OutputDebugString(GetType().Name + ": " + message);
        }

        public static void OutputDebugString(string message)
        {
            Debug.WriteLine(message);
        }

        public void Dispose()
        {
            file.Dispose();
        }
    }
}

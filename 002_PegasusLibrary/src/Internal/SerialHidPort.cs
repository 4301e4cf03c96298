/*
 * Opens a serial port by number, wraps it in a SpecifiedSerialDevice and raises arrival. That
 * device rebuilds 6-byte packets from the byte stream and passes each to Core.ParsePacket. On a
 * port error or a failed read it closes the port and raises Removed; SerialHidPort then clears
 * SpecifiedDevice and raises its own removal event. Every IPenDevice command except GetPortName
 * throws a PegasusPenException.
 */
using System;
using System.Drawing.Drawing2D;
using System.IO.Ports;

namespace Pegasus.Library.Internal
{
    /// <summary>
    /// Finds and keeps a pen on a serial port ("COM" and the port number).
    /// </summary>
    internal class SerialHidPort
    {
        public SpecifiedSerialDevice SpecifiedDevice { get; private set; }

        public event EventHandler OnSpecifiedDeviceArrived;
        public event EventHandler OnSpecifiedDeviceRemoved;

        /// <summary>
        /// The port name is "COM" and the number, so 3 opens "COM3". Any exception from Open
        /// returns false and raises no event.
        /// </summary>
        public bool CheckDevicePresent(int comPort)
        {
            SerialPort port = new SerialPort("COM" + comPort);
            try
            {
                port.Open();
            }
            catch (Exception)
            {
                return false;
            }
            SpecifiedDevice = new SpecifiedSerialDevice(port, comPort);
            // The handler clears SpecifiedDevice before raising OnSpecifiedDeviceRemoved, so
            // listeners already see no device.
            SpecifiedDevice.Removed += delegate
            {
                SpecifiedDevice = null;
                if (OnSpecifiedDeviceRemoved != null)
                {
                    OnSpecifiedDeviceRemoved(this, EventArgs.Empty);
                }
            };
            if (OnSpecifiedDeviceArrived != null)
            {
                OnSpecifiedDeviceArrived(this, EventArgs.Empty);
            }
            return true;
        }
    }

    /// <summary>
    /// A pen on a serial port. It sends the same 6-byte packets as the USB pen, which go to
    /// Core.ParsePacket; device commands are for USB devices only.
    /// </summary>
    internal class SpecifiedSerialDevice : IPenDevice
    {
        private readonly SerialPort port;
        private readonly int comPort;
        private readonly byte[] packet = new byte[6];
        private int packetLength;

        public event EventHandler Removed;

        public SpecifiedSerialDevice(SerialPort port, int comPort)
        {
            this.port = port;
            this.comPort = comPort;
            port.DataReceived += Port_DataReceived;
            port.ErrorReceived += delegate { Close(); };
        }

        /// <summary>
        /// A packet starts at a byte with the 0x40 mark; bytes before one are skipped.
        /// </summary>
        private void Port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                while (port.BytesToRead > 0)
                {
                    byte b = (byte)port.ReadByte();
                    // Only the first byte of a packet is checked for the 0x40 bit. While waiting,
                    // 0x41 starts a packet and 0x81 is dropped; once a packet has begun, the next
                    // five bytes are taken whatever their value.
                    if (packetLength == 0 && (b & 0x40) != 0x40)
                    {
                        continue;
                    }
                    packet[packetLength++] = b;
                    // packetLength carries over between DataReceived calls, so a packet split
                    // across two events is still completed.
                    if (packetLength == packet.Length)
                    {
                        // ParsePacket is handed the shared buffer, not a copy, and later bytes
                        // overwrite it.
                        Core.ParsePacket(packet);
                        packetLength = 0;
                    }
                }
            }
            catch (Exception)
            {
                Close();
            }
        }

        public void Close()
        {
            // Checking IsOpen keeps a second error, after the port has closed, from raising
            // Removed again.
            if (port.IsOpen)
            {
                port.Close();
                if (Removed != null)
                {
                    Removed(this, EventArgs.Empty);
                }
            }
        }

        public string GetPortName()
        {
            return "COM" + comPort;
        }

        /// <summary>
        /// Each unsupported command throws a new exception with the same message.
        /// </summary>
        private static PegasusPenException NotSupported()
        {
            return new PegasusPenException("Only USB devices supports this command.");
        }

        public int GetDeviceID() { throw NotSupported(); }
        public void ClearDeviceID() { throw NotSupported(); }
        public void SetDeviceID(int DeviceID) { throw NotSupported(); }
        public void SendOSCommand(byte osVersion) { throw NotSupported(); }
        public void DisconnectDevice() { throw NotSupported(); }
        public byte[] GetDeviceChipID() { throw NotSupported(); }
        public bool SetTabletAndPenMode(byte tabletModeValue, byte penModeValue) { throw NotSupported(); }
        public void SendGetVersionCommand() { throw NotSupported(); }
        public void SetDateTime() { throw NotSupported(); }
        public void Download() { throw NotSupported(); }
        public bool Erase() { throw NotSupported(); }
        public void SetCalibration(Matrix TransformMatrix) { throw NotSupported(); }
    }
}

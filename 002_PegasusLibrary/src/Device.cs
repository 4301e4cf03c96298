using System;

namespace Pegasus.Library
{
    /// <summary>
    /// Device is a class representing a collection of all runtime Pen peoperties.
    /// Some of the properties are read only. 
    /// Some of the are internal device settings, which can be modified by changing the property value.
    /// The Device class is available only at runtime, after connecting to the device.
    /// </summary>
    [System.ComponentModel.Description("Device is a class representing a collection of all runtime Pen peoperties. Some of the properties are read only. Some of the are internal device settings, which can be modified by changing the property value. The Device class is available only at runtime, after connecting to the device.")]
    public class Device
    {

        /// <summary>
        /// Clears the Device ID - to false, allowing a new Device inquery, 
        /// if searching for a specified Pen Device again.
        /// </summary>
        public void ClearDeviceID()
        {
            // Resets the stored ID so the next search asks the device for it again.
            Internal.Core.ClearDeviceID();
        }

        /// <summary>
        /// Sends a predefined set of commans to the specified Pen Device. 
        /// Only USB devices supports the usage of Commands.
        /// </summary>
        /// <param name="Command">
        /// Each array represent a command being sent. 
        /// The first byte is the control code, the rest is paramater bytes.
        /// </param>
        public void SendCommand(byte[] Command)
        {

            // Both checks run before the cast, so the cast below always yields a USB device and
            // never null.
            if (Internal.Core.PenDevice == null)
                throw new PegasusPenException("Device is not connected.");

            if (!(Internal.Core.PenDevice is Internal.SpecifiedUSBDevice))
                throw new PegasusPenException("Only USB devices supports sending commands.");

            (Internal.Core.PenDevice as Internal.SpecifiedUSBDevice).SendUSBCommand(Command);
        }

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.Category("Capabilities")]
        [System.ComponentModel.Description("Returns true if the connected Pen device support Orientation feature.")]
        [System.ComponentModel.ReadOnly(true)]
        [Obsolete()]
        public bool OrientationSupport
        {
            get { return Internal.Core.IsOrientationSupported(); }
            // The empty private setter ignores any value, so the property stays effectively
            // read-only.
            private set { }
        }

        /// <summary>
        /// Gets the Device Battery Status.
        /// </summary>
        [System.ComponentModel.Category("Device Info")]
        [System.ComponentModel.Description("Gets the device battery status. Read Only.")]
        [System.ComponentModel.ReadOnly(true)]
        public BatteryStatus BatteryStatus
        {
            get
            {
                return Internal.Core.GetBatteryStatus();
            }
        }

        /// <summary>
        /// Gets the device port name.
        /// </summary>
        [System.ComponentModel.Category("Device Info")]
        [System.ComponentModel.Description("Get the port which the device is connected to. can be USB or COM number. Read Only.")]
        [System.ComponentModel.ReadOnly(true)]
        public string Port
        {
            // Unlike the other members, this reads the device directly with no null check, so it
            // fails when no device is connected.
            get { return Internal.Core.PenDevice.GetPortName(); }
        }

        /// <summary>
        /// Mouse Emulation - enables / disable the Mouse Emulation functionality.
        /// </summary>
        [System.ComponentModel.Category("Device Settings")]
        [System.ComponentModel.Description("Indicates if Mouse Emulation is active or not. When Mouse Emulation is active, the Pen Device behaves like an additional mouse, in addition to its Pen functionality.")]
        public bool MouseEmulation
        {
            get { return Internal.Core.MouseEmulation; }
            set { Internal.Core.MouseEmulation = value; }
        }

        /// <summary>
        /// These helpers split and join 16-bit and 32-bit values in little-endian order: the low
        /// part is the least significant half.
        /// </summary>
        private  ushort LowWord(uint integer)
        {
            return (ushort)(integer & 0xffff);
        }


        private  ushort HiWord(uint integer)
        {
            return (ushort)((integer >> 16) & 0xffff);


        }

        private  byte LowByte(ushort integer)
        {
            return (byte)(integer & 0xff);
        }


        private  byte HiByte(ushort integer)
        {
            return (byte)((integer >> 8) & 0xff);
        }

        private  ushort MakeWord(byte LowByte, byte HiByte)
        {
            // For example, low 0x34 and high 0x12 give 0x1234.
            return (ushort)(((HiByte & 0xff) << 8) | (LowByte & 0xff));
        }

        private  uint MakeLong(ushort LowWord, ushort HiWord)
        {
            // The high word is shifted as an int, so a high word of 0x8000 or more sets the sign
            // bit before the cast back to uint.
            return (uint)(((HiWord & 0xffff) << 16) | (LowWord & 0xffff));
        }


        /// <summary>
        /// Gets the device firmware version
        /// </summary>
        [System.ComponentModel.Description("Gets the device firmware version. Read Only.")]
        [System.ComponentModel.Category("Device Info")]
        [System.ComponentModel.ReadOnly(true)]
        public string Firmware
        {
            get
            {
                return Internal.Core.GetFirmwareVersion();
            }
        }

        /// <summary>
        /// Gets or Sets the device ID
        /// </summary>
        [System.ComponentModel.Category("Device Settings")]
        [System.ComponentModel.Description("Gets or Sets the device ID - A uniqe integer number, identifying the device.")]
        public int DeviceID
        {
            get
            {

                return Internal.Core.GetDeviceID();
            }

            set
            {
                Internal.Core.SetDeviceID(value);
            }

        }

        /// <summary>
        /// Gets the device 96bit chip ID
        /// </summary>
        [System.ComponentModel.Category("Device Info")]
        [System.ComponentModel.Description("Gets the device chip ID - A uniqe 96 bit number, identifying the specified device. Read Only.")]
        public byte[] DeviceChipID
        {
            get
            {
                return Internal.Core.GetDeviceChipID();
            }

        }




        /// <summary>
        /// Gets or sets the device tablet mode.
        /// </summary>
        [System.ComponentModel.Category("State")]
        [System.ComponentModel.Description("Gets or sets the Tablet mode.")]
        public bool TabletMode
        {
            get
            {
                return Internal.Core.GetTabletMode();
            }
            set
            {
                Internal.Core.SetTabletMode(value);
            }
        }

        /// <summary>
        /// Gets or sets the device pen mode.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the pen mode.")]
        [System.ComponentModel.Category("State")]
        public PenMode PenMode
        {
            // This is write-only; the pen mode cannot be read back through this class.
            set
            {
                Internal.Core.SetPenMode(value);
            }
        }

        /// <summary>
        /// Gets or sets the device raw data mode.
        /// </summary>
        [System.ComponentModel.Browsable(true)]

        [System.ComponentModel.Category("State")]
        [System.ComponentModel.Description("Gets or sets the Raw mode.")]
        public bool RawMode
        {
            get
            {
                // Reading never throws: with no connection, or with a device that is not USB, raw
                // mode is reported as off.
                if (Internal.Core.PenDevice == null) return false;
                else
                    if (!(Internal.Core.PenDevice is Internal.SpecifiedUSBDevice))
                    return false;
                else
                    return (Internal.Core.PenDevice as Internal.SpecifiedUSBDevice).RawMode;
            }

            set
            {
                // Writing, unlike reading, throws when there is no device or the device is not
                // USB, so callers need to check the connection before they switch raw mode.
                if (Internal.Core.PenDevice == null)
                    throw new PegasusPenException("Device is not connected.");

                if (!(Internal.Core.PenDevice is Internal.SpecifiedUSBDevice))
                    throw new PegasusPenException("Only USB devices supports Raw Mode.");
                

                (Internal.Core.PenDevice as Internal.SpecifiedUSBDevice).RawMode = value;
            }
        }

        /// <summary>
        /// Gets or sets the default pen mode. It is the pen mode that was set on the device, when conected.
        /// </summary>
        [Obsolete("This property is obsolete, and no longer implemented.", true)]
        [System.ComponentModel.Browsable(false)]
        public PenMode DefaultPenMode
        {
            // Marked obsolete as an error, so any code using it fails to compile; the getter
            // always returns Pen and the setter ignores its value.
            get
            { return PenMode.Pen; }
            set
            { }
        }

        /// <summary>
        /// Gets or sets the device position on the page.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [Obsolete()]
        [System.ComponentModel.Category("State")]
        [System.ComponentModel.Description("Gets or sets the device position on the page")]
        public DevicePosition DevicePosition
        {
            get
            {
                return Internal.Core.GetDevicePosition();
            }
            set
            {
                Internal.Core.SetDevicePosition(value);
            }
        }


        /// <summary>
        /// Get / set the device offset. 
        /// </summary>
        [System.ComponentModel.Category("Device Settings")]
        [System.ComponentModel.Description("The device x and y offset, from the page origin.")]
        [Obsolete()]
        [System.ComponentModel.Browsable(false)]
        public System.Drawing.Point DeviceOffset
        {
            get
            {
                ushort u = (ushort)Internal.Core.GetDeviceOffset();

                // Only the low 16 bits of the stored offset are used: the low byte becomes X and
                // the high byte Y, so a value of 0x0A05 gives the point (5, 10).
                return new System.Drawing.Point(LowByte(u), HiByte(u));

            }
            set
            {
                // X and Y are each cut to one byte before packing, so a coordinate of 300 is
                // stored as 44; the packed value is X in the low byte and Y in the high byte, e.g.
                // (5, 10) becomes 0x0A05, as the getter reads it.
                Internal.Core.SetDeviceOffset(MakeWord((byte)(value.X), (byte)(value.Y)));
            }
        }
        /// <summary>
        /// Device Angle
        /// </summary>
        [System.ComponentModel.Category("Device Settings")]
        [Obsolete()]
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.Description("DeviceAngle")]
        public float DeviceAngle
        {
            // The stored angle is read as a signed 16-bit count of tenths of a degree, so a raw
            // value of 0xFFF6 reads back as -1.0.
            get { return ((short)Internal.Core.GetDeviceAngle()) / 10f; }
            // Multiplying by ten and casting keeps one decimal place and drops the rest, so 12.37
            // is stored as 123; a negative angle goes through int and is stored as a wrapped
            // unsigned value, which reads back correctly while its low 16 bits carry it.
            set { Internal.Core.SetDeviceAngle((uint)(int)(value * 10)); }
        }

        /// <summary>
        /// Mouse Emulation resolution property, between 50-200, 100 is default.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.Category("Device Settings")]
        [System.ComponentModel.Description("MouseResolution")]
        [Obsolete()]
        public uint MouseResolution
        {
            get { return Internal.Core.GetMouseResolution(); }
            set { Internal.Core.SetMouseResolution(value); }

        }

        /// <summary>
        /// Gets the USB ProductID identification number
        /// </summary>
        [System.ComponentModel.Category("Device Info")]
        [System.ComponentModel.Description("The USB ProductID identification number of the connected device.")]
        [System.ComponentModel.ReadOnly(true)]
        public uint ProductID
        {
            get { return Internal.Core.GetProductId(); }

            // Empty on purpose: the product ID comes only from the device, and any assigned value
            // is dropped.
            private set { }
        }


       
    }
}

/*
 * Remembers each requested (type, vendor, product) triple and starts a one-shot timer that re-arms
 * itself every second. On each tick, while no device is held, it tries the triples in the order
 * they were asked for, keeps the first HID device found and raises arrival. When the held device's
 * read thread reports removal, the device is dropped and removal is raised, so later ticks look
 * for one again. The lock guards the list and SpecifiedDevice between callers, timer ticks and the
 * read thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Pegasus.Library.Internal
{
    /// <summary>
    /// Finds and keeps the USB pen. Linux gives no device-change message, so while no device is
    /// attached every (type, vendor, product) that was asked for is looked for about once a second,
    /// and a pen plugged in later connects.
    /// </summary>
    internal class UsbHidPort
    {
        private const int PollInterval = 1000;

        private readonly List<Tuple<Type, int, int>> wanted = new List<Tuple<Type, int, int>>();
        private readonly object sync = new object();
        private Timer pollTimer;

        public HIDDevice SpecifiedDevice { get; private set; }

        public event EventHandler OnSpecifiedDeviceArrived;
        public event EventHandler OnSpecifiedDeviceRemoved;

        public bool CheckDevicePresent(Type type, int vendor_id, int product_id)
        {
            lock (sync)
            {
                Tuple<Type, int, int> id = Tuple.Create(type, vendor_id, product_id);
                // Tuple equality compares all three items, so asking twice for the same ids adds
                // only one entry.
                if (!wanted.Contains(id))
                {
                    wanted.Add(id);
                }
                if (pollTimer == null)
                {
                    // A due time with Timeout.Infinite as the period gives a one-shot timer. Poll
                    // re-arms it in its finally block, so ticks never overlap.
                    pollTimer = new Timer(Poll, null, PollInterval, Timeout.Infinite);
                }
                if (SpecifiedDevice != null)
                {
                    // The device already held is announced again, so that a pen enabled anew connects.
                    Announce();
                    return true;
                }
                return Attach(id);
            }
        }

        /// <summary>
        /// Attach runs with the lock held, from CheckDevicePresent and Poll, so arrival handlers
        /// run inside the lock.
        /// </summary>
        private bool Attach(Tuple<Type, int, int> id)
        {
            HIDDevice device = HIDDevice.FindDevice(id.Item2, id.Item3, id.Item1);
            if (device == null)
            {
                return false;
            }
            SpecifiedDevice = device;
            device.DeviceRemoved += Device_Removed;
            Announce();
            return true;
        }

        private void Announce()
        {
            if (OnSpecifiedDeviceArrived != null)
            {
                OnSpecifiedDeviceArrived(this, EventArgs.Empty);
            }
        }

        private void Poll(object state)
        {
            try
            {
                lock (sync)
                {
                    foreach (Tuple<Type, int, int> id in wanted.ToArray())
                    {
                        if (SpecifiedDevice != null || Attach(id))
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HIDDevice.OutputDebugString("Device arrival failed: " + ex.Message);
            }
            finally
            {
                pollTimer.Change(PollInterval, Timeout.Infinite);
            }
        }

        private void Device_Removed(object sender, EventArgs e)
        {
            lock (sync)
            {
                // A removal from a device that is no longer the held one is ignored, so it cannot
                // clear a newer device.
                if (SpecifiedDevice != sender)
                {
                    return;
                }
                SpecifiedDevice = null;
            }
            // The removal event is raised after the lock is released, on the read thread.
            if (OnSpecifiedDeviceRemoved != null)
            {
                OnSpecifiedDeviceRemoved(this, EventArgs.Empty);
            }
        }
    }
}

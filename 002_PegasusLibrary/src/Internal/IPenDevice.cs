using System.Drawing.Drawing2D;

namespace Pegasus.Library.Internal
{
    /// <summary>
    /// The commands that Core and PegasusPen send to a connected pen device, over USB or serial.
    /// </summary>
    internal interface IPenDevice
    {
        int GetDeviceID();
        void ClearDeviceID();
        void SetDeviceID(int DeviceID);
        void SendOSCommand(byte osVersion);
        void DisconnectDevice();
        byte[] GetDeviceChipID();
        bool SetTabletAndPenMode(byte tabletModeValue, byte penModeValue);
        void SendGetVersionCommand();
        void SetDateTime();
        void Download();
        bool Erase();
        string GetPortName();
        void SetCalibration(Matrix TransformMatrix);
    }
}

namespace Pegasus.Library.Internal
{
    /// <summary>
    /// Internal class to hold extra device information about packets that are sent from the device.
    /// </summary>
    internal class Packet
    {
        /// <summary>
        /// Raw report bytes. DataLength is the count of bytes that are valid in Data.
        /// </summary>
        public byte[] Data;
        public int DataLength;
    }
}

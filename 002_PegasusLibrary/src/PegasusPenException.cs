using System;

namespace Pegasus.Library
{
    /// <summary>
    /// Pen Device Exception class.
    /// </summary>
    internal class PegasusPenException : ApplicationException 
    {

        /// <summary>
        /// Every error in the library derives from this type, so catching it catches the two more
        /// specific errors below as well.
        /// </summary>
        public PegasusPenException (string message): base (message)
        {

        }
    }

    /// <summary>
    /// Pen Device Exception class.
    /// </summary>
    internal class PegasusDeviceNotConnectedException : PegasusPenException
    {

        /// <summary>
        /// Takes no message; the fixed text is the one used for every failed detection.
        /// </summary>
        public PegasusDeviceNotConnectedException () : base ("Error: No compatible Pen Device was found.")
        {

        }
    }

    /// <summary>
    /// Pen Device Exception class.
    /// </summary>
    internal class  PegasusDeviceNotRespondedException : PegasusPenException
    {

        /// <summary>
        /// Like the error above, this always carries the same fixed message.
        /// </summary>
        public PegasusDeviceNotRespondedException () : base ("Error: The Pen device didn't respond as expected.")
        {

        }
    }
}

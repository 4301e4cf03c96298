#region using
using System;
using System.Runtime.InteropServices;

using Pegasus.Components;
#endregion

namespace Pegasus.Library.Internal
{
	#region HIDDeviceException

	/// <summary>
	/// Summary description for HIDDeviceException.
	/// </summary>
	internal class HIDDeviceException : ApplicationException 
	{
		/// <summary>
		/// private constructor
		/// </summary>
		/// <param name="strMessage"></param>
		private HIDDeviceException( string strMessage ) : base( strMessage )
		{
		}
		/// <summary>
		/// Create exception from specified message and win32 error message
		/// </summary>
		/// <param name="strMessage"></param>
		/// <returns></returns>
		internal static HIDDeviceException GenerateWithWinError( string strMessage )
		{
			// Read the last Win32 error before any other call can overwrite it. It only means
			// something after a P/Invoke declared with SetLastError; X8 prints it as eight hex
			// digits, e.g. 00000005.
			int iRet = Marshal.GetLastWin32Error();
			return new HIDDeviceException( string.Format("Msg:{0} WinEr:{1:X8}", strMessage, iRet) );
		}
		/// <summary>
		/// Create exception from specified message
		/// </summary>
		/// <param name="strMessage"></param>
		/// <returns></returns>
		internal static HIDDeviceException GenerateError( string strMessage )
		{
			return new HIDDeviceException( string.Format("Msg:{0}", strMessage) );
		}
	}
	#endregion

}

/*
 * A sequential-layout struct holding a message id and two 16-bit parameter halves, for native
 * interop.
 */
using System.Runtime.InteropServices;

namespace PhotoSketcher
{
	[StructLayout(LayoutKind.Sequential)]
	public struct HardwareInput
	{
		private int uMsg;
		private short wParamL;
		private short wParamH;
	}
}

using System.Runtime.InteropServices;

namespace APO_CPL
{
    /// <summary>
    /// Endpoint handed to the driver library's RunListen2Device and StopListen2Device:
    /// by value, with exactly DEVICEINFO's native layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct ACLDEVICEINFO
    {
        /// <summary>
        /// Keep this the only field; any addition changes the size the native side receives.
        /// </summary>
        public DEVICEINFO DevInfo;

        public ACLDEVICEINFO(DEVICEINFO DevInfo)
        {
            this.DevInfo = DevInfo;
        }
    }
}

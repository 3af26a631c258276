using System.Runtime.InteropServices;

namespace APO_CPL
{
    /// <summary>
    /// Win32 DEV_BROADCAST_DEVICEINTERFACE_W: filter of RegisterDeviceNotificationW and
    /// lParam of WM_DEVICECHANGE for device interfaces.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DEV_BROADCAST_DEVICEINTERFACE
    {
        /// <summary>
        /// This must hold the marshalled size of the whole struct, name buffer included, before
        /// RegisterDeviceNotificationW is called.
        /// </summary>
        public int dbch_size;

        public int dbch_devicetype;

        public int dbch_reserved;

        public System.Guid dbch_classguid;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
        public string dbch_name;
    }
}

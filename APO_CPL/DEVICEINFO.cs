using System.Runtime.InteropServices;

namespace APO_CPL
{
    /// <summary>
    /// One audio endpoint as the driver library (conf\vista\osConfLib.dll) describes it.
    /// Native layout (sequential, Unicode, 4-byte fields, 1056 bytes), passed by value to
    /// PropertyControl and PlayTestSound and returned by GetDeviceById in one LocalAlloc block:
    ///     WCHAR DeviceId[260];   // PnP instance id of the device, shared by its endpoints
    ///     int   DataFlow;        // EDataFlow
    ///     int   JackType;        // FormFactor
    ///     UINT  DeviceState;     // DEVICESTATE
    ///     WCHAR ExtraInfo[260];  // tells apart endpoints of one device and jack type
    ///     int   id;              // endpoint index
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DEVICEINFO
    {
        /// <summary>
        /// ByValTStr copies into a fixed 260-character buffer; a longer string is cut to 259
        /// characters plus the terminator.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string DeviceId;

        /// <summary>
        /// The three enum fields marshal as 4-byte ints, which keeps the 1056-byte layout.
        /// </summary>
        public EDataFlow DataFlow;

        public FormFactor JackType;

        public DEVICESTATE DeviceState;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string ExtraInfo;

        public int id;
    }
}

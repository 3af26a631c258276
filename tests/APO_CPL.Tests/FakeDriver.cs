/*
 * Stands in for the driver library by subclassing IConfigLibrary and registering itself in
 * GlobalClass.ConfLib on construction, so the newest instance handles all driver calls. Values
 * round-trip as text: SetValue stores the first value, and GetValue answers it as an unmanaged
 * UTF-16 string. Every call is logged in Writes or Reads for assertions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace APO_CPL.Tests
{
    /// <summary>
    /// Driver library for the tests: keeps each written value as text and answers it back,
    /// fails for a value never written, and records every read and write.
    /// </summary>
    public class FakeDriver : IConfigLibrary
    {
        public Dictionary<string, string> Values = new Dictionary<string, string>();
        public List<ConfLibProperty> Writes = new List<ConfLibProperty>();
        public List<ConfLibProperty> Reads = new List<ConfLibProperty>();

        public FakeDriver()
        {
            GlobalClass.ConfLib = this;
        }

        public override int GetValue(ref ConfLibProperty propertyValue)
        {
            string text;
            // The read is logged before the lookup, so failed reads show up too.
            Reads.Add(propertyValue);
            if (!Values.TryGetValue(propertyValue.PropertyName, out text))
            {
                // A nonzero result is the failure that the code under test falls back on.
                return 1;
            }
            propertyValue.Value = new object[] { Marshal.StringToHGlobalUni(text) };
            return 0;
        }

        public override int SetValue(ConfLibProperty propertyValue)
        {
            Writes.Add(propertyValue);
            // Invariant culture stores 0.5f as 0.5, so a later read parses it back in the same
            // form.
            Values[propertyValue.PropertyName] = Convert.ToString(propertyValue.Value[0], CultureInfo.InvariantCulture);
            return 0;
        }

        /// <summary>
        /// The remaining operations report success and do nothing.
        /// </summary>
        public override int GetDeviceList(ref ArrayList deviceList) { return 0; }
        public override int PlayTestSound(string wFileName, uint ChannelMask, DEVICEINFO DevInfo) { return 0; }
        public override int StopTestSound() { return 0; }
        public override int CloseTestSound() { return 0; }
        public override int ShowAsioPanel() { return 0; }
        public override int RegisterCallbackFunction(pRegCallbackRoutine RegCallbackRoutine, IntPtr hWnd) { return 0; }
        public override int StartDevice(pGPIOCallBack GPIOCallBack, string VendorId, string ProductId) { return 0; }
        public override int GetCallBack(ref IntPtr SetLEDCallBack) { return 0; }
        public override int GetButtonDescription(IntPtr SetLEDCallBack, uint DeviceId) { return 0; }
        public override int CloseGPIO() { return 0; }
    }
}

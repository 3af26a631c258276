/*
 * Checks that an ACLDEVICEINFO built from a DEVICEINFO marshals to the same size and the very same
 * bytes, so the driver gets identical data either way.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

namespace APO_CPL.Tests
{
    public class ListenToDeviceTests
    {
        [Fact]
        public void ListenToDeviceHandsTheDriverTheDeviceInfoBytes()
        {
            DEVICEINFO mic = new DEVICEINFO { DeviceId = "usb\\vid_0d8c&pid_0302&mi_00\\1", DataFlow = EDataFlow.eCapture, JackType = FormFactor.Mic, DeviceState = DEVICESTATE.Active, ExtraInfo = "front", id = 3 };
            int size = Marshal.SizeOf(typeof(DEVICEINFO));
            byte[] plain = new byte[size], listen = new byte[size];
            IntPtr block = Marshal.AllocHGlobal(size);

            // The block is zeroed before each StructureToPtr so that bytes the structures leave
            // unwritten match in both copies.
            Marshal.Copy(new byte[size], 0, block, size);
            Marshal.StructureToPtr(mic, block, false);
            Marshal.Copy(block, plain, 0, size);
            Marshal.Copy(new byte[size], 0, block, size);
            Marshal.StructureToPtr(new ACLDEVICEINFO(mic), block, false);
            Marshal.Copy(block, listen, 0, size);
            Marshal.FreeHGlobal(block);

            Assert.Equal(size, Marshal.SizeOf(typeof(ACLDEVICEINFO)));
            Assert.Equal(plain, listen);
        }
    }
}

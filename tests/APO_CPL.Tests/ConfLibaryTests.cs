using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Xunit;

namespace APO_CPL.Tests
{
    public class ConfLibaryTests
    {
        /// <summary>
        /// The constructor loads the driver library, which runs on Windows only; copying the data needs none of it.
        /// </summary>
        [Fact]
        public void DataIsCopiedIntoTheBufferWhereverItLies()
        {
            // Skipping the constructor keeps the driver library unloaded.
            ConfLibary library = (ConfLibary)RuntimeHelpers.GetUninitializedObject(typeof(ConfLibary));
            IntPtr buffer = Marshal.AllocHGlobal(GlobalClass.SET_VALUE_BUFFER_SIZE);
            IntPtr pointer = buffer;

            Assert.Equal(0, library.CopyPropertyDataToPointer(ref pointer, new object[] { "front", "rear" }));

            // The call returns 0 and leaves the pointer where it started.
            Assert.Equal(buffer, pointer);
            Assert.Equal("front", Marshal.PtrToStringUni(buffer));
            // "front" takes 5 UTF-16 characters plus a terminator, 12 bytes, so "rear" starts
            // right after it.
            Assert.Equal("rear", Marshal.PtrToStringUni(buffer + 12));
            Marshal.FreeHGlobal(buffer);
        }
    }
}

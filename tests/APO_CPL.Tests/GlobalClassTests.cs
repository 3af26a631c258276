/*
 * Pins down GlobalClass's conversions between driver text and typed values, its handling of failed
 * or unreadable reads, the extra data sent with each property call, the decibel-slider math and
 * the byte layout of DEVICEINFO. A new FakeDriver per test becomes the global library. Because
 * each one replaces the last, the assembly turns off parallel test runs.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace APO_CPL.Tests
{
    public class GlobalClassTests
    {
        private readonly FakeDriver m_Driver = new FakeDriver();
        private readonly DEVICEINFO m_Speakers = new DEVICEINFO { DeviceId = "usb\\vid_0d8c&pid_0302&mi_00\\1", DataFlow = EDataFlow.eRender, JackType = FormFactor.Speakers, DeviceState = DEVICESTATE.Active };

        [Fact]
        public void ReadConvertsTheDriverTextWithEnglishNumbers()
        {
            object value = null;
            m_Driver.Values["GetMaxVol"] = "-1.5";
            m_Driver.Values["DevSampleRateControl"] = "96000";

            // The text uses a dot as the decimal point, and the results are expected as a boxed
            // float and a boxed uint, matching the requested type.
            Assert.Equal(0, GlobalClass.GetPropertyValue(m_Speakers, "GetMaxVol", null, ref value, typeof(float)));
            Assert.Equal(-1.5f, value);
            Assert.Equal(0, GlobalClass.GetPropertyValue(m_Speakers, "DevSampleRateControl", null, ref value, typeof(uint), 48000U, false));
            Assert.Equal(96000U, value);
        }

        [Fact]
        public void FailedReadGivesTheDefaultAndWritesItBackOnlyWhenAsked()
        {
            object value = "unchanged";
            // Without a default, a failed read returns nonzero and leaves value untouched.
            Assert.NotEqual(0, GlobalClass.GetPropertyValue(m_Speakers, "MuteControl", null, ref value, typeof(int)));
            Assert.Equal("unchanged", value);

            // six arguments: default, no write
            Assert.NotEqual(0, GlobalClass.GetPropertyValue(m_Speakers, "MuteControl", null, ref value, typeof(int), 0));
            // With a default, the value is replaced by it, yet the call still reports failure.
            Assert.Equal(0, value);
            Assert.Empty(m_Driver.Writes);

            // InitValue: the default is written with the same extra data
            GlobalClass.GetPropertyValue(m_Speakers, "VolumeScalarControl", new object[] { 1 }, ref value, typeof(float), 0.5f, true);
            Assert.Equal(0.5f, value);
            ConfLibProperty write = Assert.Single(m_Driver.Writes);
            Assert.Equal("VolumeScalarControl", write.PropertyName);
            Assert.Equal(new object[] { 0.5f }, write.Value);
            Assert.Equal(new object[] { 1 }, write.ExtraData);
            Assert.Equal(0, GlobalClass.GetPropertyValue(m_Speakers, "VolumeScalarControl", new object[] { 1 }, ref value, typeof(float), 0f));
            Assert.Equal(0.5f, value);
        }

        [Fact]
        public void UnreadableTextGivesTheDefaultWithoutWriting()
        {
            object value = null;
            m_Driver.Values["MuteControl"] = "on";

            // The text cannot be parsed as an int, so the call returns -1 and gives the default,
            // and even with true it writes nothing.
            Assert.Equal(-1, GlobalClass.GetPropertyValue(m_Speakers, "MuteControl", null, ref value, typeof(int), 0, true));
            Assert.Equal(0, value);
            Assert.Empty(m_Driver.Writes);
        }

        [Fact]
        public void WriteTakesTheChannelAsExtraDataOrNone()
        {
            // A channel becomes a one-element ExtraData array, while leaving it out sends an empty
            // array; an explicit null sends null instead, as the next test checks.
            Assert.Equal(0, GlobalClass.SetPropertyValue(m_Speakers, "VolumeScalarControl", 0.25f, 3));
            Assert.Equal(0, GlobalClass.SetPropertyValue(m_Speakers, "MuteControl", 1));

            Assert.Equal(new object[] { 3 }, m_Driver.Writes[0].ExtraData);
            Assert.Equal(new object[] { 0.25f }, m_Driver.Writes[0].Value);
            Assert.Empty(m_Driver.Writes[1].ExtraData);
            Assert.Equal(new object[] { 1 }, m_Driver.Writes[1].Value);
        }

        [Fact]
        public void EachCallSendsOnlyItsOwnExtraData()
        {
            object value = null;
            GlobalClass.GetPropertyValue(m_Speakers, "VolumeScalarControl", new object[] { 1 }, ref value, typeof(float));
            GlobalClass.GetPropertyValue(m_Speakers, "GetMaxVol", null, ref value, typeof(float), 0f);
            GlobalClass.GetPropertyValue(m_Speakers, "VolumeScalarControl", new object[] { 2 }, ref value, typeof(float), 0f);
            GlobalClass.GetPropertyValue(m_Speakers, "GetMaxVol", null, ref value, typeof(float));
            GlobalClass.SetPropertyValue(m_Speakers, "MuteControl", 1, 3);
            GlobalClass.SetPropertyValue(m_Speakers, "EQ_Slider1", 5, null);

            // Reads 1 and 3 and write 1 come right after calls that did carry extra data, yet each
            // must still send null.
            Assert.Null(m_Driver.Reads[1].ExtraData);
            Assert.Null(m_Driver.Reads[3].ExtraData);
            Assert.Null(m_Driver.Writes[1].ExtraData);
        }

        [Fact]
        public void DecibelAndSliderScalarConvertBothWays()
        {
            Assert.Equal(0f, GlobalClass.GetDecibelByVolumeScalar(0f, 1f, 100f), 3);
            // The expected values match 20·log10 of the slider fraction over a 0 to 1 range: 50 of
            // 100 gives 20·log10(0.5) ≈ -6.021 dB, and the inverse maps that back to 50.
            Assert.Equal(-6.021f, GlobalClass.GetDecibelByVolumeScalar(0f, 1f, 50f), 3);
            Assert.Equal(50f, GlobalClass.GetVolumeScalarByDecibel(0f, 1f, -6.0206f), 2);
            // With a nonzero minimum, converting to decibels and back must return the same slider
            // position.
            Assert.Equal(30f, GlobalClass.GetVolumeScalarByDecibel(0.1f, 1f, GlobalClass.GetDecibelByVolumeScalar(0.1f, 1f, 30f)), 3);
        }

        [Fact]
        public void DeviceInfoHasTheLayoutTheDriverLibraryWrites()
        {
            IntPtr block = Marshal.AllocHGlobal(1056);
            byte[] zero = new byte[1056];
            // Zeroing first means each copied string ends at the zero char that follows it.
            Marshal.Copy(zero, 0, block, zero.Length);
            Marshal.Copy("HDAUDIO\\FUNC_01&VEN_0B05&DEV_17B1&\\1".ToCharArray(), 0, block, 36);
            Marshal.WriteInt32(block, 520, (int)EDataFlow.eCapture);
            Marshal.WriteInt32(block, 524, (int)FormFactor.Line);
            Marshal.WriteInt32(block, 528, (int)DEVICESTATE.Active);
            Marshal.Copy("rear".ToCharArray(), 0, block + 532, 4);
            // The id sits in the block's last four bytes, 1052 to 1055, which is why the expected
            // size below is 1056.
            Marshal.WriteInt32(block, 1052, 7);

            DEVICEINFO dev = Marshal.PtrToStructure<DEVICEINFO>(block);
            Marshal.FreeHGlobal(block);

            Assert.Equal(1056, Marshal.SizeOf(typeof(DEVICEINFO)));
            Assert.Equal("HDAUDIO\\FUNC_01&VEN_0B05&DEV_17B1&\\1", dev.DeviceId);
            Assert.Equal(EDataFlow.eCapture, dev.DataFlow);
            Assert.Equal(FormFactor.Line, dev.JackType);
            Assert.Equal(DEVICESTATE.Active, dev.DeviceState);
            Assert.Equal("rear", dev.ExtraInfo);
            Assert.Equal(7, dev.id);
            // the driver's data flow numbers
            Assert.Equal(new[] { 0, 1, 2, 3 }, new[] { (int)EDataFlow.eRender, (int)EDataFlow.eCapture, (int)EDataFlow.eAll, (int)EDataFlow.EDataFlow_enum_count });
        }
    }
}

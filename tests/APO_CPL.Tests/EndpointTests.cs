/*
 * Checks how IEndpointInterface builds itself from an endpoint's device info: it reads format and
 * name from the driver, falls back to defaults, finds no effect pages, refreshes page support and
 * hands new device info to its pages. Each test instance makes a FakeDriver, which installs itself
 * as the global driver library. It also makes a fresh temporary program folder and sets it as the
 * current directory, so the endpoint's lookups hit only this test's data. Dispose restores the
 * directory and removes the folders.
 */
using System;
using System.IO;
using Xunit;

namespace APO_CPL.Tests
{
    public class EndpointTests : IDisposable
    {
        /// <summary>
        /// Its constructor makes it the library every endpoint in the test reads from, and field
        /// initializers run before any test body creates an IEndpointInterface.
        /// </summary>
        private readonly FakeDriver m_Driver = new FakeDriver();
        private readonly string m_PreviousDirectory = Directory.GetCurrentDirectory();
        /// <summary>
        /// A new GUID per instance keeps tests from sharing a folder or colliding with a leftover
        /// one.
        /// </summary>
        private readonly string m_ProgramDirectory = Path.Combine(Path.GetTempPath(), "apo_cpl_" + Guid.NewGuid().ToString("N"));
        private readonly DEVICEINFO m_Headphone = new DEVICEINFO { DeviceId = "usb\\vid_0d8c&pid_0302&mi_00\\1", DataFlow = EDataFlow.eRender, JackType = FormFactor.Headphone, DeviceState = DEVICESTATE.Active };

        /// <summary>
        /// The program folder with an empty EffectPlugins folder; the code joins paths with '\'.
        /// </summary>
        public EndpointTests()
        {
            Directory.CreateDirectory(m_ProgramDirectory + "\\EffectPlugins");
            Directory.CreateDirectory(m_ProgramDirectory);
            Directory.SetCurrentDirectory(m_ProgramDirectory);
        }

        public void Dispose()
        {
            // The current directory is restored first so the folder is no longer in use when
            // deleted. The empty EffectPlugins folder goes before its parent because
            // Directory.Delete without recursion fails on a folder that still has contents.
            Directory.SetCurrentDirectory(m_PreviousDirectory);
            Directory.Delete(m_ProgramDirectory + "\\EffectPlugins");
            Directory.Delete(m_ProgramDirectory);
        }

        [Fact]
        public void EndpointTakesItsFormatAndNameFromTheDriver()
        {
            m_Driver.Values["DevBitDepthControl"] = "24";
            m_Driver.Values["DevSampleRateControl"] = "96000";
            m_Driver.Values["DevChannelNumControl"] = "6";
            m_Driver.Values["GetDeviceFriendlyName"] = "Headphones (USB Audio)";
            m_Driver.Values["GetSupportFeature"] = "4096,0,0,0,0,0,0,0";

            IEndpointInterface endpoint = new IEndpointInterface(m_Headphone);

            Assert.Equal(24, endpoint.m_BitDepth);
            Assert.Equal(96000U, endpoint.m_SampleRate);
            Assert.Equal(6, endpoint.m_ChannelNumber);
            Assert.Equal("Headphones (USB Audio)", endpoint.m_FriendlyName);
            Assert.Equal(4096U, endpoint.m_FeatureSupportDSP0);
            Assert.True(endpoint.m_IsValidDriver);
            Assert.Empty(endpoint.m_APOEffects);

            // Only the driver's answer changes after construction: IsFormatChanged sees 44100
            // against the cached 96000, and after UpdateDeviceFormat the cache matches, so it
            // reports no change.
            m_Driver.Values["DevSampleRateControl"] = "44100";
            Assert.True(endpoint.IsFormatChanged());
            endpoint.UpdateDeviceFormat();
            Assert.False(endpoint.IsFormatChanged());
            Assert.Equal(44100U, endpoint.m_SampleRate);
        }

        [Fact]
        public void EndpointFallsBackToDefaultsWhenTheDriverDoesNotAnswer()
        {
            // No values are set, so every FakeDriver read fails and the endpoint must use 16 bits,
            // 48000 Hz, 2 channels and the text Headphone, without writing those defaults to the
            // driver.
            IEndpointInterface endpoint = new IEndpointInterface(m_Headphone);

            Assert.Equal(16, endpoint.m_BitDepth);
            Assert.Equal(48000U, endpoint.m_SampleRate);
            Assert.Equal(2, endpoint.m_ChannelNumber);
            Assert.Equal("Headphone", endpoint.m_FriendlyName);
            Assert.Empty(m_Driver.Writes);
        }

        [Fact]
        public void EndpointHasNoPagesWithoutAnEffectPluginsFolder()
        {
            // Inside EffectPlugins there is no EffectPlugins subfolder, so no pages load and
            // GetAPOList is expected to return 1.
            Directory.SetCurrentDirectory(m_ProgramDirectory + "\\EffectPlugins");

            IEndpointInterface endpoint = new IEndpointInterface(m_Headphone);

            Assert.Empty(endpoint.m_APOEffects);
            Assert.Equal(1, endpoint.GetAPOList());
        }

        [Fact]
        public void FreshAPOSupportFeatureAsksEachPageAboutItsEndpoint()
        {
            IEndpointInterface endpoint = new IEndpointInterface(m_Headphone);
            Page supported = new Page { SupportedJack = FormFactor.Headphone };
            // It starts as true so the test shows that the refresh clears it, not just that it was
            // never set.
            Page unsupported = new Page { SupportedJack = FormFactor.Speakers, m_IsSupported = true };
            endpoint.m_APOEffects.Add(supported);
            endpoint.m_APOEffects.Add(unsupported);

            endpoint.FreshAPOSupportFeature();

            Assert.True(supported.m_IsSupported);
            Assert.False(unsupported.m_IsSupported);
        }

        [Fact]
        public void PageIsPlacedByTheJackItPresetsAndFollowsItsEndpointsDevInfo()
        {
            IEndpointInterface endpoint = new IEndpointInterface(m_Headphone);
            Page page = new Page();
            page.DevInfo.DataFlow = EDataFlow.eRender;
            page.DevInfo.JackType = FormFactor.Headphone;

            Assert.True(page.IsDesignForThisEndpoint(m_Headphone));
            Assert.False(page.IsDesignForThisEndpoint(new DEVICEINFO { DataFlow = EDataFlow.eRender, JackType = FormFactor.Speakers }));

            endpoint.m_APOEffects.Add(page);
            // Only ExtraInfo differs; assigning DevInfo on the endpoint is expected to pass the
            // new value to the page already in m_APOEffects.
            DEVICEINFO replaced = m_Headphone;
            replaced.ExtraInfo = "2";
            endpoint.DevInfo = replaced;

            Assert.Equal(replaced, page.DevInfo);
        }

        /// <summary>
        /// The smallest page to drive the endpoint with: support depends only on the jack type, and
        /// GetUIValue does nothing.
        /// </summary>
        private class Page : IAPOInterface
        {
            public FormFactor SupportedJack;

            public override bool IsSupported(DEVICEINFO DevInfo)
            {
                return DevInfo.JackType == SupportedJack;
            }

            public override void GetUIValue(object arg1, object arg2) { }
        }
    }
}

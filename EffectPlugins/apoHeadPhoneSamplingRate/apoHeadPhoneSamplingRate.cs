/*
 * Drives a headphone sample-rate and bit-depth panel. The constructor builds index tables that
 * link each supported rate (44100 to 192000 Hz) and each depth (16 or 24 bits) to a radio button
 * and a canvas in the XAML, plus an image for each depth. EventHandlerMapping finds those controls
 * by name and hooks up the click handlers, so it has to run before GetUIValue or
 * FormatSupportCheck read the arrays. GetUIValue checks the buttons that match the endpoint's
 * current format, and FormatSupportCheck hides the choices the device reports as unsupported. A
 * click writes the chosen value to the device property only when it differs from the current one.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
namespace APO_CPL
{
    /// <summary>
    /// Every control group shares one index. For example, index 3 is the button "Hz96000" inside
    /// the canvas "Canvas_Hz96000", and in the reverse table the value 96000 maps to 3.
    /// </summary>
    public class apoHeadPhoneSamplingRate : IAPOInterface
    {
        /// <summary>
        /// EventHandlerMapping fills these arrays and UnloadUI clears them. Each array is sized
        /// from the count of its matching name table, so slot i holds the control named by entry i
        /// of that table.
        /// </summary>
        private RadioButton[] m_BtnFrequency;
        private RadioButton[] m_BtnBitDepth;
        private Canvas[] m_CanvasFrequency;
        private Canvas[] m_CanvasBitDepth;
        private Image[] m_IMGBits;
        private Dictionary<Int32, string> m_FrequencyUIControlName;
        private Dictionary<Int32, string> m_BitDepthUIControlName;
        private Dictionary<Int32, string> m_PanelFrequencyName;
        private Dictionary<Int32, string> m_PanelBitDepthName;
        private Dictionary<Int32, string> m_IMGBitDepthName;
        /// <summary>
        /// These tables map a device value back to the shared index, for example 176400 to 4 and 24
        /// to 1. GetUIValue relies on the endpoint's current values being keys here.
        /// </summary>
        private Dictionary<UInt32, Int32> m_FrequencyValueIndex;
        private Dictionary<UInt16, Int32> m_BitDepthValueIndex;
        public apoHeadPhoneSamplingRate()
        {
            // Button Control Name
            m_FrequencyUIControlName = new Dictionary<Int32, string>();
            m_FrequencyUIControlName.Add(0, "Hz44100");
            m_FrequencyUIControlName.Add(1, "Hz48000");
            m_FrequencyUIControlName.Add(2, "Hz88200");
            m_FrequencyUIControlName.Add(3, "Hz96000");
            m_FrequencyUIControlName.Add(4, "Hz176400");
            m_FrequencyUIControlName.Add(5, "Hz192000");
            m_FrequencyValueIndex = new Dictionary<uint, int>();
            m_FrequencyValueIndex.Add(44100, 0);
            m_FrequencyValueIndex.Add(48000, 1);
            m_FrequencyValueIndex.Add(88200, 2);
            m_FrequencyValueIndex.Add(96000, 3);
            m_FrequencyValueIndex.Add(176400, 4);
            m_FrequencyValueIndex.Add(192000, 5);
            m_BitDepthUIControlName = new Dictionary<Int32, string>();
            m_BitDepthUIControlName.Add(0, "Bits16");
            m_BitDepthUIControlName.Add(1, "Bits24");
            m_BitDepthValueIndex = new Dictionary<ushort, int>();
            m_BitDepthValueIndex.Add(16, 0);
            m_BitDepthValueIndex.Add(24, 1);
            // Bit & Frequency Panel Name
            m_PanelFrequencyName = new Dictionary<Int32, string>();
            m_PanelFrequencyName.Add(0, "Canvas_Hz44100");
            m_PanelFrequencyName.Add(1, "Canvas_Hz48000");
            m_PanelFrequencyName.Add(2, "Canvas_Hz88200");
            m_PanelFrequencyName.Add(3, "Canvas_Hz96000");
            m_PanelFrequencyName.Add(4, "Canvas_Hz176400");
            m_PanelFrequencyName.Add(5, "Canvas_Hz192000");
            m_PanelBitDepthName = new Dictionary<Int32, string>();
            m_PanelBitDepthName.Add(0, "Canvas_Bits16");
            m_PanelBitDepthName.Add(1, "Canvas_Bits24");
            // Bit depth images
            m_IMGBitDepthName = new Dictionary<Int32, string>();
            m_IMGBitDepthName.Add(0, "IMG16");
            m_IMGBitDepthName.Add(1, "IMG24");
            // These sizes must equal the name-table counts, because each loop in
            // EventHandlerMapping and UnloadUI indexes every array of its group with a single
            // counter. UnloadUI also clears m_IMGBits with the bit-depth counter, which works
            // because both tables hold two entries.
            m_BtnFrequency = new RadioButton[m_FrequencyUIControlName.Count];
            m_BtnBitDepth = new RadioButton[m_BitDepthUIControlName.Count];
            m_CanvasFrequency = new Canvas[m_PanelFrequencyName.Count];
            m_CanvasBitDepth = new Canvas[m_PanelBitDepthName.Count];
            m_IMGBits = new Image[m_IMGBitDepthName.Count];
            // Declares the two device properties the panel writes, with defaults of 48000 Hz and
            // 16 bits, the same pair that GetUIValue falls back to.
            m_PropertySet = new Dictionary<Int32, ProfilePropertySet>();
            m_PropertySet.Add(0, new ProfilePropertySet("DevSampleRateControl", "", typeof(UInt32), 48000u, "", null));
            m_PropertySet.Add(1, new ProfilePropertySet("DevBitDepthControl", "", typeof(UInt16), (UInt16)16, "", null));
            Name = "HeadPhoneSamplingRate";
            m_UIFileName = "apoHeadPhoneSamplingRate.xaml";
            m_DataFlow = EDataFlow.eRender;
            m_JackType = FormFactor.Headphone;
        }
        public override void GetUIValue(Object arg1, Object arg2)
        {
            // If either current value has no matching button, the device is set back to 16 bits
            // and 48000 Hz before any button is checked.
            if (!(m_FrequencyValueIndex.ContainsKey(EndpointObject.m_SampleRate) && m_BitDepthValueIndex.ContainsKey(EndpointObject.m_BitDepth)))
            {
                GlobalClass.SetPropertyValue(EndpointObject.DevInfo, "DevBitDepthControl", (UInt16)16, null);
                GlobalClass.SetPropertyValue(EndpointObject.DevInfo, "DevSampleRateControl", 48000u, null);
            }
            // The dictionary indexer throws if the endpoint value is not a key, so this step
            // depends on the values being valid at this point. For example, a rate of 88200 gives
            // index 2 and checks the "Hz88200" button.
            m_BtnFrequency[m_FrequencyValueIndex[EndpointObject.m_SampleRate]].IsChecked = true;
            m_BtnBitDepth[m_BitDepthValueIndex[EndpointObject.m_BitDepth]].IsChecked = true;
            // Availability is recomputed only for a device-format callback or the -1 argument.
            // Other calls only update which buttons are checked.
            if ((arg2 != null) && (arg2.Equals(GlobalClass.CB_EVENT_DEVICE_FORMAT) || arg2.Equals(-1)))
            {
                FormatSupportCheck();
            }
        }
        /// <summary>
        /// Bit depths are tested against the current sample rate, and rates against the current bit
        /// depth. Each row therefore shows what can pair with the other row's present selection.
        /// </summary>
        private void FormatSupportCheck()
        {
            Object value;
            Boolean bitDepthUnsupported = false;
            for (Int32 i = 0; i < m_BtnBitDepth.Length; ++i)
            {
                value = null;
                // The answer comes back in value as a number. The constant 2 is passed through
                // unchanged as the first format argument.
                GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "IsSupportFormat", new Object[] { (UInt16)2, Convert.ToUInt16(m_BtnBitDepth[i].Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat), EndpointObject.m_SampleRate }, ref value, typeof(Int32), 0, false);
                // Each canvas starts collapsed with zero size and is opened to 120 by 25 only when
                // the query reports the format as supported.
                m_CanvasBitDepth[i].Height = 0;
                m_CanvasBitDepth[i].Width = 0;
                m_CanvasBitDepth[i].Visibility = Visibility.Collapsed;
                try
                {
                    // A nonzero result enables the button. If value cannot be converted, the catch
                    // disables the button and its canvas stays collapsed, but the unsupported flag
                    // is not set.
                    m_BtnBitDepth[i].IsEnabled = Convert.ToBoolean(value, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                    if (m_BtnBitDepth[i].IsEnabled.Equals(true))
                    {
                        m_CanvasBitDepth[i].Height = 25;
                        m_CanvasBitDepth[i].Width = 120;
                        m_CanvasBitDepth[i].Visibility = Visibility.Visible;
                    }
                    else
                        bitDepthUnsupported = true;
                }
                catch (Exception)
                {
                    m_BtnBitDepth[i].IsEnabled = false;
                }
            }
            // If even one depth is unsupported, the whole depth row is hidden, images included,
            // instead of showing only the supported depths.
            if (bitDepthUnsupported.Equals(true))
            {
                for (Int32 i = 0; i < m_BtnBitDepth.Length; ++i)
                {
                    m_CanvasBitDepth[i].Height = 0;
                    m_CanvasBitDepth[i].Width = 0;
                    m_CanvasBitDepth[i].Visibility = Visibility.Collapsed;
                    m_IMGBits[i].Visibility = Visibility.Collapsed;
                }
            }
            // Unlike depths, unsupported rates are hidden one at a time, and the rate row is never
            // hidden as a whole.
            for (Int32 i = 0; i < m_BtnFrequency.Length; ++i)
            {
                value = null;
                GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "IsSupportFormat", new Object[] { (UInt16)2, EndpointObject.m_BitDepth, Convert.ToUInt32(m_BtnFrequency[i].Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat) }, ref value, typeof(Int32), 0, false);
                m_CanvasFrequency[i].Height = 0;
                m_CanvasFrequency[i].Width = 0;
                m_CanvasFrequency[i].Visibility = Visibility.Collapsed;
                try
                {
                    m_BtnFrequency[i].IsEnabled = Convert.ToBoolean(value, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                    if (m_BtnFrequency[i].IsEnabled.Equals(true))
                    {
                        m_CanvasFrequency[i].Height = 25;
                        m_CanvasFrequency[i].Width = 120;
                        m_CanvasFrequency[i].Visibility = Visibility.Visible;
                    }
                }
                catch (Exception)
                {
                    m_BtnFrequency[i].IsEnabled = false;
                }
            }
        }
        /// <summary>
        /// Removes the click handlers before dropping the references, so released buttons no longer
        /// call back into this object. The base class finishes the unload last.
        /// </summary>
        public override void UnloadUI(Object sender, RoutedEventArgs e)
        {
            for (Int32 i = 0; i < m_BtnFrequency.Length; ++i)
            {
                m_BtnFrequency[i].Click -= Frequency_Click;
                m_BtnFrequency[i] = null;
            }
            for (Int32 i = 0; i < m_BtnBitDepth.Length; ++i)
            {
                m_BtnBitDepth[i].Click -= BitDepth_Click;
                m_BtnBitDepth[i] = null;
                m_IMGBits[i] = null;
            }
            for (Int32 i = 0; i < m_CanvasFrequency.Length; ++i)
            {
                m_CanvasFrequency[i] = null;
            }
            for (Int32 i = 0; i < m_CanvasBitDepth.Length; ++i)
            {
                m_CanvasBitDepth[i] = null;
            }
            base.UnloadUI(sender, e);
        }
        /// <summary>
        /// Tag holds the rate as text and is parsed with en-US number formatting. Clicking the rate
        /// already in effect writes nothing.
        /// </summary>
        private void Frequency_Click(Object sender, RoutedEventArgs e)
        {
            RadioButton tmp = ((RadioButton)sender);
            UInt32 tmpFrequency = Convert.ToUInt32(tmp.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            if (EndpointObject.m_SampleRate != tmpFrequency)
                GlobalClass.SetPropertyValue(EndpointObject.DevInfo, "DevSampleRateControl", tmpFrequency, null);
        }
        /// <summary>
        /// Follows the same rule for bit depth: Tag is parsed as a 16-bit value and written only
        /// when it changes.
        /// </summary>
        private void BitDepth_Click(Object sender, RoutedEventArgs e)
        {
            RadioButton tmp = ((RadioButton)sender);
            UInt16 tmpBitDepth = Convert.ToUInt16(tmp.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            if (EndpointObject.m_BitDepth != tmpBitDepth)
                GlobalClass.SetPropertyValue(EndpointObject.DevInfo, "DevBitDepthControl", tmpBitDepth, null);
        }
        public override int EventHandlerMapping()
        {
            for (Int32 i = 0; i < m_BitDepthUIControlName.Count; ++i)
            {
                // A control name missing from the XAML yields null here, and the Click hookup on
                // the next line then fails for a missing button.
                m_CanvasBitDepth[i] = ((Canvas)m_UI.FindName(m_PanelBitDepthName[i]));
                m_BtnBitDepth[i] = ((RadioButton)m_UI.FindName(m_BitDepthUIControlName[i]));
                m_BtnBitDepth[i].Click += BitDepth_Click;
                m_IMGBits[i] = ((Image)m_UI.FindName(m_IMGBitDepthName[i]));
            }
            for (Int32 i = 0; i < m_FrequencyUIControlName.Count; ++i)
            {
                m_CanvasFrequency[i] = ((Canvas)m_UI.FindName(m_PanelFrequencyName[i]));
                m_BtnFrequency[i] = ((RadioButton)m_UI.FindName(m_FrequencyUIControlName[i]));
                m_BtnFrequency[i].Click += Frequency_Click;
            }
            // Availability is computed once all controls exist, and before the base class does its
            // own mapping.
            FormatSupportCheck();
            base.EventHandlerMapping();
            return 0;
        }
    }
}

/*
 * A settings panel that lets the user pick the sample rate and bit depth of a line-in capture
 * device through two groups of radio buttons. The constructor sets up six rates and two depths.
 * Each has a control name keyed by index and an index keyed by value. It also registers the two
 * device properties, with defaults of 48000 Hz and 16 bits. EventHandlerMapping must run before
 * GetUIValue, because it fills the button arrays that GetUIValue indexes. GetUIValue reads the
 * stored pair, checks the matching buttons and enables only those the device reports as supported;
 * each click writes the new value and repeats that check.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace APO_CPL
{
    /// <summary>
    /// apoLineInSamplingRate 的類別
    /// </summary>
    public class apoLineInSamplingRate : IAPOInterface
    {
        /// <summary>
        /// Filled by EventHandlerMapping in index order of m_FrequencyUIControlName, so slot i here
        /// matches key i there and value index i in m_FrequencyValueIndex.
        /// </summary>
        RadioButton[]   m_BtnFrequency;
        RadioButton[]   m_BtnBitDepth;
        /// <summary>
        /// Current selection as last read or written; the click handlers compare against it to skip
        /// repeated writes.
        /// </summary>
        uint            m_SampleRate;
        ushort          m_BitDepth;
        private Dictionary<int, string> m_FrequencyUIControlName;
        private Dictionary<int, string> m_BitDepthUIControlName;
        private Dictionary<uint, int> m_FrequencyValueIndex;
        private Dictionary<ushort, int> m_BitDepthValueIndex;

        /// <summary>
        /// apoLineInSamplingRate 的建構函式
        /// </summary>
        public apoLineInSamplingRate()
        {
            Name = "LineInSamplingRate";

            m_UIFileName = "apoLineInSamplingRate.xaml";


            DevInfo.DataFlow = EDataFlow.eCapture;
            DevInfo.JackType = FormFactor.Line;

            // Initial Dictionary
            m_FrequencyUIControlName = new Dictionary<int, string>();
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

            m_BitDepthUIControlName = new Dictionary<int, string>();
            m_BitDepthUIControlName.Add(0, "Bits16");
            m_BitDepthUIControlName.Add(1, "Bits24");

            m_BitDepthValueIndex = new Dictionary<ushort, int>();
            m_BitDepthValueIndex.Add(16, 0);
            m_BitDepthValueIndex.Add(24, 1);

            // Array lengths come from the name tables, so a new rate needs matching entries, with
            // the same index, in both rate dictionaries.
            m_BtnFrequency  = new RadioButton[m_FrequencyUIControlName.Count];
            m_BtnBitDepth   = new RadioButton[m_BitDepthUIControlName.Count];

            m_PropertySet = new Dictionary<int, ProfilePropertySet>();
            // These defaults match the fallback values used in GetUIValue.
            m_PropertySet.Add(0, new ProfilePropertySet(@"DevSampleRateControl", @"", typeof(uint), 48000u));
            m_PropertySet.Add(1, new ProfilePropertySet(@"DevBitDepthControl", @"", typeof(ushort), (ushort)16));

        }

        public override void GetUIValue(object arg1, object arg2)
        {
            object value = null;
            // The casts below unbox, so they need the returned object to be exactly ushort and
            // uint.
            GlobalClass.GetPropertyValue(DevInfo,@"DevBitDepthControl",null,ref value,typeof(ushort),(ushort)16);
            m_BitDepth = (ushort)value;
            GlobalClass.GetPropertyValue(DevInfo,@"DevSampleRateControl",null,ref value,typeof(uint),48000u);
            m_SampleRate = (uint)value;

            // If either value is missing from the index tables, both are reset; for example, a
            // stored 32000 Hz with 24 bits becomes 48000 Hz with 16 bits. This keeps the two
            // dictionary lookups below from throwing.
            if(!(m_FrequencyValueIndex.ContainsKey(m_SampleRate) && m_BitDepthValueIndex.ContainsKey(m_BitDepth)))
            {
                GlobalClass.SetPropertyValue(DevInfo,@"DevBitDepthControl",(ushort)16);
                GlobalClass.SetPropertyValue(DevInfo,@"DevSampleRateControl",48000u);
                m_BitDepth = 16;
                m_SampleRate = 48000;
            }
            m_BtnFrequency[m_FrequencyValueIndex[m_SampleRate]].IsChecked = true;
            m_BtnBitDepth[m_BitDepthValueIndex[m_BitDepth]].IsChecked = true;

            FormatSupportCheck();
        }

        /// <summary>
        /// Each depth button is tested against the current rate and each rate button against the
        /// current depth, with the fixed first argument 2, so enabled buttons show which single
        /// change the device would accept.
        /// </summary>
        private void FormatSupportCheck()
        {
            object value = null;
            for (int i = 0; i < m_BtnBitDepth.Length; ++i)
            {
                // Cleared so a result from the previous button is never reused.
                value = null;
                GlobalClass.GetPropertyValue(DevInfo, @"IsSupportFormat", new object[] { (ushort)2, Convert.ToUInt16(m_BtnBitDepth[i].Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat), m_SampleRate }, ref value, typeof(int), (int)0);
                // A result that can't be read as a Boolean disables the button instead of failing.
                try
                {
                    m_BtnBitDepth[i].IsEnabled = System.Convert.ToBoolean(value, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                }
                catch (Exception)
                {
                    m_BtnBitDepth[i].IsEnabled = false;
                }
            }
            for (int i = 0; i < m_BtnFrequency.Length; ++i)
            {
                value = null;
                GlobalClass.GetPropertyValue(DevInfo, @"IsSupportFormat", new object[] { (ushort)2, m_BitDepth, Convert.ToUInt32(m_BtnFrequency[i].Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat) }, ref value, typeof(int), (int)0);
                try
                {
                    m_BtnFrequency[i].IsEnabled = System.Convert.ToBoolean(value, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                }
                catch (Exception)
                {
                    m_BtnFrequency[i].IsEnabled = false;
                }
            }

        }

        public override void UnloadUI(object sender, RoutedEventArgs e)
        {
            base.UnloadUI(sender, e);
        }

        /// <summary>
        /// The Tag holds the rate as text parsed with the en-US number format. Clicking the already
        /// selected rate writes nothing and skips the support check.
        /// </summary>
        void Frequency_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            RadioButton localRadioButton = (RadioButton)sender;
            uint Value = Convert.ToUInt32(localRadioButton.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            if (m_SampleRate != Value)
            {
                m_SampleRate = Value;
                GlobalClass.SetPropertyValue(DevInfo, @"DevSampleRateControl", m_SampleRate);
                FormatSupportCheck();
            }
        }

        void BitDepth_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            RadioButton localRadioButton = (RadioButton)sender;
            ushort Value = Convert.ToUInt16(localRadioButton.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            // Only a real change is written, and it is followed by a recheck, because changing the
            // depth changes which rates are supported.
            if (m_BitDepth != Value)
            {
                m_BitDepth = Value;
                GlobalClass.SetPropertyValue(DevInfo, @"DevBitDepthControl", m_BitDepth);
                FormatSupportCheck();
            }
        }

        public override int EventHandlerMapping()
        {
            for (int i = 0; i < m_BitDepthUIControlName.Count; ++i)
            {
                m_BtnBitDepth[i] = (RadioButton)m_UI.FindName(m_BitDepthUIControlName[i]);
                // Removing before adding leaves exactly one handler even if mapping runs more than
                // once on the same buttons.
                m_BtnBitDepth[i].Click -= new RoutedEventHandler(BitDepth_Click);
                m_BtnBitDepth[i].Click += new RoutedEventHandler(BitDepth_Click);
            }

            for (int i = 0; i < m_FrequencyUIControlName.Count; ++i)
            {
                m_BtnFrequency[i] = (RadioButton)m_UI.FindName(m_FrequencyUIControlName[i]);
                m_BtnFrequency[i].Click -= new RoutedEventHandler(Frequency_Click);
                m_BtnFrequency[i].Click += new RoutedEventHandler(Frequency_Click);
            }
            // The base mapping runs after the local buttons are found and wired.
            base.EventHandlerMapping();
            return 0;
        }
    }
}

/*
 * Drives a XAML settings panel for a render device with an SPDIF jack: radio buttons pick an
 * output sample rate (six choices) and a bit depth (two choices), and two more buttons turn on the
 * DDL or DTS mode. EventHandlerMapping must run first, since it finds every button by name in m_UI
 * and wires its click handler; GetUIValue then reads device properties to set checked and enabled
 * states. Each rate or depth click writes one device property and re-runs two support checks,
 * which ask IsSupportFormat about every button against the other current setting. While DDL or DTS
 * is on, depth is locked at 16 and the stored state at 48000, and m_BTN records that lock.
 * SetPropertyValue applies an XML profile, giving an enabled DDL/DTS entry priority over all other
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace APO_CPL
{
    /// <summary>
    /// Name, m_UIFileName, DevInfo, m_PropertySet, EnablePropertyName and m_UI are not declared
    /// here and come from the IAPOInterface base class, whose members this class overrides.
    /// </summary>
    public class apoSPDIFOutSamplingRate : IAPOInterface
    {
        /// <summary>
        /// Filled by EventHandlerMapping in key order of the matching name table, so index i here
        /// is the button named by key i there; the entries are null until that call.
        /// </summary>
        private RadioButton[] m_BtnFrequency = null;
        private RadioButton[] m_BtnBitDepth = null;

        /// <summary>
        /// Looked up as BtnDDL and BtnDTS in EventHandlerMapping; GetUIValue and the click handlers
        /// dereference them, so mapping must happen first.
        /// </summary>
        private RadioButton m_BtnDDL = null;
        private RadioButton m_BtnDTS = null;

        /// <summary>
        /// Current rate and depth as last read, clicked or forced; clicks compare the button's Tag
        /// against them to skip a write that repeats the current choice.
        /// </summary>
        private UInt32 m_SampleRate;
        private UInt16 m_BitDepth;
        /// <summary>
        /// Either empty or "BtnDDLDTS"; the latter marks a rate forced by the DDL/DTS lock, so
        /// Frequency_Click writes the rate even when it equals m_SampleRate.
        /// </summary>
        private string m_BTN;

        /// <summary>
        /// Index to XAML control name; the counts size the button arrays and bound every loop over
        /// them.
        /// </summary>
        private Dictionary<int, string> m_FrequencyUIControlName = null;
        private Dictionary<int, string> m_BitDepthUIControlName = null;

        /// <summary>
        /// Reverse maps from device value to button index; GetUIValue uses ContainsKey to reject a
        /// value with no button. Example: 96000 maps to 3, so m_BtnFrequency[3], named Hz96000,
        /// gets checked.
        /// </summary>
        private Dictionary<UInt32, int> m_FrequencyValueIndex = null;
        private Dictionary<UInt16, int> m_BitDepthValueIndex = null;
        public apoSPDIFOutSamplingRate()
        {
            this.m_BTN = "";
            Name = "SPDIFOutSamplingRate";
            m_UIFileName = "apoSPDIFOutSamplingRate.xaml";

            DevInfo.DataFlow = EDataFlow.eRender;
            DevInfo.JackType = FormFactor.SPDIF;

            this.m_FrequencyUIControlName = new Dictionary<int, string>();
            this.m_FrequencyUIControlName.Add(0, "Hz44100");
            this.m_FrequencyUIControlName.Add(1, "Hz48000");
            this.m_FrequencyUIControlName.Add(2, "Hz88200");
            this.m_FrequencyUIControlName.Add(3, "Hz96000");
            this.m_FrequencyUIControlName.Add(4, "Hz176400");
            this.m_FrequencyUIControlName.Add(5, "Hz192000");

            this.m_FrequencyValueIndex = new Dictionary<UInt32, int>();
            this.m_FrequencyValueIndex.Add(44100, 0);
            this.m_FrequencyValueIndex.Add(48000, 1);
            this.m_FrequencyValueIndex.Add(88200, 2);
            this.m_FrequencyValueIndex.Add(96000, 3);
            this.m_FrequencyValueIndex.Add(176400, 4);
            this.m_FrequencyValueIndex.Add(192000, 5);

            this.m_BitDepthUIControlName = new Dictionary<int, string>();
            this.m_BitDepthUIControlName.Add(0, "Bits16");
            this.m_BitDepthUIControlName.Add(1, "Bits24");

            this.m_BitDepthValueIndex = new Dictionary<UInt16, int>();
            this.m_BitDepthValueIndex.Add(16, 0);
            this.m_BitDepthValueIndex.Add(24, 1);

            // Sized from the name tables, so adding a name entry grows the array; the slots stay
            // null until EventHandlerMapping.
            m_BtnFrequency = new RadioButton[m_FrequencyUIControlName.Count];
            m_BtnBitDepth = new RadioButton[m_BitDepthUIControlName.Count];

            // Profile properties with defaults 48000 Hz, 16 bit and 0 for both toggles;
            // SetPropertyValue reads keys 2 and 3 to recognise the toggle entries by name.
            m_PropertySet = new Dictionary<int, ISkinUIElement.ProfilePropertySet>();
            m_PropertySet.Add(0, new ISkinUIElement.ProfilePropertySet("DevSampleRateControl", "", typeof(UInt32), 48000u, "", null));
            m_PropertySet.Add(1, new ISkinUIElement.ProfilePropertySet("DevBitDepthControl", "", typeof(UInt16), (ushort)16, "", null));
            m_PropertySet.Add(2, new ISkinUIElement.ProfilePropertySet("DTSInteractiveControl", "", typeof(UInt32), 0u, "", null));
            m_PropertySet.Add(3, new ISkinUIElement.ProfilePropertySet("DolbyDigitalLiveControl", "", typeof(UInt32), 0u, "", null));

            // Each row pairs a toggle property name with a status name; no method in this class
            // reads the array itself.
            EnablePropertyName = new string[2, 2];
            EnablePropertyName[0, 0] = "DTSInteractiveControl";
            EnablePropertyName[0, 1] = "EffectStatus_Interactive";
            EnablePropertyName[1, 0] = "DolbyDigitalLiveControl";
            EnablePropertyName[1, 1] = "EffectStatus_DL";
        }

        /// <summary>
        /// Each toggle starts disabled and unchecked and stays so unless its support query succeeds
        /// and converts to true; only then is its stored on/off state read into IsChecked.
        /// </summary>
        public override void GetUIValue(object arg1, object arg2)
        {
            int nResult;
            object temp = null;

            nResult = GlobalClass.GetPropertyValue(DevInfo, "IsSupportDolbyDigitalLive", null, ref temp, typeof(uint));
            m_BtnDDL.IsEnabled = false;
            m_BtnDDL.IsChecked = false;
            if (nResult == 0)//success
            {
                m_BtnDDL.IsEnabled = System.Convert.ToBoolean(temp, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                if (m_BtnDDL.IsEnabled)
                {
                    nResult = GlobalClass.GetPropertyValue(DevInfo, "DolbyDigitalLiveControl", null, ref temp, typeof(uint));
                    if (nResult == 0)//success
                    {
                        m_BtnDDL.IsChecked = Convert.ToBoolean(temp, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                    }
                }
            }

            nResult = GlobalClass.GetPropertyValue(DevInfo, "IsSupportDTSInteractive", null, ref temp, typeof(uint));
            m_BtnDTS.IsEnabled = false;
            m_BtnDTS.IsChecked = false;
            if (nResult == 0)//success
            {
                m_BtnDTS.IsEnabled = System.Convert.ToBoolean(temp, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                if (m_BtnDTS.IsEnabled)
                {
                    nResult = GlobalClass.GetPropertyValue(DevInfo, "DTSInteractiveControl", null, ref temp, typeof(uint));
                    if (nResult == 0)//success
                    {
                        m_BtnDTS.IsChecked = Convert.ToBoolean(temp, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                    }
                }
            }


            // With either toggle on, the depth buttons are locked at 16 and the state set to
            // 16/48000 without reading the stored rate or depth; only the rate buttons' enabled
            // states are refreshed, and no rate button is checked on this path.
            if (((bool)m_BtnDTS.IsChecked && m_BtnDTS.IsChecked == true) || ((bool)m_BtnDDL.IsChecked && m_BtnDDL.IsChecked == true))
            {
                m_BtnBitDepth[m_BitDepthValueIndex[16]].IsChecked = true;
                for (int i = 0; i < m_BitDepthUIControlName.Count; ++i)
                {
                    m_BtnBitDepth[i].IsEnabled = false;
                }
                this.m_BitDepth = 16;
                this.m_SampleRate = 48000;
                this.m_BTN = "BtnDDLDTS";
                SampleRateSupportCheck(this.m_BitDepth);
            }
            else
            {
                // Reads the stored depth and rate with defaults 16 and 48000 passed in; the
                // unboxing casts need temp to hold exactly a UInt16 and a UInt32.
                GlobalClass.GetPropertyValue(DevInfo, "DevBitDepthControl", null, ref temp, typeof(UInt16), (UInt16)16);
                m_BitDepth = (UInt16)temp;

                GlobalClass.GetPropertyValue(DevInfo, "DevSampleRateControl", null, ref temp, typeof(UInt32), (UInt32)48000);
                m_SampleRate = (UInt32)temp;

                // A value with no matching button, such as 32000 Hz or 20 bit, resets both device
                // properties to 16/48000, so the index lookups below cannot miss.
                if (!m_FrequencyValueIndex.ContainsKey(this.m_SampleRate) || !m_BitDepthValueIndex.ContainsKey(this.m_BitDepth))
                {
                    GlobalClass.SetPropertyValue(DevInfo, "DevBitDepthControl", (UInt16)16, null);
                    GlobalClass.SetPropertyValue(DevInfo, "DevSampleRateControl", (UInt32)48000, null);

                    this.m_BitDepth = 16;
                    this.m_SampleRate = 48000;
                }
                m_BtnFrequency[m_FrequencyValueIndex[m_SampleRate]].IsChecked = true;
                m_BtnBitDepth[m_BitDepthValueIndex[m_BitDepth]].IsChecked = true;
                // Depth support is checked against the current rate and rate support against the
                // current depth, so only combinations the device reports as supported stay
                // clickable.
                BitDepthSupportCheck(this.m_SampleRate);
                SampleRateSupportCheck(this.m_BitDepth);
            }
        }
        /// <summary>
        /// Asks IsSupportFormat once per depth button with that button's Tag depth and the given
        /// rate, default 0. temp is reset each pass so one button's answer is never reused for the
        /// next, and a result that cannot convert to bool disables the button instead of throwing.
        /// </summary>
        private void BitDepthSupportCheck(UInt32 SampleRate)
        {
            object temp;
            for (int i = 0; i < m_BtnBitDepth.Length; ++i)
            {
                temp = null;
                GlobalClass.GetPropertyValue(DevInfo, "IsSupportFormat", new object[] { (UInt16)2, Convert.ToUInt16(m_BtnBitDepth[i].Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat), SampleRate }, ref temp, typeof(int), 0);
                try
                {
                    m_BtnBitDepth[i].IsEnabled = System.Convert.ToBoolean(temp, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                }
                catch (Exception)
                {
                    m_BtnBitDepth[i].IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Same pattern as BitDepthSupportCheck with the roles swapped: the depth is fixed and each
        /// rate button's Tag supplies the rate.
        /// </summary>
        private void SampleRateSupportCheck(UInt16 BitDepth)
        {
            object temp;
            for (int i = 0; i < m_BtnFrequency.Length; ++i)
            {
                temp = null;
                GlobalClass.GetPropertyValue(DevInfo, "IsSupportFormat", new object[] { (UInt16)2, BitDepth, System.Convert.ToUInt32(m_BtnFrequency[i].Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat) }, ref temp, typeof(int), 0);
                try
                {
                    m_BtnFrequency[i].IsEnabled = System.Convert.ToBoolean(temp, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                }
                catch (Exception)
                {
                    m_BtnFrequency[i].IsEnabled = false;
                }
            }

        }
        public override void UnloadUI(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            base.UnloadUI(sender, e);
        }
        /// <summary>
        /// Tag is parsed as a rate with en-US number format. The write is skipped when the rate
        /// matches the current one, unless m_BTN marks a DDL/DTS lock, which forces the write and
        /// is then cleared. Example: state 48000 with m_BTN "BtnDDLDTS", clicking Hz48000 still
        /// writes 48000.
        /// </summary>
        private void Frequency_Click(object sender, RoutedEventArgs e)
        {
            RadioButton btn = (RadioButton)sender;
            UInt32 SampleRate = System.Convert.ToUInt32(btn.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            if (m_SampleRate != SampleRate || m_BTN == "BtnDDLDTS")
            {
                m_SampleRate = SampleRate;
                m_BTN = "";
                GlobalClass.SetPropertyValue(DevInfo, "DevSampleRateControl", m_SampleRate, null);

                BitDepthSupportCheck(this.m_SampleRate);
                SampleRateSupportCheck(this.m_BitDepth);
            }
        }

        /// <summary>
        /// Unlike Frequency_Click there is no m_BTN override, so clicking the current depth writes
        /// nothing; both checks re-run because a new depth changes which rates are valid.
        /// </summary>
        private void BitDepth_Click(object sender, RoutedEventArgs e)
        {
            RadioButton btn = (RadioButton)sender;
            UInt16 BitDepth = System.Convert.ToUInt16(btn.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            if (m_BitDepth != BitDepth)
            {
                m_BitDepth = BitDepth;
                GlobalClass.SetPropertyValue(DevInfo, "DevBitDepthControl", m_BitDepth, null);

                BitDepthSupportCheck(this.m_SampleRate);
                SampleRateSupportCheck(this.m_BitDepth);
            }
        }
        /// <summary>
        /// Compares the device's stored state with the button's IsChecked after the click, treating
        /// a failed read as off. Only on a difference does it write 1 and apply the same 16/48000
        /// lock as GetUIValue, refreshing rate buttons for 16 bit.
        /// </summary>
        private void BtnDDL_Click(object sender, RoutedEventArgs e)
        {
            int nResult;
            object temp = null;

            bool bChecked = false;
            nResult = GlobalClass.GetPropertyValue(DevInfo, "DolbyDigitalLiveControl", null, ref temp, typeof(UInt32));
            if (nResult == 0)//success
            {
                bChecked = System.Convert.ToBoolean(temp, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            }

            if (bChecked != m_BtnDDL.IsChecked)
            {
                nResult = GlobalClass.SetPropertyValue(DevInfo, "DolbyDigitalLiveControl", (UInt32)1, null);
                this.m_BitDepth = 16;
                this.m_SampleRate = 48000;
                this.m_BTN = "BtnDDLDTS";

                SampleRateSupportCheck(this.m_BitDepth);

                // The 16-bit button is checked through the value map and again by Tag in the loop;
                // every depth button ends disabled.
                this.m_BtnBitDepth[m_BitDepthValueIndex[16]].IsChecked = true;
                for (int i = 0; i < m_BitDepthUIControlName.Count; ++i)
                {
                    if (System.Convert.ToUInt16(m_BtnBitDepth[i].Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat) == 16)
                    {
                        m_BtnBitDepth[i].IsChecked = true;
                    }
                    m_BtnBitDepth[i].IsEnabled = false;
                }
            }
        }
        /// <summary>
        /// Same sequence as BtnDDL_Click, applied to the DTS property and button.
        /// </summary>
        private void BtnDTS_Click(object sender, RoutedEventArgs e)
        {
            int nResult;
            object temp = null;
            bool bChecked = false;

            nResult = GlobalClass.GetPropertyValue(DevInfo, "DTSInteractiveControl", null, ref temp, typeof(UInt32));
            if (nResult == 0)//success
            {
                bChecked = System.Convert.ToBoolean(temp, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            }

            if (bChecked != m_BtnDTS.IsChecked)
            {
                nResult = GlobalClass.SetPropertyValue(DevInfo, "DTSInteractiveControl", System.Convert.ToUInt32(1, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
                this.m_BitDepth = 16;
                this.m_SampleRate = 48000;
                this.m_BTN = "BtnDDLDTS";

                SampleRateSupportCheck(this.m_BitDepth);

                this.m_BtnBitDepth[m_BitDepthValueIndex[16]].IsChecked = true;
                for (int i = 0; i < m_BitDepthUIControlName.Count; ++i)
                {
                    if (System.Convert.ToUInt16(m_BtnBitDepth[i].Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat) == 16)
                    {
                        m_BtnBitDepth[i].IsChecked = true;
                    }
                    m_BtnBitDepth[i].IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Must run after m_UI is loaded and before GetUIValue or any click; removing each handler
        /// before adding it keeps repeated mapping from attaching it twice. A name missing from the
        /// XAML leaves null, and the following Click line then throws.
        /// </summary>
        public override Int32 EventHandlerMapping()
        {
            for (int i = 0; i < m_BitDepthUIControlName.Count; ++i)
            {
                m_BtnBitDepth[i] = (RadioButton)m_UI.FindName(m_BitDepthUIControlName[i]);
                m_BtnBitDepth[i].Click -= BitDepth_Click;
                m_BtnBitDepth[i].Click += BitDepth_Click;
            }
            for (int i = 0; i < m_FrequencyUIControlName.Count; ++i)
            {
                m_BtnFrequency[i] = (RadioButton)m_UI.FindName(m_FrequencyUIControlName[i]);
                m_BtnFrequency[i].Click -= Frequency_Click;
                m_BtnFrequency[i].Click += Frequency_Click;
            }

            m_BtnDDL = (RadioButton)m_UI.FindName("BtnDDL");
            m_BtnDDL.Click -= BtnDDL_Click;
            m_BtnDDL.Click += BtnDDL_Click;

            m_BtnDTS = (RadioButton)m_UI.FindName("BtnDTS");
            m_BtnDTS.Click -= BtnDTS_Click;
            m_BtnDTS.Click += BtnDTS_Click;

            base.EventHandlerMapping();
            return 0;
        }

        /// <summary>
        /// Returns 1 only when the text is not well-formed XML and 0 otherwise, whatever the
        /// individual writes return. Every child of the first ApoEffect element is read and needs
        /// Name, Value, UIName, ValueType, Args and ArgsType attributes.
        /// </summary>
        public override Int32 SetPropertyValue(string propertyValue)
        {
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.LoadXml(propertyValue);
            }
            catch (Exception)
            {
                return 1;
            }
            XmlNodeList xmlNodeList = xmlDoc.GetElementsByTagName("ApoEffect");
            string[] strName = new string[xmlNodeList[0].ChildNodes.Count];
            string[] strValue = new string[xmlNodeList[0].ChildNodes.Count];
            string[] strUIName = new string[xmlNodeList[0].ChildNodes.Count];
            string[] strValueType = new string[xmlNodeList[0].ChildNodes.Count];
            string[] strArgs = new string[xmlNodeList[0].ChildNodes.Count];
            string[] strArgsType = new string[xmlNodeList[0].ChildNodes.Count];

            Type uiElementValueType, argsType;
            object[] args;
            int nResult;
            object output = null;
            int dtsddlValueIndex = -1;
            for (int i = 0; i < xmlNodeList[0].ChildNodes.Count; ++i)
            {
                strName[i] = xmlNodeList[0].ChildNodes[i].Attributes.GetNamedItem("Name").Value;
                strValue[i] = xmlNodeList[0].ChildNodes[i].Attributes.GetNamedItem("Value").Value;
                strUIName[i] = xmlNodeList[0].ChildNodes[i].Attributes.GetNamedItem("UIName").Value;
                strValueType[i] = xmlNodeList[0].ChildNodes[i].Attributes.GetNamedItem("ValueType").Value;
                strArgs[i] = xmlNodeList[0].ChildNodes[i].Attributes.GetNamedItem("Args").Value;
                strArgsType[i] = xmlNodeList[0].ChildNodes[i].Attributes.GetNamedItem("ArgsType").Value;

                // Records the last toggle entry whose Value is "1"; when one exists only that
                // entry is applied and every rate and depth entry is skipped. Example: children
                // DevSampleRateControl=96000 and DTSInteractiveControl=1 give dtsddlValueIndex 1,
                // so 96000 is never written.
                if ((strName[i].Equals(m_PropertySet[2].Name) || strName[i].Equals(m_PropertySet[3].Name))
                    && strValue[i].Equals("1"))
                {
                    dtsddlValueIndex = i;
                }

            }
            if (dtsddlValueIndex != -1)
            {
                // ValueType and ArgsType hold type names resolved by Type.GetType; an empty Args
                // string yields null args.
                argsType = System.Type.GetType(strArgsType[dtsddlValueIndex]);
                uiElementValueType = System.Type.GetType(strValueType[dtsddlValueIndex]);

                args = strArgs[dtsddlValueIndex].Equals("") ? null : new object[] { Convert.ChangeType(strArgs[dtsddlValueIndex], argsType, GlobalClass.NumberFormatBy_enUS.NumberFormat) };

                nResult = GlobalClass.GetPropertyValue(DevInfo, strName[dtsddlValueIndex], null, ref output, uiElementValueType);
                if (nResult == 0)//success
                {
                    // Writes only when the profile value and the device's current value differ
                    // after both are converted to the same type, so "16" and a stored 16 compare
                    // equal and nothing is written.
                    if (!object.Equals(Convert.ChangeType(strValue[dtsddlValueIndex], uiElementValueType, GlobalClass.NumberFormatBy_enUS.NumberFormat),
                                Convert.ChangeType(output, uiElementValueType, GlobalClass.NumberFormatBy_enUS.NumberFormat))
                        )
                    {
                        GlobalClass.SetPropertyValue(DevInfo, strName[dtsddlValueIndex], Convert.ChangeType(strValue[dtsddlValueIndex], uiElementValueType, GlobalClass.NumberFormatBy_enUS.NumberFormat), args);
                    }
                }
                return 0;
            }
            else
            {
                for (int i = 0; i < strName.Length; ++i)
                {
                    // Toggle entries are skipped here, so a profile with both toggles at 0 leaves
                    // the device's toggle properties as they are.
                    if (strName[i].Equals(m_PropertySet[2].Name) || strName[i].Equals(m_PropertySet[3].Name))
                        continue;

                    argsType = System.Type.GetType(strArgsType[i]);
                    uiElementValueType = System.Type.GetType(strValueType[i]);

                    args = strArgs[i].Equals("") ? null : new object[] { Convert.ChangeType(strArgs[i], argsType, GlobalClass.NumberFormatBy_enUS.NumberFormat) };

                    nResult = GlobalClass.GetPropertyValue(DevInfo, strName[i], null, ref output, uiElementValueType);
                    if (nResult == 0)//success
                    {
                        if (!object.Equals(Convert.ChangeType(strValue[i], uiElementValueType, GlobalClass.NumberFormatBy_enUS.NumberFormat),
                                   Convert.ChangeType(output, uiElementValueType, GlobalClass.NumberFormatBy_enUS.NumberFormat))
                            )
                        {
                            GlobalClass.SetPropertyValue(DevInfo, strName[i], Convert.ChangeType(strValue[i], uiElementValueType, GlobalClass.NumberFormatBy_enUS.NumberFormat), args);
                        }
                    }
                }
                return 0;
            }
        }
    }
}

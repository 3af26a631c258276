/*
 * Connects a WPF panel to a capture endpoint's input volume: two channel sliders with dB text
 * boxes, a second "AA" slider pair, mute and balance checkboxes, and a listen-to-device toggle.
 * EventHandlerMapping must run first, because it looks up every control by name in m_UI, attaches
 * the handlers, reads the device's ranges and decides which groups are shown. GetUIValue then
 * copies current device values into the controls, detaching slider handlers while it writes so
 * nothing is sent back. Slider, text box and checkbox handlers push user changes through
 * GlobalClass.SetPropertyValue. With balance checked, the partner channel follows by the same
 * delta. EffectSync stops or restarts listen-to-device on format and default-device events, and
 * UnloadUI detaches everything and drops the references.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using System.Windows.Input;

namespace APO_CPL
{
    public partial class apoMicInVol : IAPOInterface
    {
        /// <summary>
        /// Main volume range, read from GetMaxVol, GetMinVol and GetVolStep in EventHandlerMapping.
        /// </summary>
        private float m_MaxVol;
        private float m_MinVol;
        private float m_VolStep;
        /// <summary>
        /// Linear gains computed as 10^(dB/20) from m_AAMinVol and m_AAMaxVol; for example -12 dB
        /// gives about 0.251 and +12 dB gives about 3.98. They are set only when the AA group is
        /// supported.
        /// </summary>
        private float m_AAMinGain;
        private float m_AAMaxGain;
        /// <summary>
        /// Index 0 is the left control and 1 the right. The handlers use each slider's and text
        /// box's Tag as its index into these arrays, so a Tag must equal the control's position.
        /// </summary>
        private Slider[] m_VolControls = new Slider[2];
        private Slider[] m_AAVolControls = new Slider[2];
        private CheckBox m_cBalance;
        private CheckBox m_Mute;
        private CheckBox m_ListenToDevice;
        /// <summary>
        /// These default to float.NaN when the device gives no value. A NaN m_AAVolStep marks the
        /// whole AA group as unsupported.
        /// </summary>
        private float m_AAMaxVol;
        private float m_AAMinVol;
        private float m_AAVolStep;
        private CheckBox m_AAMute;
        private CheckBox m_cAABalance;
        private TextBox[] m_dBTextBoxes = new TextBox[2];
        private TextBox[] m_AAdBTextBoxes = new TextBox[2];
        private TextBlock[] m_MicInVolTextBoxes = new TextBlock[2];
        /// <summary>
        /// Hidden and collapsed to zero size when the device has no channel 1 VolumeControl.
        /// </summary>
        private FrameworkElement[] m_Border_VolChannel = new FrameworkElement[2];
        private FrameworkElement m_Border_Vol;
        private FrameworkElement m_Border_MonitorVol;
        /// <summary>
        /// Position in GlobalClass.DevInfoList of the render device last found to be default. If a
        /// scan finds none, it keeps its previous value, which starts at 0.
        /// </summary>
        private int m_DefaultRenderDevIndex;
        private bool m_IsShareADC;//是否共享ADC
        /// <summary>
        /// Registers nine profile properties under keys 0 to 8. Keys 2/3 and 4/5 repeat the same
        /// property name and differ only in the "0"/"1" argument, which matches the channel indices
        /// used by the slider handlers.
        /// </summary>
        public apoMicInVol()
        {
            Name = "MicInVolume";
            m_UIFileName = "apoMicInVol.xaml";
            m_DataFlow = EDataFlow.eCapture;
            m_JackType = FormFactor.Mic;

            this.m_PropertySet = new System.Collections.Generic.Dictionary<int, ISkinUIElement.ProfilePropertySet>();
            this.m_PropertySet.Add(0, new ProfilePropertySet("MuteControl", "", typeof(int), 0, "", null));
            this.m_PropertySet.Add(1, new ProfilePropertySet("AAMuteControl", "", typeof(int), 0, "", null));
            this.m_PropertySet.Add(2, new ProfilePropertySet("VolumeControl", "", typeof(float), 0f, "0", typeof(int)));
            this.m_PropertySet.Add(3, new ProfilePropertySet("VolumeControl", "", typeof(float), 0f, "1", typeof(int)));
            this.m_PropertySet.Add(4, new ProfilePropertySet("AAVolumeControl", "", typeof(float), 0f, "0", typeof(int)));
            this.m_PropertySet.Add(5, new ProfilePropertySet("AAVolumeControl", "", typeof(float), 0f, "1", typeof(int)));
            this.m_PropertySet.Add(6, new ProfilePropertySet("", "Balance", typeof(bool), null, "", null));
            this.m_PropertySet.Add(7, new ProfilePropertySet("", "AABalance", typeof(bool), null, "", null));
            this.m_PropertySet.Add(8, new ProfilePropertySet("", "ListenToDevice", typeof(bool), null, "", null));
        }

        //effect changed
        public override void EffectSync(int ComponentType, int EventId)
        {
            // Val is reused across successive GetPropertyValue calls, so each read overwrites the
            // previous one.
            object Val = null;
            int Status;
            bool bADCSelector = false;
            bool bDefaultDevice = false;
            ConfLibary ConfObj = (ConfLibary)GlobalClass.ConfLib;
            // Nothing happens unless listen-to-device is ticked. Any event that is neither format
            // nor default-device still reaches the run/stop decision below.
            if (m_ListenToDevice.IsChecked == true)
            {
                // On a format event, listening continues untouched if the format did not really
                // change. Otherwise it is stopped here and then restarted by the logic below.
                if (GlobalClass.CB_EVENT_DEVICE_FORMAT == EventId)
                {
                    if(!EndpointObject.IsFormatChanged())
                    {
                        return;
                    }
                    ConfObj.m_osStopListen2Device(new ACLDEVICEINFO(EndpointObject.DevInfo));
                }
                // On a default-device event, nothing changes if the remembered render device is
                // still default. Otherwise the index is rescanned and listening is stopped before
                // the restart logic below.
                if (GlobalClass.CB_EVENT_DEFAULT_DEVICE == EventId)
                {
                    // The bounds check stops a remembered index from going past the end after the
                    // device list shrinks.
                    if (GlobalClass.DevInfoList.Count > m_DefaultRenderDevIndex)
                    {
                        DEVICEINFO DevInfo = (DEVICEINFO)GlobalClass.DevInfoList[m_DefaultRenderDevIndex];
                        Status = GlobalClass.GetPropertyValue(DevInfo, "DefaultDeviceControl", new object[] { 1 }, ref Val, typeof(int), 0, false);
                        // A status of 0 is treated as a successful read here and in the rest of
                        // the class. The remembered entry only counts if it is a render device.
                        if ((0 == Status) && (DevInfo.DataFlow.Equals(EDataFlow.eRender)))
                        {
                            bDefaultDevice = Convert.ToBoolean(Val, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                            if (true == bDefaultDevice)
                            {
                                return;
                            }
                        }
                    }
                    GetDefaultRenderDeviceIndex();
                    ConfObj.m_osStopListen2Device(new ACLDEVICEINFO(EndpointObject.DevInfo));
                }
                // With a shared ADC, listening is restarted only if this endpoint both holds the
                // ADC selector and is the default device. If either read fails, its flag stays
                // false and listening is stopped.
                if (true == m_IsShareADC)
                {
                    Status = GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "ADCSelectorControl", null, ref Val, typeof(uint));
                    if (0 == Status)
                    {
                        bADCSelector = Convert.ToBoolean(Val, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                    }
                    Status = GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "DefaultDeviceControl", new object[] { 1 }, ref Val, typeof(int), 0, false);//UAC1和UAC2标准命令不一致
                    if (0 == Status)
                    {
                        bDefaultDevice = Convert.ToBoolean(Val, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                    }
                    if ((true == bADCSelector) && (true == bDefaultDevice))
                    {
                        ConfObj.m_osRunListen2Device(new ACLDEVICEINFO(EndpointObject.DevInfo));
                    }
                    else
                    {
                        ConfObj.m_osStopListen2Device(new ACLDEVICEINFO(EndpointObject.DevInfo));
                    }
                }
                else
                {
                    // With no shared ADC, listening always restarts after the stops above.
                    ConfObj.m_osRunListen2Device(new ACLDEVICEINFO(EndpointObject.DevInfo));
                }
            }
        }

        /// <summary>
        /// Scans DevInfoList linearly and records the first render device whose
        /// DefaultDeviceControl (argument 1) reads 1. Later matches are ignored.
        /// </summary>
        private void GetDefaultRenderDeviceIndex()
        {
            object Val = null;
            for (int i = 0; i < GlobalClass.DevInfoList.Count; i++)
            {
                DEVICEINFO DevInfo = (DEVICEINFO)GlobalClass.DevInfoList[i];
                GlobalClass.GetPropertyValue(DevInfo, "DefaultDeviceControl", new object[] { 1 }, ref Val, typeof(int), 0, false);
                // The value is unboxed as int because the read asks for typeof(int).
                if (((int)Val == 1) && (DevInfo.DataFlow == EDataFlow.eRender))
                {
                    m_DefaultRenderDevIndex = i;
                    break;
                }
            }
        }

        /// <summary>
        /// When ticked on a shared-ADC device, any line-in capture endpoint is first made to stop
        /// listening. Then this endpoint is made default, it claims the ADC selector if it does not
        /// hold it, and listening starts only if the last status is 0. When unticked, listening
        /// simply stops.
        /// </summary>
        private void ListenToDevice_Click(object sender, RoutedEventArgs e)
        {
            ConfLibary ConfObj = (ConfLibary)GlobalClass.ConfLib;
            if (m_ListenToDevice.IsChecked == true)
            {
                int Status = 0;
                // Status stays 0 when the ADC is not shared, so listening starts at once.
                if (m_IsShareADC)
                {
                    IEndpointInterface LinkDevice = null;
                    bool IsExistFoundLinkDevice = false;
                    object val = null;
                    bool bADCSelector = false;
                    // Finds the first capture endpoint whose jack type is Line. If none matches,
                    // LinkDevice ends on the last entry, but the false flag keeps it from being
                    // used.
                    for (int i = 0; i < GlobalClass.EndpointList.Count; i++)
                    {
                        LinkDevice = (IEndpointInterface)GlobalClass.EndpointList[i];
                        if (LinkDevice.DevInfo.DataFlow.Equals(EDataFlow.eCapture))
                        {
                            if (LinkDevice.DevInfo.JackType.Equals(FormFactor.Line))
                            {
                                IsExistFoundLinkDevice = true;
                                break;
                            }
                        }
                    }
                    if (true == IsExistFoundLinkDevice)
                    {
                        IAPOInterface effect = null;
                        // The flag is reused, now to record whether that endpoint has a
                        // "LineInVolume" effect.
                        IsExistFoundLinkDevice = false;
                        for (int i = 0; i < LinkDevice.m_APOEffects.Count; i++)
                        {
                            effect = (IAPOInterface)LinkDevice.m_APOEffects[i];
                            if (effect.Name.Equals("LineInVolume"))
                            {
                                IsExistFoundLinkDevice = true;
                                break;
                            }
                        }
                        // The other effect's checkbox is unticked and its listening stopped, so
                        // the line input and the mic never listen together on the shared ADC.
                        if (true == IsExistFoundLinkDevice)
                        {
                            ((CheckBox)effect.m_UI.FindName("ListenToDevice")).IsChecked = false;
                            ConfObj.m_osStopListen2Device(new ACLDEVICEINFO(LinkDevice.DevInfo));
                        }
                    }
                    // Makes this endpoint the default device before the ADC selector is checked.
                    GlobalClass.SetPropertyValue(EndpointObject.DevInfo, "DefaultDeviceControl", null, new object[] { 1u });

                    Status = GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "ADCSelectorControl", null, ref val, typeof(uint));
                    if (0 == Status)
                    {
                        bADCSelector = Convert.ToBoolean(val, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                    }
                    else
                    {
                        // After a failed read, bADCSelector stays false, so the set below is still
                        // tried. That set's status decides whether listening starts.
                        MessageBox.Show("have other process using this device , please stop process and try");
                    }
                    if (false == bADCSelector)
                    {
                        Status = GlobalClass.SetPropertyValue(EndpointObject.DevInfo, "ADCSelectorControl", null, null);
                    }
                }
                if (0 == Status)
                {
                    ConfObj.m_osRunListen2Device(new ACLDEVICEINFO(EndpointObject.DevInfo));
                }
            }
            else
            {
                ConfObj.m_osStopListen2Device(new ACLDEVICEINFO(EndpointObject.DevInfo));
            }
        }
        /// <summary>
        /// Loads current device state into the controls. It reads Enable_ENC_LFX first because that
        /// flag limits which channels are read and locks the balance checkbox.
        /// </summary>
        public override void GetUIValue(object arg1, object arg2)
        {
            object Val = null;
            bool bNoiseVibrationReduction;
            float volume = 0f;
            float decibel = 0f;

            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "Enable_ENC_LFX", null, ref Val, typeof(uint), 0u, true);
            bNoiseVibrationReduction = Convert.ToBoolean(Val, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            // When Enable_ENC_LFX is on, only channel 0 is read. The loop then gives channel 1's
            // slider and text box the values carried over from channel 0.
            for (int i = 0; i < 2; i++)
            {
                //判断opreation mode来做控制。音量相关被屏蔽了
                if (!bNoiseVibrationReduction || i == 0)
                {
                    GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "VolumeScalarControl", new object[] { i }, ref Val, typeof(float), 0f, false);
                    volume = Convert.ToSingle(Val, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                    GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "VolumeControl", new object[] { i }, ref Val, typeof(float), 0f, false);
                    decibel = Convert.ToSingle(Val, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                }
                // The handler is detached while Value is set, so loading the UI does not write the
                // value back to the device. The scalar 0..1 maps to slider 0..100; for example
                // 0.75 gives 75.
                m_VolControls[i].ValueChanged -= VolControls_ValueChanged;
                m_VolControls[i].Value = (double)(volume * 100);
                m_VolControls[i].ValueChanged += VolControls_ValueChanged;
                // The dB value is rounded to one decimal; for example -3.14 shows as "-3.1".
                m_dBTextBoxes[i].Text = Math.Round(decibel, 1).ToString();
            }

            // The locked channels must move together, so balance is forced on and cannot be
            // changed while Enable_ENC_LFX is on.
            if (bNoiseVibrationReduction)
            {
                m_cBalance.IsChecked = true;
                m_cBalance.IsEnabled = false;
            }
            else
            {
                m_cBalance.IsEnabled = true;
            }

            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "MuteControl", null, ref Val, typeof(int), 0, false);
            m_Mute.IsChecked = Convert.ToBoolean(Val, GlobalClass.NumberFormatBy_enUS.NumberFormat);

            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "AAMuteControl", null, ref Val, typeof(int), 0, false);
            m_AAMute.IsChecked = Convert.ToBoolean(Val, GlobalClass.NumberFormatBy_enUS.NumberFormat);

            // Equals is used because NaN == NaN is false, while float.Equals treats two NaN values
            // as equal. The AA sliders are filled only when m_AAVolStep was actually read.
            if (false == m_AAVolStep.Equals(float.NaN))
            {
                for (int i = 0; i < 2; i++)
                {
                    GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "AAVolumeControl", new object[] { i }, ref Val, typeof(float), 0f, false);
                    m_AAdBTextBoxes[i].Text = Math.Round((float)Val, 1).ToString();
                    m_AAVolControls[i].ValueChanged -= AAVolControls_ValueChanged;
                    // The AA slider holds the value GetVolumeScalarByDecibel computes from the
                    // device's dB and the min/max gains, not the raw dB.
                    m_AAVolControls[i].Value = (double)GlobalClass.GetVolumeScalarByDecibel(m_AAMinGain, m_AAMaxGain, (float)Val);
                    m_AAVolControls[i].ValueChanged += AAVolControls_ValueChanged;
                }
            }

            // Each tooltip names the action a click would take: a checked mute shows the unmute
            // text, and a checked balance shows the unbalance text.
            string str = m_Mute.IsChecked == true ? "ml_MicInVol_UnMute" : "ml_MicInVol_Mute";
            m_Mute.ToolTip = (string)Application.Current.Resources[str];
            str = m_AAMute.IsChecked == true ? "ml_MicInVol_UnMute" : "ml_MicInVol_Mute";
            m_AAMute.ToolTip = (string)Application.Current.Resources[str];
            str = m_cBalance.IsChecked == true ? "ml_MicInVol_UnBalance" : "ml_MicInVol_Balance";
            m_cBalance.ToolTip = (string)Application.Current.Resources[str];
            str = m_cAABalance.IsChecked == true ? "ml_MicInVol_UnBalance" : "ml_MicInVol_Balance";
            m_cAABalance.ToolTip = (string)Application.Current.Resources[str];
        }

        /// <summary>
        /// Undoes EventHandlerMapping handler by handler and clears the control references. It
        /// dereferences every control, so it must only run after a successful EventHandlerMapping.
        /// base.UnloadUI runs last.
        /// </summary>
        public override void UnloadUI(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < m_VolControls.Length; i++)
            {
                m_VolControls[i].ValueChanged -= VolControls_ValueChanged;
                m_VolControls[i] = null;
            }
            for (int i = 0; i < m_AAVolControls.Length; i++)
            {
                m_AAVolControls[i].ValueChanged -= AAVolControls_ValueChanged;
                m_AAVolControls[i] = null;
            }
            for (int i = 0; i < m_dBTextBoxes.Length; i++)
            {
                m_dBTextBoxes[i].GotFocus -= dBTextBox_GotFocus;
                m_dBTextBoxes[i].LostFocus -= dBTextBox_LostFocus;
                m_dBTextBoxes[i].PreviewTextInput -= dBTextBoxes_PreviewTextInput;
                m_dBTextBoxes[i].KeyDown -= dBTextBox_KeyDown; 
                m_dBTextBoxes[i] = null;
            }
            for (int i = 0; i < m_AAdBTextBoxes.Length; i++)
            {
                m_AAdBTextBoxes[i].GotFocus -= dBTextBox_GotFocus;
                m_AAdBTextBoxes[i].LostFocus -= AAdBTextBox_LostFocus;
                m_AAdBTextBoxes[i].PreviewTextInput -= dBTextBoxes_PreviewTextInput;
                m_AAdBTextBoxes[i].KeyDown -= AAdBTextBox_KeyDown;
                m_AAdBTextBoxes[i] = null;
            }
            for (int i = 0; i < m_Border_VolChannel.Length; i++)
            {
                m_Border_VolChannel[i] = null;
            }
            for (int i = 0; i < m_MicInVolTextBoxes.Length; i++)
            {
                m_MicInVolTextBoxes[i] = null;
            }
            m_cBalance.Click -= cBalance_Click;
            m_Mute.Click -= Mute_Click;
            m_cBalance = null;
            m_Mute = null;
            m_AAMute.Click -= AAMute_Click;
            m_cAABalance.Click -= AAcBalance_Click;
            m_AAMute = null;
            m_cAABalance = null;
            m_ListenToDevice.Click -= ListenToDevice_Click;
            m_ListenToDevice = null;
            m_Border_Vol = null;
            m_Border_MonitorVol = null;
            base.UnloadUI(sender, e);
        }

        /// <summary>
        /// Writes the moved slider's value divided by 100 as the channel's scalar; for example 42
        /// is sent as 0.42. The dB text is then read back from the device instead of being computed
        /// here.
        /// </summary>
        private void VolControls_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider volSlider = (Slider)sender;
            int dstIndex = Convert.ToInt32(volSlider.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            // Pairs channel 0 with 1 and 1 with 0: an even index gets +1 and an odd index gets -1.
            int shadowIndex = (dstIndex % 2 == 0) ? (dstIndex + 1) : (dstIndex - 1);
            object Val = null;
            GlobalClass.SetPropertyValue(EndpointObject.DevInfo, "VolumeScalarControl", Convert.ToSingle(volSlider.Value / 100.00, GlobalClass.NumberFormatBy_enUS.NumberFormat), new object[] { dstIndex });
            // With balance on, the partner moves by the same delta; for example left going 40→50
            // takes right from 30→40. Its handler is detached during the change so the partner
            // does not move the first slider back. WPF clamps Value to the slider range, so near a
            // limit the gap between the two can change.
            if (m_cBalance.IsChecked == true)
            {
                m_VolControls[shadowIndex].ValueChanged -= VolControls_ValueChanged;
                m_VolControls[shadowIndex].Value += e.NewValue - e.OldValue;
                m_VolControls[shadowIndex].ValueChanged += VolControls_ValueChanged;
                GlobalClass.SetPropertyValue(EndpointObject.DevInfo, "VolumeScalarControl", Convert.ToSingle(m_VolControls[shadowIndex].Value / 100.00, GlobalClass.NumberFormatBy_enUS.NumberFormat), new object[] { shadowIndex });
                GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "VolumeControl", new object[] { shadowIndex }, ref Val, typeof(float), 0f, false);
                m_dBTextBoxes[shadowIndex].Text = Math.Round((float)Val, 1).ToString();
            }
            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "VolumeControl", new object[] { dstIndex }, ref Val, typeof(float), 0f, false);
            m_dBTextBoxes[dstIndex].Text = Math.Round((float)Val, 1).ToString();
        }

        /// <summary>
        /// Unlike the main sliders, the dB value is computed locally from the slider with
        /// GetDecibelByVolumeScalar. That dB is both shown and written, so the device is never read
        /// back.
        /// </summary>
        private void AAVolControls_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider volSlider = (Slider)sender;
            int dstIndex = Convert.ToInt32(volSlider.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            int shadowIndex = (dstIndex % 2 == 0) ? (dstIndex + 1) : (dstIndex - 1);
            float dB = GlobalClass.GetDecibelByVolumeScalar(m_AAMinGain, m_AAMaxGain, (float)m_AAVolControls[dstIndex].Value);
            m_AAdBTextBoxes[dstIndex].Text = Math.Round(dB, 1).ToString();

            GlobalClass.SetPropertyValue(EndpointObject.DevInfo,
                                                 "AAVolumeControl",
                                                 dB,
                                                 new object[] { dstIndex });
            // The same balance mirroring as the main sliders: the partner moves by the same delta
            // with its handler detached, and its own dB is then computed and written.
            if (m_cAABalance.IsChecked == true)
            {
                m_AAVolControls[shadowIndex].ValueChanged -= AAVolControls_ValueChanged;
                m_AAVolControls[shadowIndex].Value += e.NewValue - e.OldValue;
                m_AAVolControls[shadowIndex].ValueChanged += AAVolControls_ValueChanged;
                dB = GlobalClass.GetDecibelByVolumeScalar(m_AAMinGain, m_AAMaxGain, (float)m_AAVolControls[shadowIndex].Value);
                GlobalClass.SetPropertyValue(EndpointObject.DevInfo,
                                                     "AAVolumeControl",
                                                     dB,
                                                     new object[] { shadowIndex });

                m_AAdBTextBoxes[shadowIndex].Text = Math.Round(dB, 1).ToString();
            }
        }

        /// <summary>
        /// Shared by all four dB boxes; it clears the box on focus so typing starts from empty.
        /// </summary>
        public void dBTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox textbox = (TextBox)sender;
            textbox.Text = "";
        }

        /// <summary>
        /// Whatever is left in the box, leaving it shows the device's current channel dB again,
        /// which also refills a box that GotFocus cleared.
        /// </summary>
        public void dBTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textbox = (TextBox)sender;
            int dstIndex = Convert.ToInt32(textbox.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            object Val = null;
            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "VolumeControl", new object[] { dstIndex }, ref Val, typeof(float), 0f, false);
            textbox.Text = Math.Round((float)Val, 1).ToString();
        }

        /// <summary>
        /// The AA counterpart, which restores the box from AAVolumeControl.
        /// </summary>
        public void AAdBTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textbox = (TextBox)sender;
            int dstIndex = Convert.ToInt32(textbox.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            object Val = null;
            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "AAVolumeControl", new object[] { dstIndex }, ref Val, typeof(float), 0f, false);
            textbox.Text = Math.Round((float)Val, 1).ToString();
        }

        /// <summary>
        /// Builds the text as it would look after the typed characters replace the selection, and
        /// blocks the input if it would not fit. Allowed forms are an optional minus, then digits,
        /// an optional dot and more digits: "-12.5" passes but "1.2.3" or "--1" is blocked. Partial
        /// input such as "", "-" or "." also passes.
        /// </summary>
        public void dBTextBoxes_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox text = (TextBox)sender;
            Regex re = new Regex("^-?[0-9]*\\.?[0-9]*$");
            String ss = text.Text.Remove(text.SelectionStart, text.SelectionLength).Insert(text.SelectionStart, e.Text);
            if (!re.IsMatch(ss))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Must run before GetUIValue or any handler, because it fills every control field,
        /// attaches the handlers and reads the device ranges. The named elements must exist in the
        /// XAML, since the fields are used without null checks. It returns 0.
        /// </summary>
        public override int EventHandlerMapping()
        {
            m_VolControls[0] = (Slider)m_UI.FindName("LeftChannel");
            m_VolControls[1] = (Slider)m_UI.FindName("RightChannel");
            m_AAVolControls[0] = (Slider)m_UI.FindName("AALeft");
            m_AAVolControls[1] = (Slider)m_UI.FindName("AARight");
            m_dBTextBoxes[0] = (TextBox)m_UI.FindName("LdB");
            m_dBTextBoxes[1] = (TextBox)m_UI.FindName("RdB");
            m_AAdBTextBoxes[0] = (TextBox)m_UI.FindName("AALdB");
            m_AAdBTextBoxes[1] = (TextBox)m_UI.FindName("AARdB");
            m_cBalance = (CheckBox)m_UI.FindName("Balance");
            m_cAABalance = (CheckBox)m_UI.FindName("AABalance");
            m_Mute = (CheckBox)m_UI.FindName("Mute");
            m_AAMute = (CheckBox)m_UI.FindName("AAMute");
            m_ListenToDevice = (CheckBox)m_UI.FindName("ListenToDevice");

            m_Border_Vol = (FrameworkElement)m_UI.FindName("Border_Vol");
            m_Border_MonitorVol = (FrameworkElement)m_UI.FindName("Border_MonitorVol");
            m_Border_VolChannel[0] = (FrameworkElement)m_UI.FindName("Border_VolChannel_Offset");
            m_Border_VolChannel[1] = (FrameworkElement)m_UI.FindName("Border_VolChannel_R");
            m_MicInVolTextBoxes[0] = (TextBlock)m_UI.FindName("MicInVol_L");
            m_MicInVolTextBoxes[1] = (TextBlock)m_UI.FindName("MicInVol_R");

            m_dBTextBoxes[0].GotFocus += dBTextBox_GotFocus;
            m_dBTextBoxes[1].GotFocus += dBTextBox_GotFocus;
            m_AAdBTextBoxes[0].GotFocus += dBTextBox_GotFocus;
            m_AAdBTextBoxes[1].GotFocus += dBTextBox_GotFocus;

            m_dBTextBoxes[0].LostFocus += dBTextBox_LostFocus;
            m_dBTextBoxes[1].LostFocus += dBTextBox_LostFocus;
            
            m_dBTextBoxes[0].PreviewTextInput += dBTextBoxes_PreviewTextInput;
            m_dBTextBoxes[1].PreviewTextInput += dBTextBoxes_PreviewTextInput;
            m_AAdBTextBoxes[0].PreviewTextInput += dBTextBoxes_PreviewTextInput;
            m_AAdBTextBoxes[1].PreviewTextInput += dBTextBoxes_PreviewTextInput;

            m_dBTextBoxes[0].KeyDown += dBTextBox_KeyDown;
            m_dBTextBoxes[1].KeyDown += dBTextBox_KeyDown;

            m_AAdBTextBoxes[0].LostFocus += AAdBTextBox_LostFocus;
            m_AAdBTextBoxes[1].LostFocus += AAdBTextBox_LostFocus;

            m_AAdBTextBoxes[0].KeyDown += AAdBTextBox_KeyDown;
            m_AAdBTextBoxes[1].KeyDown += AAdBTextBox_KeyDown;

            m_Mute.Click += Mute_Click;
            m_AAMute.Click += AAMute_Click;
            m_cBalance.Click += cBalance_Click;
            m_cAABalance.Click += AAcBalance_Click;

            m_ListenToDevice.Click += ListenToDevice_Click;

            object Val = null;
            int Status;
            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "GetMaxVol", null, ref Val, typeof(float), 0f, false);
            m_MaxVol = (float)Val;
            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "GetMinVol", null, ref Val, typeof(float), 0f, false);
            m_MinVol = (float)Val;
            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "GetVolStep", null, ref Val, typeof(float), 0f, false);
            m_VolStep = (float)Val;
            // The AA reads default to NaN rather than 0, so a missing value is told apart from a
            // real 0 dB.
            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "GetAAMaxVol", null, ref Val, typeof(float), float.NaN, false);
            m_AAMaxVol = (float)Val;
            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "GetAAMinVol", null, ref Val, typeof(float), float.NaN, false);
            m_AAMinVol = (float)Val;
            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "GetAAVolStep", null, ref Val, typeof(float), float.NaN, false);
            m_AAVolStep = (float)Val;
            // The AA group and the listen-to-device toggle are never shown together: a device with
            // AA support shows the AA border and hides the toggle, and one without shows only the
            // toggle.
            if (false == m_AAVolStep.Equals(float.NaN))
            {
                m_AAVolControls[0].IsEnabled = true;
                m_AAVolControls[1].IsEnabled = true;
                m_cAABalance.IsEnabled = true;
                // Width and height are set along with visibility because Hidden keeps its layout
                // space. The zero size in the else branch collapses the empty AA border.
                m_Border_MonitorVol.Width = 210;
                m_Border_MonitorVol.Height = 350;
                m_Border_MonitorVol.Visibility = System.Windows.Visibility.Visible;
                m_ListenToDevice.Visibility = System.Windows.Visibility.Hidden;
                // Converts the dB limits to linear gain, 10^(dB/20); for example a 0 dB maximum
                // gives a gain of 1.
                m_AAMinGain = (float)Math.Pow(10, m_AAMinVol / 20);
                m_AAMaxGain = (float)Math.Pow(10, m_AAMaxVol / 20);
            }
            else
            {
                m_AAVolControls[0].IsEnabled = false;
                m_AAVolControls[1].IsEnabled = false;
                m_cAABalance.IsEnabled = false;
                m_Border_MonitorVol.Width = 0;
                m_Border_MonitorVol.Height = 0;
                m_Border_MonitorVol.Visibility = System.Windows.Visibility.Hidden;
                m_ListenToDevice.Visibility = System.Windows.Visibility.Visible;
            }
            //根据不同标准读取通道数
            Status = GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "VolumeControl", new object[] { 1 }, ref Val, typeof(float), 0f, false);
            // A failed channel 1 read means the device has a single channel. The per-channel
            // borders, the balance checkbox and the L/R labels are then hidden, while channel 0's
            // controls stay.
            if (0 != Status)
            {
                for (int i = 0; i < m_Border_VolChannel.Length; i++)
                {
                    m_Border_VolChannel[i].Width = 0;
                    m_Border_VolChannel[i].Height = 0;
                    m_Border_VolChannel[i].Visibility = Visibility.Hidden;
                }
                m_cBalance.Visibility = Visibility.Hidden;
                m_MicInVolTextBoxes[0].Visibility = Visibility.Hidden;
                m_MicInVolTextBoxes[1].Visibility = Visibility.Hidden;
            }

            // m_IsShareADC stays false when the read fails. It decides the shared-ADC paths in
            // EffectSync and ListenToDevice_Click.
            Status = GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "IsShareADC", null, ref Val, typeof(uint));
            if (0 == Status)
            {
                m_IsShareADC = Convert.ToBoolean(Val, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            }
            else
            {
                m_IsShareADC = false;
            }
            base.EventHandlerMapping();
            GetDefaultRenderDeviceIndex();//获得默认播放设备index
            return 0;
        }

        /// <summary>
        /// Writes the checked state as 1 or 0; a null IsChecked converts to 0. The tooltip is then
        /// refreshed to name the opposite action.
        /// </summary>
        private void Mute_Click(object sender, RoutedEventArgs e)
        {
            GlobalClass.SetPropertyValue(EndpointObject.DevInfo,
                                             "MuteControl",
                                             Convert.ToInt32(m_Mute.IsChecked, GlobalClass.NumberFormatBy_enUS.NumberFormat),
                                             null);
            string str = m_Mute.IsChecked == true ? "ml_MicInVol_UnMute" : "ml_MicInVol_Mute";
            m_Mute.ToolTip = (string)Application.Current.Resources[str];
        }

        private void AAMute_Click(object sender, RoutedEventArgs e)
        {
            GlobalClass.SetPropertyValue(EndpointObject.DevInfo,
                                             "AAMuteControl",
                                             Convert.ToInt32(m_AAMute.IsChecked, GlobalClass.NumberFormatBy_enUS.NumberFormat),
                                             null);
            string str = m_AAMute.IsChecked == true ? "ml_MicInVol_UnMute" : "ml_MicInVol_Mute";
            m_AAMute.ToolTip = (string)Application.Current.Resources[str];
        }

        /// <summary>
        /// Changes only the tooltip. The slider handlers read the balance state each time a slider
        /// moves.
        /// </summary>
        private void cBalance_Click(object sender, RoutedEventArgs e)
        {
            string str = m_cBalance.IsChecked == true ? "ml_MicInVol_UnBalance" : "ml_MicInVol_Balance";
            m_cBalance.ToolTip = (string)Application.Current.Resources[str];
        }

        private void AAcBalance_Click(object sender, RoutedEventArgs e)
        {
            string str = m_cAABalance.IsChecked == true ? "ml_MicInVol_UnBalance" : "ml_MicInVol_Balance";
            m_cAABalance.ToolTip = (string)Application.Current.Resources[str];
        }
    }
}

/*
 * Binds a WPF speaker-volume page to device properties. EventHandlerMapping looks up the named
 * controls in the loaded UI, wires their events and reads the device's dB range. GetUIValue then
 * copies channel count, master and per-channel volume, and mute from the device into those
 * controls, so EventHandlerMapping must run first or the control fields are still null. User edits
 * go through handlers that write with GlobalClass.SetPropertyValue and then refresh both the main
 * window and this page. Sliders use a 0–100 scale that is divided by 100 for the scalar property,
 * and dB boxes show values rounded to one decimal.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace APO_CPL
{
    /// <summary>
    /// 喇叭音量設定頁面
    /// </summary>
    /// <remarks>
    /// 說明:設定主音量、各聲道音量、靜音與左右平衡鎖定等參數
    /// </remarks>
    public class apoSpeakerVol : IAPOInterface
    {
        /// <summary>
        /// Read from DevChannelNumControl in GetUIValue, with 2 passed as the default. It bounds
        /// the per-channel refresh loop and decides which channel panels are shown.
        /// </summary>
        private UInt16 m_ChannelNumber;
        /// <summary>
        /// dB limits read once in EventHandlerMapping. Both KeyDown handlers reject typed values
        /// outside [m_MinVol, m_MaxVol] inclusive and show these two numbers in the error message.
        /// </summary>
        private float m_MaxVol;
        private float m_MinVol;
        private float m_VolStep;
        private Slider m_MasterVol;
        /// <summary>
        /// Indexed by channel as filled in EventHandlerMapping: 0/1 front L/R, 2/3 rear, 4/5 CW,
        /// 6/7 side. VolControls_ValueChanged parses a slider's Tag as its index into this array,
        /// so Tags must match this order.
        /// </summary>
        private Slider[] m_VolControls;
        /// <summary>
        /// Same channel order as m_VolControls. The dB handlers parse each box's Tag as the channel
        /// index passed to the VolumeControl property.
        /// </summary>
        private TextBox[] m_dBTextBoxes;
        /// <summary>
        /// One checkbox per channel pair, found at index ch / 2: 0 front, 1 rear, 2 CW, 3 side.
        /// </summary>
        private CheckBox[] m_LockControls;
        private CheckBox m_BtnMute;
        private TextBox m_MasterdB;
        private FrameworkElement m_PanelFrontChannels;
        /// <summary>
        /// Shown or hidden in GetUIValue according to m_ChannelNumber.
        /// </summary>
        private FrameworkElement m_PanelRearChannels;
        private FrameworkElement m_PanelSideChannels;
        private FrameworkElement m_PanelCWChannels;

        /// <summary>
        /// 建構子
        /// </summary>
        /// <seealso cref="IAPOInterface"/>
        public apoSpeakerVol()
        {
            Name = "SpeakerVolume";
            m_UIFileName = "apoSpeakerVol.xaml";
            this.DevInfo.DataFlow = EDataFlow.eRender;
            this.DevInfo.JackType = FormFactor.Speakers;
            // Fixed sizes: up to eight channel sliders and dB boxes, and one lock per left/right
            // pair.
            m_VolControls = new Slider[8];
            m_dBTextBoxes = new TextBox[8];
            m_LockControls = new CheckBox[4];

            // Profile property set mapping.
            m_PropertySet = new Dictionary<int, ProfilePropertySet>();
            // Key 0 maps MuteControl as an int with default 0, the same property BtnMute_Click
            // writes as 0 or 1.
            m_PropertySet.Add(0, new ProfilePropertySet("MuteControl", String.Empty, typeof(int), 0, String.Empty, null));
            // Keys 1–8 repeat VolumeControl as a float with default 0, each with one of the
            // strings "0" to "7" plus typeof(int). These match the channel indices that the dB
            // handlers pass to the same property.
            m_PropertySet.Add(1, new ProfilePropertySet("VolumeControl", String.Empty, typeof(float), (float)0, "0", typeof(int)));
            m_PropertySet.Add(2, new ProfilePropertySet("VolumeControl", String.Empty, typeof(float), (float)0, "1", typeof(int)));
            m_PropertySet.Add(3, new ProfilePropertySet("VolumeControl", String.Empty, typeof(float), (float)0, "2", typeof(int)));
            m_PropertySet.Add(4, new ProfilePropertySet("VolumeControl", String.Empty, typeof(float), (float)0, "3", typeof(int)));
            m_PropertySet.Add(5, new ProfilePropertySet("VolumeControl", String.Empty, typeof(float), (float)0, "4", typeof(int)));
            m_PropertySet.Add(6, new ProfilePropertySet("VolumeControl", String.Empty, typeof(float), (float)0, "5", typeof(int)));
            m_PropertySet.Add(7, new ProfilePropertySet("VolumeControl", String.Empty, typeof(float), (float)0, "6", typeof(int)));
            m_PropertySet.Add(8, new ProfilePropertySet("VolumeControl", String.Empty, typeof(float), (float)0, "7", typeof(int)));

            // Keys 9–12 leave the first name empty and use the lock checkbox names from
            // EventHandlerMapping as the second, typed bool with a null default.
            m_PropertySet.Add(9, new ProfilePropertySet(String.Empty, "FrontBalance", typeof(bool), null, String.Empty, null));
            m_PropertySet.Add(10, new ProfilePropertySet(String.Empty, "RearBalance", typeof(bool), null, String.Empty, null));
            m_PropertySet.Add(11, new ProfilePropertySet(String.Empty, "CWBalance", typeof(bool), null, String.Empty, null));
            m_PropertySet.Add(12, new ProfilePropertySet(String.Empty, "SideBalance", typeof(bool), null, String.Empty, null));
        }
        /// <summary>
        /// 更新此頁面的UI控制項
        /// </summary>
        /// <seealso cref="EventHandlerMapping"/>
        public override void GetUIValue(object arg1, object arg2)
        {
            // Reused by every lookup below; each GetPropertyValue call overwrites it through the
            // ref argument before it is cast.
            object value = null;
            //Channel
            GlobalClass.GetPropertyValue(DevInfo, "DevChannelNumControl", null, ref value, typeof(UInt16), (UInt16)2, false);
            m_ChannelNumber = (UInt16)value;
            // Visibility rules: rear needs at least 4 channels, CW at least 6, and side exactly 8.
            // For example, 6 channels shows rear and CW and hides side. Hidden keeps the panel's
            // layout space, unlike Collapsed.
            m_PanelRearChannels.Visibility = (m_ChannelNumber >= 4) ? Visibility.Visible : Visibility.Hidden;
            m_PanelSideChannels.Visibility = (m_ChannelNumber == 8) ? Visibility.Visible : Visibility.Hidden;
            m_PanelCWChannels.Visibility = (m_ChannelNumber >= 6) ? Visibility.Visible : Visibility.Hidden;

            //Master
            GlobalClass.GetPropertyValue(DevInfo, "VolumeScalarControl", new object[] { -1 }, ref value, typeof(float), (float)0, false);
            // The handler is detached while Value is set so the assignment does not fire
            // MasterVol_ValueChanged, which would write the value back and call GetUIValue again.
            // A scalar of 0.5 becomes slider value 50.
            m_MasterVol.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(MasterVol_ValueChanged);
            m_MasterVol.Value = (float)value * 100;
            m_MasterVol.ValueChanged += new RoutedPropertyChangedEventHandler<double>(MasterVol_ValueChanged);

            GlobalClass.GetPropertyValue(DevInfo, "MuteControl", null, ref value, typeof(int), 0, false);
            // Converts the int property to a bool: any nonzero value checks the box and 0 clears
            // it. Setting IsChecked here does not raise Click, so no mute write follows.
            m_BtnMute.IsChecked = Convert.ToBoolean(value, GlobalClass.NumberFormatBy_enUS.NumberFormat);

            GlobalClass.GetPropertyValue(DevInfo, "VolumeControl", new object[] { -1 }, ref value, typeof(float), (float)0, false);
            // Rounded to one decimal for display, for example -12.34 becomes -12.3.
            m_MasterdB.Text = Math.Round((float)value, 1).ToString();

            //Sub
            for (int i = 0; i < m_ChannelNumber; ++i)
            {
                GlobalClass.GetPropertyValue(DevInfo, "VolumeScalarControl", new object[] { i }, ref value, typeof(float), (float)0, false);
                // Same detach, set, reattach pattern as the master slider. The first call of
                // GetUIValue is also what first attaches the slider handlers, since
                // EventHandlerMapping does not attach them.
                m_VolControls[i].ValueChanged -= new RoutedPropertyChangedEventHandler<double>(VolControls_ValueChanged);
                m_VolControls[i].Value = (float)value * 100;
                m_VolControls[i].ValueChanged += new RoutedPropertyChangedEventHandler<double>(VolControls_ValueChanged);

                GlobalClass.GetPropertyValue(DevInfo, "VolumeControl", new object[] { i }, ref value, typeof(float), (float)0, false);
                m_dBTextBoxes[i].Text = Math.Round((float)value, 1).ToString();
            }

            string tmpText;

            // A checked box selects the "Un" resource key and an unchecked box the plain key. The
            // lock checkboxes below are not read from the device here, so only their tooltips are
            // refreshed.
            tmpText = m_BtnMute.IsChecked == true ? "ml_SpeakerVol_UnMute" : "ml_SpeakerVol_Mute";
            m_BtnMute.ToolTip = (string)Application.Current.Resources[tmpText];
            tmpText = m_LockControls[0].IsChecked == true ? "ml_SpeakerVol_UnBalance" : "ml_SpeakerVol_Balance";
            m_LockControls[0].ToolTip = (string)Application.Current.Resources[tmpText];
            tmpText = m_LockControls[1].IsChecked == true ? "ml_SpeakerVol_UnBalance" : "ml_SpeakerVol_Balance";
            m_LockControls[1].ToolTip = (string)Application.Current.Resources[tmpText];
            tmpText = m_LockControls[2].IsChecked == true ? "ml_SpeakerVol_UnBalance" : "ml_SpeakerVol_Balance";
            m_LockControls[2].ToolTip = (string)Application.Current.Resources[tmpText];
            tmpText = m_LockControls[3].IsChecked == true ? "ml_SpeakerVol_UnBalance" : "ml_SpeakerVol_Balance";
            m_LockControls[3].ToolTip = (string)Application.Current.Resources[tmpText];
        }
        /// <summary>
        /// UI Object unload event(Clean up event)
        /// </summary>
        public override void UnloadUI(object sender, RoutedEventArgs e) { base.UnloadUI(sender, e); }

        #region Handler process

        /// <summary>
        /// Handles a drag on one channel slider. It writes that channel's scalar and, if the pair's
        /// lock is checked, moves the partner slider by the same amount and writes it too. It then
        /// refreshes the main window and this page from the device.
        /// </summary>
        private void VolControls_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider senders = (Slider)sender;
            int ch = Convert.ToInt32(senders.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            // Partner of a left/right pair: an even index takes the next index and an odd index
            // the previous one. For example, ch 2 (rear left) pairs with 3, and ch 5 pairs with 4.
            int chBalance = ch % 2 == 0 ? (ch + 1) : (ch - 1);
            // Slider units are divided by 100, so 75 is written as 0.75 for this channel.
            GlobalClass.SetPropertyValue(DevInfo, "VolumeScalarControl", Convert.ToSingle(senders.Value / 100, GlobalClass.NumberFormatBy_enUS.NumberFormat), ch);

            // Floor of ch / 2 selects the pair's lock. For example, ch 5 gives 2, the CW lock.
            if (m_LockControls[(int)(Math.Floor(ch / 2.0))].IsChecked == true)
            {
                m_VolControls[chBalance].ValueChanged -= new RoutedPropertyChangedEventHandler<double>(VolControls_ValueChanged);
                // The partner keeps its offset: if the source moves from 40 to 50 while the
                // partner is at 30, the partner goes to 40. The handler is detached first so the
                // partner's change does not re-enter this method and move the source back. The
                // Slider coerces values into its range, so at an edge the partner stops and the
                // offset shrinks.
                m_VolControls[chBalance].Value = m_VolControls[chBalance].Value + e.NewValue - e.OldValue;
                m_VolControls[chBalance].ValueChanged += new RoutedPropertyChangedEventHandler<double>(VolControls_ValueChanged);
                // Writes the partner's value after coercion, not the raw sum.
                GlobalClass.SetPropertyValue(DevInfo, "VolumeScalarControl", Convert.ToSingle(m_VolControls[chBalance].Value / 100, GlobalClass.NumberFormatBy_enUS.NumberFormat), chBalance);
            }

            #region Update ui.
            ((MainWindow)GlobalClass.MainWindow).GetUIValue(null, null);
            // Rereads everything from the device, so the sliders end up showing what the device
            // accepted. GetUIValue detaches handlers while it sets values, so this refresh does
            // not recurse.
            GetUIValue(null, null);
            #endregion
        }
        /// <summary>
        /// Writes the master scalar at index -1 from the 0–100 slider, then refreshes as the
        /// channel handler does.
        /// </summary>
        private void MasterVol_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            GlobalClass.SetPropertyValue(DevInfo, "VolumeScalarControl", Convert.ToSingle(m_MasterVol.Value / 100, GlobalClass.NumberFormatBy_enUS.NumberFormat), -1);

            #region Update ui.
            ((MainWindow)GlobalClass.MainWindow).GetUIValue(null, null);
            GetUIValue(null, null);
            #endregion
        }
        /// <summary>
        /// Convert.ToInt32 turns the nullable IsChecked into 1 when checked and 0 otherwise, with a
        /// null box giving 0. Only the main window is refreshed afterwards; this page updates just
        /// the tooltip.
        /// </summary>
        private void BtnMute_Click(object sender, RoutedEventArgs e)
        {
            GlobalClass.SetPropertyValue(DevInfo, "MuteControl", Convert.ToInt32(m_BtnMute.IsChecked, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
            string tmpText = m_BtnMute.IsChecked == true ? "ml_SpeakerVol_UnMute" : "ml_SpeakerVol_Mute";
            m_BtnMute.ToolTip = (string)Application.Current.Resources[tmpText];

            #region Update ui.
            ((MainWindow)GlobalClass.MainWindow).GetUIValue(null, null);
            #endregion
        }
        /// <summary>
        /// Lock state lives only in the checkbox. This handler only swaps the tooltip;
        /// VolControls_ValueChanged reads the box on each slider move.
        /// </summary>
        private void LockControls0_Click(object sender, RoutedEventArgs e)
        {
            string tmpText = m_LockControls[0].IsChecked == true ? "ml_SpeakerVol_UnBalance" : "ml_SpeakerVol_Balance";
            m_LockControls[0].ToolTip = (string)Application.Current.Resources[tmpText];
        }
        private void LockControls1_Click(object sender, RoutedEventArgs e)
        {
            string tmpText = m_LockControls[1].IsChecked == true ? "ml_SpeakerVol_UnBalance" : "ml_SpeakerVol_Balance";
            m_LockControls[1].ToolTip = (string)Application.Current.Resources[tmpText];
        }
        private void LockControls2_Click(object sender, RoutedEventArgs e)
        {
            string tmpText = m_LockControls[2].IsChecked == true ? "ml_SpeakerVol_UnBalance" : "ml_SpeakerVol_Balance";
            m_LockControls[2].ToolTip = (string)Application.Current.Resources[tmpText];
        }
        private void LockControls3_Click(object sender, RoutedEventArgs e)
        {
            string tmpText = m_LockControls[3].IsChecked == true ? "ml_SpeakerVol_UnBalance" : "ml_SpeakerVol_Balance";
            m_LockControls[3].ToolTip = (string)Application.Current.Resources[tmpText];
        }

        /// <summary>
        /// Shared by all eight channel boxes and the master box. It clears the text on focus so
        /// typing starts from an empty field.
        /// </summary>
        public void dBTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox texts = (TextBox)sender;
            texts.Text = "";
        }
        /// <summary>
        /// Leaving the box discards any uncommitted text and shows the device's current dB for the
        /// channel in Tag. Only Return in dBTextBox_KeyDown commits a value.
        /// </summary>
        public void dBTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox texts = (TextBox)sender;

            int idx = Convert.ToInt32(texts.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            object value = null;
   
            GlobalClass.GetPropertyValue(DevInfo, "VolumeControl", new object[] { idx }, ref value, typeof(float), (float)0, false);
            texts.Text = Math.Round((float)value, 1).ToString();
        }
        /// <summary>
        /// Commits a typed channel dB on Return. Empty or unparsable text, out-of-range values and
        /// a failed write all show the same range error and restore the device value.
        /// </summary>
        public void dBTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                TextBox texts = (TextBox)sender;
                // Trimmed before parsing; the trimmed text is also what stays visible if the entry
                // is ignored.
                texts.Text = texts.Text.Trim();
                int idx = Convert.ToInt32(texts.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                object value = null;

                // A lone "-" is a partial negative number when the range allows negatives. Return
                // then does nothing, and LostFocus later restores the device value.
                if ((texts.Text.Length == 1 && texts.Text[0] == '-') && (m_MinVol < 0))
                {
                    return;
                }
                try
                {
                    // Parsed with en-US number formatting so "." is the decimal separator. Empty
                    // text or a bare "." throws and goes to the catch block.
                    float vol = Convert.ToSingle(texts.Text, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                    //檢查賦值範圍
                    if ((vol < m_MinVol) || (vol > m_MaxVol))
                        throw new Exception();
                    // A result other than S_OK is routed to the same catch block, so a device
                    // failure also shows the range message.
                    if (GlobalClass.SetPropertyValue(DevInfo, "VolumeControl", vol, idx) != (int)Error.S_OK)
                        throw new Exception();
                    #region Update ui.
                    ((MainWindow)GlobalClass.MainWindow).GetUIValue(null, null);
                    // On success, both views are reread from the device so the box shows the
                    // stored value rounded to one decimal.
                    GetUIValue(null, null);
                    #endregion
                }
                catch (Exception)
                {
                    // Shows the error with the current limits, then puts back the device's value
                    // formatted with en-US.
                    DialogMessageBox show = GlobalClass.DialogMessageBox as DialogMessageBox;
                    show.ShowMessageBox(MessageType.Error, string.Format((string)Application.Current.Resources["ml_SpeakerVol_VoldB_Range_Error"], m_MinVol, m_MaxVol), ((MainWindow)GlobalClass.MainWindow).m_UI);
                    GlobalClass.GetPropertyValue(DevInfo, "VolumeControl", new object[] { idx }, ref value, typeof(float), (float)0, false);
                    texts.Text = Math.Round((float)value, 1).ToString(GlobalClass.NumberFormatBy_enUS.NumberFormat);
                }
            }
        }
        /// <summary>
        /// Same restore as dBTextBox_LostFocus, fixed to the master index -1 instead of reading
        /// Tag.
        /// </summary>
        public void MasterdB_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox texts = (TextBox)sender;
            int idx = -1;
            object value = null;

            GlobalClass.GetPropertyValue(DevInfo, "VolumeControl", new object[] { idx }, ref value, typeof(float), (float)0, false);
            texts.Text = Math.Round((float)value, 1).ToString();
        }
        /// <summary>
        /// Same commit flow as dBTextBox_KeyDown, but always writes the master VolumeControl at
        /// index -1.
        /// </summary>
        public void MasterdB_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                TextBox texts = (TextBox)sender;
                texts.Text = texts.Text.Trim();
                int idx = -1;
                object value = null;

                if ((texts.Text.Length == 1 && texts.Text[0] == '-') && (m_MinVol < 0))
                {
                    return;
                }
                try
                {
                    float vol = Convert.ToSingle(texts.Text, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                    //檢查賦值範圍
                    if ((vol < m_MinVol) || (vol > m_MaxVol))
                        throw new Exception();
                    if (GlobalClass.SetPropertyValue(DevInfo, "VolumeControl", vol, idx) != (int)Error.S_OK)
                        throw new Exception();
                    #region Update ui.
                    ((MainWindow)GlobalClass.MainWindow).GetUIValue(null, null);
                    GetUIValue(null, null);
                    #endregion
                }
                catch (Exception)
                {
                    DialogMessageBox show = GlobalClass.DialogMessageBox as DialogMessageBox;
                    show.ShowMessageBox(MessageType.Error, string.Format((string)Application.Current.Resources["ml_SpeakerVol_VoldB_Range_Error"], m_MinVol, m_MaxVol), ((MainWindow)GlobalClass.MainWindow).m_UI);
                    GlobalClass.GetPropertyValue(DevInfo, "VolumeControl", new object[] { idx }, ref value, typeof(float), (float)0, false);
                    texts.Text = Math.Round((float)value, 1).ToString(GlobalClass.NumberFormatBy_enUS.NumberFormat);
                }
            }
        }
        /// <summary>
        /// Builds the text as it would look after the keystroke, replacing any selection with the
        /// typed text, and cancels the input if it no longer matches. The pattern allows an
        /// optional leading minus, digits and at most one dot, and also matches empty text. For
        /// example, "-12" plus "." gives "-12." and is kept, while "1.2" plus "." gives "1.2." and
        /// is blocked.
        /// </summary>
        public void dBTextBoxes_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox textBoxe = (TextBox)sender;
            Regex re = new Regex(@"^-?[0-9]*\.?[0-9]*$");
            string concat = textBoxe.Text.Remove(textBoxe.SelectionStart, textBoxe.SelectionLength).Insert(textBoxe.SelectionStart, e.Text);
            if (!re.IsMatch(concat))
            {
                e.Handled = true;
            }
        }

        #endregion
        /// <summary>
        /// 完成介面與處理程式之間事件關聯性(Event Handler Mapping)
        /// </summary>
        /// <seealso cref="GetUIValue"/>
        public override int EventHandlerMapping()
        {
            // The order of these lookups sets the channel index of each slider. Every name must
            // exist in the XAML with the cast type.
            m_VolControls[0] = (Slider)m_UI.FindName("FrontLeft");
            m_VolControls[1] = (Slider)m_UI.FindName("FrontRight");
            m_VolControls[2] = (Slider)m_UI.FindName("RearLeft");
            m_VolControls[3] = (Slider)m_UI.FindName("RearRight");
            m_VolControls[4] = (Slider)m_UI.FindName("CWLeft");
            m_VolControls[5] = (Slider)m_UI.FindName("CWRight");
            m_VolControls[6] = (Slider)m_UI.FindName("SideLeft");
            m_VolControls[7] = (Slider)m_UI.FindName("SideRight");
            // Slider ValueChanged handlers are not attached here; GetUIValue attaches them after
            // it first loads the values.
            this.m_MasterVol = (Slider)this.m_UI.FindName("MasterVol");
            this.m_BtnMute = (CheckBox)this.m_UI.FindName("BtnMute");
            this.m_MasterdB = (TextBox)this.m_UI.FindName("MasterdB");
            this.m_LockControls[0] = (CheckBox)this.m_UI.FindName("FrontBalance");
            this.m_LockControls[1] = (CheckBox)this.m_UI.FindName("RearBalance");
            this.m_LockControls[2] = (CheckBox)this.m_UI.FindName("CWBalance");
            this.m_LockControls[3] = (CheckBox)this.m_UI.FindName("SideBalance");
            this.m_PanelFrontChannels = (FrameworkElement)this.m_UI.FindName("FrontChannels");
            this.m_PanelRearChannels = (FrameworkElement)this.m_UI.FindName("RearChannels");
            this.m_PanelSideChannels = (FrameworkElement)this.m_UI.FindName("SideChannels");
            this.m_PanelCWChannels = (FrameworkElement)this.m_UI.FindName("CWChannels");
            // Box order mirrors the slider order: left/right front, left/right rear, the CW pair,
            // then left/right side.
            m_dBTextBoxes[0] = (TextBox)m_UI.FindName("LFdB");
            m_dBTextBoxes[1] = (TextBox)m_UI.FindName("RFdB");
            m_dBTextBoxes[2] = (TextBox)m_UI.FindName("LBdB");
            m_dBTextBoxes[3] = (TextBox)m_UI.FindName("RBdB");
            m_dBTextBoxes[4] = (TextBox)m_UI.FindName("CdB");
            m_dBTextBoxes[5] = (TextBox)m_UI.FindName("WdB");
            m_dBTextBoxes[6] = (TextBox)m_UI.FindName("LSdB");
            m_dBTextBoxes[7] = (TextBox)m_UI.FindName("RSdB");
            // Each event is first unsubscribed and then subscribed. Removing a handler that is not
            // attached does nothing, so repeated calls to EventHandlerMapping leave exactly one
            // subscription per event.
            m_dBTextBoxes[0].GotFocus -= new RoutedEventHandler(dBTextBox_GotFocus);
            m_dBTextBoxes[1].GotFocus -= new RoutedEventHandler(dBTextBox_GotFocus);
            m_dBTextBoxes[2].GotFocus -= new RoutedEventHandler(dBTextBox_GotFocus);
            m_dBTextBoxes[3].GotFocus -= new RoutedEventHandler(dBTextBox_GotFocus);
            m_dBTextBoxes[4].GotFocus -= new RoutedEventHandler(dBTextBox_GotFocus);
            m_dBTextBoxes[5].GotFocus -= new RoutedEventHandler(dBTextBox_GotFocus);
            m_dBTextBoxes[6].GotFocus -= new RoutedEventHandler(dBTextBox_GotFocus);
            m_dBTextBoxes[7].GotFocus -= new RoutedEventHandler(dBTextBox_GotFocus);
            m_dBTextBoxes[0].GotFocus += new RoutedEventHandler(dBTextBox_GotFocus);
            m_dBTextBoxes[1].GotFocus += new RoutedEventHandler(dBTextBox_GotFocus);
            m_dBTextBoxes[2].GotFocus += new RoutedEventHandler(dBTextBox_GotFocus);
            m_dBTextBoxes[3].GotFocus += new RoutedEventHandler(dBTextBox_GotFocus);
            m_dBTextBoxes[4].GotFocus += new RoutedEventHandler(dBTextBox_GotFocus);
            m_dBTextBoxes[5].GotFocus += new RoutedEventHandler(dBTextBox_GotFocus);
            m_dBTextBoxes[6].GotFocus += new RoutedEventHandler(dBTextBox_GotFocus);
            m_dBTextBoxes[7].GotFocus += new RoutedEventHandler(dBTextBox_GotFocus);
            m_dBTextBoxes[0].LostFocus -= new RoutedEventHandler(dBTextBox_LostFocus);
            m_dBTextBoxes[1].LostFocus -= new RoutedEventHandler(dBTextBox_LostFocus);
            m_dBTextBoxes[2].LostFocus -= new RoutedEventHandler(dBTextBox_LostFocus);
            m_dBTextBoxes[3].LostFocus -= new RoutedEventHandler(dBTextBox_LostFocus);
            m_dBTextBoxes[4].LostFocus -= new RoutedEventHandler(dBTextBox_LostFocus);
            m_dBTextBoxes[5].LostFocus -= new RoutedEventHandler(dBTextBox_LostFocus);
            m_dBTextBoxes[6].LostFocus -= new RoutedEventHandler(dBTextBox_LostFocus);
            m_dBTextBoxes[7].LostFocus -= new RoutedEventHandler(dBTextBox_LostFocus);
            m_dBTextBoxes[0].LostFocus += new RoutedEventHandler(dBTextBox_LostFocus);
            m_dBTextBoxes[1].LostFocus += new RoutedEventHandler(dBTextBox_LostFocus);
            m_dBTextBoxes[2].LostFocus += new RoutedEventHandler(dBTextBox_LostFocus);
            m_dBTextBoxes[3].LostFocus += new RoutedEventHandler(dBTextBox_LostFocus);
            m_dBTextBoxes[4].LostFocus += new RoutedEventHandler(dBTextBox_LostFocus);
            m_dBTextBoxes[5].LostFocus += new RoutedEventHandler(dBTextBox_LostFocus);
            m_dBTextBoxes[6].LostFocus += new RoutedEventHandler(dBTextBox_LostFocus);
            m_dBTextBoxes[7].LostFocus += new RoutedEventHandler(dBTextBox_LostFocus);
            m_dBTextBoxes[0].PreviewTextInput -= new TextCompositionEventHandler(dBTextBoxes_PreviewTextInput);
            m_dBTextBoxes[1].PreviewTextInput -= new TextCompositionEventHandler(dBTextBoxes_PreviewTextInput);
            m_dBTextBoxes[2].PreviewTextInput -= new TextCompositionEventHandler(dBTextBoxes_PreviewTextInput);
            m_dBTextBoxes[3].PreviewTextInput -= new TextCompositionEventHandler(dBTextBoxes_PreviewTextInput);
            m_dBTextBoxes[4].PreviewTextInput -= new TextCompositionEventHandler(dBTextBoxes_PreviewTextInput);
            m_dBTextBoxes[5].PreviewTextInput -= new TextCompositionEventHandler(dBTextBoxes_PreviewTextInput);
            m_dBTextBoxes[6].PreviewTextInput -= new TextCompositionEventHandler(dBTextBoxes_PreviewTextInput);
            m_dBTextBoxes[7].PreviewTextInput -= new TextCompositionEventHandler(dBTextBoxes_PreviewTextInput);
            m_dBTextBoxes[0].PreviewTextInput += new TextCompositionEventHandler(dBTextBoxes_PreviewTextInput);
            m_dBTextBoxes[1].PreviewTextInput += new TextCompositionEventHandler(dBTextBoxes_PreviewTextInput);
            m_dBTextBoxes[2].PreviewTextInput += new TextCompositionEventHandler(dBTextBoxes_PreviewTextInput);
            m_dBTextBoxes[3].PreviewTextInput += new TextCompositionEventHandler(dBTextBoxes_PreviewTextInput);
            m_dBTextBoxes[4].PreviewTextInput += new TextCompositionEventHandler(dBTextBoxes_PreviewTextInput);
            m_dBTextBoxes[5].PreviewTextInput += new TextCompositionEventHandler(dBTextBoxes_PreviewTextInput);
            m_dBTextBoxes[6].PreviewTextInput += new TextCompositionEventHandler(dBTextBoxes_PreviewTextInput);
            m_dBTextBoxes[7].PreviewTextInput += new TextCompositionEventHandler(dBTextBoxes_PreviewTextInput);
            m_dBTextBoxes[0].KeyDown -= new KeyEventHandler(dBTextBox_KeyDown);
            m_dBTextBoxes[1].KeyDown -= new KeyEventHandler(dBTextBox_KeyDown);
            m_dBTextBoxes[2].KeyDown -= new KeyEventHandler(dBTextBox_KeyDown);
            m_dBTextBoxes[3].KeyDown -= new KeyEventHandler(dBTextBox_KeyDown);
            m_dBTextBoxes[4].KeyDown -= new KeyEventHandler(dBTextBox_KeyDown);
            m_dBTextBoxes[5].KeyDown -= new KeyEventHandler(dBTextBox_KeyDown);
            m_dBTextBoxes[6].KeyDown -= new KeyEventHandler(dBTextBox_KeyDown);
            m_dBTextBoxes[7].KeyDown -= new KeyEventHandler(dBTextBox_KeyDown);
            m_dBTextBoxes[0].KeyDown += new KeyEventHandler(dBTextBox_KeyDown);
            m_dBTextBoxes[1].KeyDown += new KeyEventHandler(dBTextBox_KeyDown);
            m_dBTextBoxes[2].KeyDown += new KeyEventHandler(dBTextBox_KeyDown);
            m_dBTextBoxes[3].KeyDown += new KeyEventHandler(dBTextBox_KeyDown);
            m_dBTextBoxes[4].KeyDown += new KeyEventHandler(dBTextBox_KeyDown);
            m_dBTextBoxes[5].KeyDown += new KeyEventHandler(dBTextBox_KeyDown);
            m_dBTextBoxes[6].KeyDown += new KeyEventHandler(dBTextBox_KeyDown);
            m_dBTextBoxes[7].KeyDown += new KeyEventHandler(dBTextBox_KeyDown);
            // The master box shares the GotFocus and PreviewTextInput handlers with the channel
            // boxes. It has its own LostFocus and KeyDown handlers because it uses the fixed index
            // -1 rather than a Tag.
            m_MasterdB.GotFocus -= new RoutedEventHandler(dBTextBox_GotFocus);
            m_MasterdB.GotFocus += new RoutedEventHandler(dBTextBox_GotFocus);
            m_MasterdB.LostFocus -= new RoutedEventHandler(MasterdB_LostFocus);
            m_MasterdB.LostFocus += new RoutedEventHandler(MasterdB_LostFocus);
            m_MasterdB.PreviewTextInput -= new TextCompositionEventHandler(dBTextBoxes_PreviewTextInput);
            m_MasterdB.PreviewTextInput += new TextCompositionEventHandler(dBTextBoxes_PreviewTextInput);
            m_MasterdB.KeyDown -= new KeyEventHandler(MasterdB_KeyDown);
            m_MasterdB.KeyDown += new KeyEventHandler(MasterdB_KeyDown);
            // Click fires only on user interaction, so when GetUIValue sets IsChecked
            // programmatically, no mute write is triggered.
            m_BtnMute.Click -= new RoutedEventHandler(BtnMute_Click);
            m_BtnMute.Click += new RoutedEventHandler(BtnMute_Click);
            m_LockControls[0].Click -= new RoutedEventHandler(LockControls0_Click);
            m_LockControls[0].Click += new RoutedEventHandler(LockControls0_Click);
            m_LockControls[1].Click -= new RoutedEventHandler(LockControls1_Click);
            m_LockControls[1].Click += new RoutedEventHandler(LockControls1_Click);
            m_LockControls[2].Click -= new RoutedEventHandler(LockControls2_Click);
            m_LockControls[2].Click += new RoutedEventHandler(LockControls2_Click);
            m_LockControls[3].Click -= new RoutedEventHandler(LockControls3_Click);
            m_LockControls[3].Click += new RoutedEventHandler(LockControls3_Click);
            // The dB limits are read once here and are not refreshed by GetUIValue. The KeyDown
            // range checks and error messages depend on them.
            object value = null;
            GlobalClass.GetPropertyValue(DevInfo, "GetMaxVol", null, ref value, typeof(float), (float)0, false);
            m_MaxVol = (float)value;
            GlobalClass.GetPropertyValue(DevInfo, "GetMinVol", null, ref value, typeof(float), (float)0, false);
            m_MinVol = (float)value;
            GlobalClass.GetPropertyValue(DevInfo, "GetVolStep", null, ref value, typeof(float), (float)0, false);
            m_VolStep = (float)value;
            // The base mapping runs after all of this page's wiring, and 0 is returned regardless
            // of the lookups above.
            base.EventHandlerMapping();
            return 0;
        }
    }
}

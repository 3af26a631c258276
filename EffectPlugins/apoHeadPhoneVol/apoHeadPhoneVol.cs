/*
 * Runs a headphone volume panel that ties a mute checkbox, a balance checkbox, two channel sliders
 * and two dB text boxes to endpoint properties read and written through GlobalClass.
 * EventHandlerMapping has to run first: it finds the named controls, attaches their handlers and
 * caches the dB limits. GetUIValue then fills the controls from the device, and UnloadUI detaches
 * handlers and drops the control references. Sliders use a 0–100 scale for the 0–1
 * "VolumeScalarControl" property, while the text boxes show and accept dB values from
 * "VolumeControl".
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace APO_CPL
{
    public class apoHeadPhoneVol : IAPOInterface
    {
        /// <summary>
        /// dB limits cached by EventHandlerMapping; dBTextBox_KeyDown rejects typed values outside
        /// them and quotes them in its error message.
        /// </summary>
        private Single m_MaxVol;
        private Single m_MinVol;
        private Single m_VolStep;

        private CheckBox           m_cBalance;
        private CheckBox           m_Mute;
        /// <summary>
        /// Index 0 is left and 1 is right; handlers index these arrays with the channel parsed from
        /// a control's Tag, so each Tag must be 0 or 1.
        /// </summary>
        private Slider[]           m_VolControls;
        private TextBox[]          m_dBTextBoxes;

        public apoHeadPhoneVol()
        {
            Name         = "HeadPhoneVolume";
            m_UIFileName = "apoHeadPhoneVol.xaml";
            m_DataFlow   = EDataFlow.eRender;
            m_JackType   = FormFactor.Headphone;

            m_VolControls = new Slider[2];
            m_dBTextBoxes = new TextBox[2];

            m_PropertySet = new Dictionary<int, ISkinUIElement.ProfilePropertySet>();
            m_PropertySet.Add(0, new ISkinUIElement.ProfilePropertySet("MuteControl",        "",       typeof(Int32),  (Int32) 0, "", null));
            // One entry per channel, with "0" and "1" as the Int32 channel argument.
            m_PropertySet.Add(1, new ISkinUIElement.ProfilePropertySet("VolumeControl",      "",       typeof(Single), 0.0f,      "0",typeof(Int32)));
            m_PropertySet.Add(2, new ISkinUIElement.ProfilePropertySet("VolumeControl",      "",       typeof(Single), 0.0f,      "1",typeof(Int32)));
            m_PropertySet.Add(3, new ISkinUIElement.ProfilePropertySet("",                   "Balance",typeof(Boolean), null, "", null));
        }

        public override void GetUIValue(Object arg1, Object arg2)
        {
            Object value = null;

            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "MuteControl", null, ref value, typeof(int), 0, false);
            // The device returns an int, so any nonzero value checks the box.
            m_Mute.IsChecked = Convert.ToBoolean(value, GlobalClass.NumberFormatBy_enUS.NumberFormat);

            for (int i = 0; i < 2; i++)
            {
                GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "VolumeScalarControl", new object[] { i }, ref value, typeof(float), 0.0f, false);
                // The slider is detached before its Value is set so that loading from the device
                // does not fire VolControls_ValueChanged and write back. Removing before adding
                // also keeps exactly one subscription, since this is where slider handlers get
                // attached.
                m_VolControls[i].ValueChanged -= VolControls_ValueChanged;
                // Scalar 0..1 maps to slider 0..100, e.g. 0.5 becomes 50.
                m_VolControls[i].Value         = (float) value * 100.0f;
                m_VolControls[i].ValueChanged += VolControls_ValueChanged;

                GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "VolumeControl", new object[] { i }, ref value, typeof(float), 0.0f, false);
                // The dB value is shown to one decimal, e.g. -12.34 shows as -12.3.
                m_dBTextBoxes[i].Text      = Math.Round((Single) value, 1).ToString();
            }

            // The tooltip names the action a click would take, so a checked box offers unmute.
            String ResKey = m_Mute.IsChecked == true ? "ml_HeadphoneVol_UnMute" : "ml_HeadphoneVol_Mute";
            m_Mute.ToolTip = (String) Application.Current.Resources[ResKey];

            ResKey = m_cBalance.IsChecked == true ? "ml_HeadphoneVol_UnBalance" : "ml_HeadphoneVol_Balance";
            m_cBalance.ToolTip = (String) Application.Current.Resources[ResKey];
        }

        public override void UnloadUI(Object sender, RoutedEventArgs e)
        {
            m_cBalance.Click                    -= cBalance_Click;
            m_dBTextBoxes[0].GotFocus           -= dBTextBox_GotFocus;
            m_dBTextBoxes[1].GotFocus           -= dBTextBox_GotFocus;
            m_dBTextBoxes[0].LostFocus          -= dBTextBox_LostFocus;
            m_dBTextBoxes[1].LostFocus          -= dBTextBox_LostFocus;
            m_dBTextBoxes[0].PreviewTextInput   -= dBTextBoxes_PreviewTextInput;
            m_dBTextBoxes[1].PreviewTextInput   -= dBTextBoxes_PreviewTextInput;
            m_dBTextBoxes[0].KeyDown            -= dBTextBox_KeyDown;
            m_dBTextBoxes[1].KeyDown            -= dBTextBox_KeyDown;

            // Nulling the references lets the UI tree be released; EventHandlerMapping must run
            // again before GetUIValue or any handler.
            m_VolControls[0] = null;
            m_VolControls[1] = null;
            m_dBTextBoxes[0] = null;
            m_dBTextBoxes[1] = null;
            m_Mute           = null;
            m_cBalance       = null;

            base.UnloadUI(sender, e);
        }

        /* Event Function
         * ------------------------------------------------------ */
        private void VolControls_ValueChanged(Object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider sender_slider = (Slider) sender;
            Int32  channel       = Convert.ToInt32(sender_slider.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            // Pairs channel 0 with 1 and 1 with 0.
            Int32  linked_channel = channel % 2 == 0 ? channel + 1 : channel - 1;

            GlobalClass.SetPropertyValue(EndpointObject.DevInfo, "VolumeScalarControl", Convert.ToSingle(sender_slider.Value / 100.0, GlobalClass.NumberFormatBy_enUS.NumberFormat), channel);
            if (m_cBalance.IsChecked == true)
            {
                m_VolControls[linked_channel].ValueChanged -= VolControls_ValueChanged;
                // With balance on, the other slider moves by the same delta, e.g. left 40→50 takes
                // right 30→40; WPF clamps the result to the slider's range, so the gap between
                // channels can shrink at the ends.
                m_VolControls[linked_channel].Value         += e.NewValue - e.OldValue;
                m_VolControls[linked_channel].ValueChanged += VolControls_ValueChanged;
                GlobalClass.SetPropertyValue(EndpointObject.DevInfo, "VolumeScalarControl", Convert.ToSingle(m_VolControls[linked_channel].Value / 100.0, GlobalClass.NumberFormatBy_enUS.NumberFormat), linked_channel);
            }

            ((MainWindow) GlobalClass.MainWindow).GetUIValue(null, null);
            // Re-reading refreshes both dB boxes so they follow the new scalar values.
            GetUIValue(null, null);
        }

        private void Mute_Click(Object sender, RoutedEventArgs e)
        {
            GlobalClass.SetPropertyValue(EndpointObject.DevInfo, "MuteControl", Convert.ToInt32(m_Mute.IsChecked, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
            String ResKey = m_Mute.IsChecked == true ? "ml_HeadphoneVol_UnMute" : "ml_HeadphoneVol_Mute";
            m_Mute.ToolTip = (String) Application.Current.Resources[ResKey];
            ((MainWindow) GlobalClass.MainWindow).GetUIValue(null, null);
        }

        private void cBalance_Click(Object sender, RoutedEventArgs e)
        {
            String ResKey = m_cBalance.IsChecked == true ? "ml_HeadphoneVol_UnBalance" : "ml_HeadphoneVol_Balance";
            m_cBalance.ToolTip = (String) Application.Current.Resources[ResKey];
        }

        public void dBTextBox_GotFocus(Object sender, RoutedEventArgs e)
        {
            TextBox TxtBox_Sender = (TextBox) sender;
            // The box is cleared so the user types a fresh value; LostFocus puts the device value
            // back if nothing is committed.
            TxtBox_Sender.Text = "";
        }

        public void dBTextBox_LostFocus(Object sender, RoutedEventArgs e)
        {
            TextBox TxtBox_Sender = (TextBox) sender;
            Int32   channel       = Convert.ToInt32(TxtBox_Sender.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            Object  value         = null;

            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "VolumeControl", new object[] { channel }, ref value, typeof(Single), 0.0f, false);
            // Restores the box from the device, discarding any uncommitted text.
            TxtBox_Sender.Text = Math.Round((Single) value, 1).ToString();
        }
        public void dBTextBox_KeyDown(Object sender, KeyEventArgs e)
        {
            DialogMessageBox dialogMessageBox;
            if (e.Key == Key.Enter)
            {
                Single  SetVol;
                Object  ReadBack  = null;
                TextBox TxtBox_Sender = (TextBox) sender;
                TxtBox_Sender.Text = TxtBox_Sender.Text.Trim();
                int channel        = Convert.ToInt32(TxtBox_Sender.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);

                // A lone "-" is treated as unfinished input when negative dB is allowed, so Enter
                // does nothing rather than showing the range error.
                if (TxtBox_Sender.Text.Length == 1 && TxtBox_Sender.Text[0] == '-' && m_MinVol < 0)
                    return;

                try
                {
                    SetVol = Convert.ToSingle(TxtBox_Sender.Text, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                    // Out-of-range values, parse failures (including empty text after GotFocus
                    // cleared the box) and a failed set all go to the catch, which shows the
                    // allowed range and restores the device value.
                    if (SetVol < m_MinVol || SetVol > m_MaxVol)
                        throw new Exception();

                    int setRes = GlobalClass.SetPropertyValue(EndpointObject.DevInfo, "VolumeControl", SetVol, channel);
                    if (setRes !=(int) Error.S_OK)
                        throw new Exception();

                    // Reads back the scalar the device derived from the new dB value so the slider
                    // matches it without firing another write.
                    GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "VolumeScalarControl", new object[] { channel }, ref ReadBack, typeof(Single), 0.0f, false);
                    m_VolControls[channel].ValueChanged -= VolControls_ValueChanged;
                    m_VolControls[channel].Value         = (float) ReadBack * 100.0f;
                    m_VolControls[channel].ValueChanged += VolControls_ValueChanged;
                }
                catch (Exception)
                {
                    dialogMessageBox = (DialogMessageBox) GlobalClass.DialogMessageBox;
                    dialogMessageBox.ShowMessageBox(MessageType.Error, String.Format((String) Application.Current.Resources["ml_HeadphoneVol_VoldB_Range_Error"], m_MinVol, m_MaxVol), ((MainWindow) GlobalClass.MainWindow).m_UI);
                    GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "VolumeControl", new object[] { channel }, ref ReadBack, typeof(Single), 0.0f, false);
                    // Unlike GetUIValue and LostFocus, this formats with en-US, so the decimal
                    // separator is always a period here.
                    TxtBox_Sender.Text = Math.Round((Single) ReadBack, 1).ToString(GlobalClass.NumberFormatBy_enUS.NumberFormat);
                }
            }
        }

        public void dBTextBoxes_PreviewTextInput(Object sender, TextCompositionEventArgs e)
        {
            TextBox Txt_BoxSender = (TextBox) sender;
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("^-?[0-9]*\\.?[0-9]*$");
            // Tests the text as it would look once the input replaces the selection, e.g. "-1"
            // plus "." gives "-1." and passes, while "1" plus "-" gives "1-" and is blocked. The
            // pattern also allows "", "-" and ".", so the Enter handler still has to check.
            String text_after = Txt_BoxSender.Text.Remove(Txt_BoxSender.SelectionStart, Txt_BoxSender.SelectionLength).Insert(Txt_BoxSender.SelectionStart, e.Text);
            if (!regex.IsMatch(text_after))
                e.Handled = true;
        }

        /// <summary>
        /// Looks up controls by their XAML names; a missing name leaves the field null, and the
        /// following += then throws.
        /// </summary>
        public override Int32 EventHandlerMapping()
        {
            /* Event Function
             * ------------------------------------------------------ */
            m_Mute                     = (CheckBox) m_UI.FindName("Mute");
            m_Mute.Click              += Mute_Click;

            m_cBalance                 = (CheckBox) m_UI.FindName("Balance");
            m_cBalance.Click          += cBalance_Click;

            m_VolControls[0]           = (Slider) m_UI.FindName("LeftChannel");
            m_VolControls[1]           = (Slider) m_UI.FindName("RightChannel");

            m_dBTextBoxes[0]           = (TextBox) m_UI.FindName("LdB");
            m_dBTextBoxes[1]           = (TextBox) m_UI.FindName("RdB");
            m_dBTextBoxes[0].GotFocus += dBTextBox_GotFocus;
            m_dBTextBoxes[1].GotFocus += dBTextBox_GotFocus;
            m_dBTextBoxes[0].LostFocus+= dBTextBox_LostFocus;
            m_dBTextBoxes[1].LostFocus+= dBTextBox_LostFocus;
            m_dBTextBoxes[0].PreviewTextInput += dBTextBoxes_PreviewTextInput;
            m_dBTextBoxes[1].PreviewTextInput += dBTextBoxes_PreviewTextInput;
            m_dBTextBoxes[0].KeyDown += dBTextBox_KeyDown;
            m_dBTextBoxes[1].KeyDown += dBTextBox_KeyDown;

            Object Value = null;
            // The limits are read once per mapping and are not refreshed by GetUIValue.
            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "GetMaxVol", null, ref Value, typeof(Single), 0.0f, false);
            m_MaxVol = (Single) Value;

            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "GetMinVol", null, ref Value, typeof(Single), 0.0f, false);
            m_MinVol = (Single) Value;

            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "GetVolStep", null, ref Value, typeof(Single), 0.0f, false);
            m_VolStep = (Single) Value;

            base.EventHandlerMapping();
            return 0;
        }
    }
}

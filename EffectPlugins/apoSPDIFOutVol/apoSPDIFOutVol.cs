/*
 * Connects a WPF panel to an S/PDIF render device's output volume. The panel has a mute checkbox,
 * a balance checkbox, a left and right slider, and a dB text box for each channel.
 * EventHandlerMapping must run before the other methods, because it fills the control fields they
 * use, wires their events and reads the volume range. GetUIValue copies the mute state, the
 * per-channel scalar and the per-channel dB from the device into the controls. Moving a slider
 * writes its scalar back to the device and then calls GetUIValue so the dB boxes show the level
 * the device reports.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace APO_CPL
{
    public partial class apoSPDIFOutVol : IAPOInterface
    {
        /// <summary>
        /// Volume range and step, read from the device once in EventHandlerMapping.
        /// </summary>
        private float m_MaxVol;
        private float m_MinVol;
        private float m_VolStep;

        /// <summary>
        /// Null until EventHandlerMapping finds the controls by name.
        /// </summary>
        private CheckBox m_cBalance;
        private CheckBox m_Mute;
        /// <summary>
        /// Index 0 is the left channel and 1 the right. The handlers treat each control's Tag as
        /// this index and as the channel number sent to the device.
        /// </summary>
        private Slider[] m_VolControls;
        private TextBox[] m_dBTextBoxes;

        public apoSPDIFOutVol()
        {
            // init name
            Name = "SPDIFOutVolume";

            m_UIFileName = "apoSPDIFOutVol.xaml";
            DevInfo.DataFlow = EDataFlow.eRender;
            DevInfo.JackType = FormFactor.SPDIF;

            m_VolControls = new Slider[2];
            m_dBTextBoxes = new TextBox[2];

            m_PropertySet = new Dictionary<int, ISkinUIElement.ProfilePropertySet>();
            m_PropertySet.Add(0, new ISkinUIElement.ProfilePropertySet("MuteControl", "", typeof(int), 0, "", null));
            m_PropertySet.Add(1, new ISkinUIElement.ProfilePropertySet("VolumeControl", "", typeof(float), 0f, "0", typeof(int)));
            m_PropertySet.Add(2, new ISkinUIElement.ProfilePropertySet("VolumeControl", "", typeof(float), 0f, "1", typeof(int)));
            m_PropertySet.Add(3, new ISkinUIElement.ProfilePropertySet("", "Balance", typeof(bool), null, "", null));
        }

        public override void GetUIValue(object arg1, object arg2)
        {
            // Mute
            object pv = null;
            GlobalClass.GetPropertyValue(DevInfo, "MuteControl", null, ref pv, typeof(Int32), 0, false);
            m_Mute.IsChecked = Convert.ToBoolean(pv, GlobalClass.NumberFormatBy_enUS.NumberFormat);

            for (int ch = 0; ch < 2; ch++)
            {
                // Get VolumeScalarControl
                GlobalClass.GetPropertyValue(DevInfo, "VolumeScalarControl", new object[] { ch }, ref pv, typeof(float), 0f, false);
                // The handler is detached while Value is set so that this programmatic change does
                // not write back to the device and call GetUIValue again, which would recurse.
                m_VolControls[ch].ValueChanged -= this.VolControls_ValueChanged;
                // The slider shows the scalar times 100, for example 0.75 becomes 75.
                // VolControls_ValueChanged divides by 100 to undo this.
                m_VolControls[ch].Value = (float)pv * 100;
                m_VolControls[ch].ValueChanged += this.VolControls_ValueChanged;

                // Get VolumeControl
                GlobalClass.GetPropertyValue(DevInfo, "VolumeControl", new object[] { ch }, ref pv, typeof(float), 0f, false);
                // The dB value is shown rounded to one decimal, for example -12.34 becomes -12.3.
                m_dBTextBoxes[ch].Text = Math.Round((float)pv, 1).ToString();
            }

            // Set the tooltip for the Mute button.
            String tooltipText = (m_Mute.IsChecked == true ? "ml_SPDIFOutVol_UnMute" : "ml_SPDIFOutVol_Mute");
            m_Mute.ToolTip = (String)Application.Current.Resources[tooltipText];

            tooltipText = (m_cBalance.IsChecked == true ? "ml_SPDIFOutVol_UnBalance" : "ml_SPDIFOutVol_Balance");
            m_cBalance.ToolTip = (String)Application.Current.Resources[tooltipText];
        }

        public override void UnloadUI(object sender, RoutedEventArgs e)
        {
            base.UnloadUI(sender, e);
        }

        private void VolControls_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider currSlider = (Slider)sender;
            int ch = Convert.ToInt32(currSlider.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            // Pairs each channel with its partner: 0 with 1, and 1 with 0.
            int otherChannel = ch % 2 == 0 ? ch + 1 : ch - 1;

            // Set VolumeScalarControl
            GlobalClass.SetPropertyValue(DevInfo, "VolumeScalarControl", Convert.ToSingle(currSlider.Value / 100, GlobalClass.NumberFormatBy_enUS.NumberFormat), new object[] { ch });

            // The balance function is checked.
            // Update another channel.
            if (m_cBalance.IsChecked == true)
            {
                m_VolControls[otherChannel].ValueChanged -= this.VolControls_ValueChanged;
                // Shifts the partner slider by the same amount, for example left 40→50 moves right
                // 30→40. The WPF slider keeps Value within its Minimum and Maximum, so the gap
                // between channels can shrink at the limits.
                m_VolControls[otherChannel].Value += (e.NewValue - e.OldValue);
                m_VolControls[otherChannel].ValueChanged += this.VolControls_ValueChanged;

                // Set VolumeScalarControl
                GlobalClass.SetPropertyValue(DevInfo, "VolumeScalarControl",
                    Convert.ToSingle(m_VolControls[otherChannel].Value / 100, GlobalClass.NumberFormatBy_enUS.NumberFormat), new object[] { otherChannel });
            }

            // Get the dB from hardware.
            GetUIValue(null, null);
        }

        private void Mute_Click(object sender, RoutedEventArgs e)
        {
            // The checked state becomes 1 and the unchecked state 0 when sent to the device.
            GlobalClass.SetPropertyValue(DevInfo, "MuteControl", Convert.ToInt32(m_Mute.IsChecked, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);

            // Change tootip your need
            String tooltipText = (m_Mute.IsChecked == true ? "ml_SPDIFOutVol_UnMute" : "ml_SPDIFOutVol_Mute");
            m_Mute.ToolTip = (String)Application.Current.Resources[tooltipText];
        }

        /// <summary>
        /// Only the tooltip changes here. The balance state is read from the checkbox each time a
        /// slider moves.
        /// </summary>
        private void cBalance_Click(object sender, RoutedEventArgs e)
        {
            // Change tootip your need
            String tooltipText = (m_cBalance.IsChecked == true ? "ml_SPDIFOutVol_UnBalance" : "ml_SPDIFOutVol_Balance");
            m_cBalance.ToolTip = (String)Application.Current.Resources[tooltipText];
        }


        public void dBTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox uielement = (TextBox)sender;
            
            // Clears the box on focus so the user starts typing a fresh value.
            uielement.Text = "";
        }

        public void dBTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox uielement = (TextBox)sender;
            // Any text left in the box is replaced by the device's current dB for this channel.
            int ch = Convert.ToInt32(uielement.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);

            object db = null;
            GlobalClass.GetPropertyValue(DevInfo, "VolumeControl", new object[] { ch }, ref db, typeof(float), 0f, false);
            uielement.Text = Math.Round((float)db, 1).ToString();
        }

        public void dBTextBoxes_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox uielement = (TextBox)sender;
            // Allows an optional leading minus, digits and at most one dot. Partial entries such
            // as "-", "-3." or ".5" pass, but "3-" and "1.2.3" do not.
            System.Text.RegularExpressions.Regex yourRegex = new System.Text.RegularExpressions.Regex(@"^-?[0-9]*\.?[0-9]*$");

            // PreviewTextInput fires before the box changes, so this builds the text as it would
            // be after the keystroke, with any selection replaced.
            String tmpSenderText = uielement.Text.Remove(uielement.SelectionStart, uielement.SelectionLength).Insert(uielement.SelectionStart, e.Text);

            if (!yourRegex.IsMatch(tmpSenderText))
            {
                // Marking the event handled discards the keystroke.
                e.Handled = true;
            }
        }

        public override int EventHandlerMapping()
        {
            m_Mute = (CheckBox)m_UI.FindName("Mute");
            // Removing the handler before adding it keeps one subscription if this method runs
            // more than once.
            m_Mute.Click -= this.Mute_Click;
            m_Mute.Click += this.Mute_Click;

            m_cBalance = (CheckBox)m_UI.FindName("Balance");
            m_cBalance.Click -= this.cBalance_Click;
            m_cBalance.Click += this.cBalance_Click;

            m_VolControls[0] = (Slider)m_UI.FindName("LeftChannel");
            m_VolControls[1] = (Slider)m_UI.FindName("RightChannel");

            m_dBTextBoxes[0] = (TextBox)m_UI.FindName("LdB");
            m_dBTextBoxes[1] = (TextBox)m_UI.FindName("RdB");

            m_dBTextBoxes[0].GotFocus -= this.dBTextBox_GotFocus;
            m_dBTextBoxes[1].GotFocus -= this.dBTextBox_GotFocus;
            m_dBTextBoxes[0].GotFocus += this.dBTextBox_GotFocus;
            m_dBTextBoxes[1].GotFocus += this.dBTextBox_GotFocus;
            m_dBTextBoxes[0].LostFocus -= this.dBTextBox_LostFocus;
            m_dBTextBoxes[1].LostFocus -= this.dBTextBox_LostFocus;
            m_dBTextBoxes[0].LostFocus += this.dBTextBox_LostFocus;
            m_dBTextBoxes[1].LostFocus += this.dBTextBox_LostFocus;
            m_dBTextBoxes[0].PreviewTextInput -= this.dBTextBoxes_PreviewTextInput;
            m_dBTextBoxes[1].PreviewTextInput -= this.dBTextBoxes_PreviewTextInput;
            m_dBTextBoxes[0].PreviewTextInput += this.dBTextBoxes_PreviewTextInput;
            m_dBTextBoxes[1].PreviewTextInput += this.dBTextBoxes_PreviewTextInput;
            m_dBTextBoxes[0].KeyDown -= this.dBTextBox_KeyDown;
            m_dBTextBoxes[1].KeyDown -= this.dBTextBox_KeyDown;
            m_dBTextBoxes[0].KeyDown += this.dBTextBox_KeyDown;
            m_dBTextBoxes[1].KeyDown += this.dBTextBox_KeyDown;

            object pv = null;
            // pv is reused, and each call overwrites it before the cast.
            GlobalClass.GetPropertyValue(DevInfo, "GetMaxVol", null, ref pv, typeof(float), 0f, false);
            m_MaxVol = (float)pv;
            GlobalClass.GetPropertyValue(DevInfo, "GetMinVol", null, ref pv, typeof(float), 0f, false);
            m_MinVol = (float)pv;
            GlobalClass.GetPropertyValue(DevInfo, "GetVolStep", null, ref pv, typeof(float), 0f, false);
            m_VolStep = (float)pv;

            // The base mapping runs after this class's controls and handlers are in place.
            base.EventHandlerMapping();
            return 0;
        }
    }
}

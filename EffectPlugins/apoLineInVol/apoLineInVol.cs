/*
 * Drives a WPF panel for a line-in capture jack's volume: two channel sliders, dB text boxes, mute
 * and balance checkboxes for the jack, plus a matching set for the audio adapter.
 * EventHandlerMapping must run first, binding controls by name, wiring handlers and reading volume
 * ranges, with NaN defaults so adapters lacking volume get disabled controls. GetUIValue then
 * loads device values with slider handlers detached. Slider handlers write each move to the device
 * and, under balance, shift the paired channel by the same delta, while dB boxes filter keystrokes
 * and revert to device values on losing focus.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace APO_CPL
{
    public partial class apoLineInVol : IAPOInterface
    {
        /// <summary>
        /// Index 0 is bound to LeftChannel and 1 to RightChannel in EventHandlerMapping; each
        /// slider holds the jack's volume scalar times 100.
        /// </summary>
        private Slider[] m_VolControls;
        /// <summary>
        /// Adapter sliders (AALeft, AARight); positions come from GetVolumeScalarByDecibel with
        /// m_AAMinGain and m_AAMaxGain, and go back to dB through GetDecibelByVolumeScalar.
        /// </summary>
        private Slider[] m_AAVolControls;
        private CheckBox m_cBalance;    // Form Setting cBalance
        private CheckBox m_Mute;        // Form Setting Mute
        /// <summary>
        /// dB readouts for the jack, indexed like m_VolControls; each box's Tag supplies the
        /// channel number used by the focus handlers.
        /// </summary>
        private TextBox[] m_dBTextBoxes;
        private TextBox[] m_AAdBTextBoxes;
        private float m_AAMaxVol;      // Audio Adapter MaxVolume
        private float m_AAMinVol;      // Audio Adapter MinVolume
        /// <summary>
        /// Stays NaN when the GetAAVolStep read falls back to its default, and that NaN is the flag
        /// checked before any adapter volume work.
        /// </summary>
        private float m_AAVolStep;     // Audio Adapter VolumeStep
        private CheckBox m_AAMute;     // Audio Adapter AAMute
        private CheckBox m_cAABalance; // Audio Adapter AABalance
        private float m_MaxVol;        // Jack MaxVolume
        private float m_MinVol;        // Jack MinVolume
        private float m_VolStep;       // Jack VolumeStep
        /// <summary>
        /// Amplitude bounds computed as 10^(dB/20) from m_AAMaxVol and m_AAMinVol; set only when
        /// m_AAVolStep is not NaN.
        /// </summary>
        private float m_AAMaxGain;     // Audio Adapter MaxGain
        private float m_AAMinGain;     // Audio Adapter MinGain

        public apoLineInVol()
        {
            Name = "LineInVolume";
            m_UIFileName = "apoLineInVol.xaml";

            DevInfo.DataFlow = EDataFlow.eCapture;
            DevInfo.JackType = FormFactor.Line;

            m_VolControls = new Slider[2];
            m_AAVolControls = new Slider[2];
            m_dBTextBoxes = new TextBox[2];
            m_AAdBTextBoxes = new TextBox[2];
            // Indices 0 to 7 map profile slots to device properties; volume entries carry the
            // channel as "0" or "1", and the two bool entries use the same names as the Balance
            // and AABalance checkboxes bound in EventHandlerMapping.
            m_PropertySet = new Dictionary<int, ProfilePropertySet>()
            {
                {0, new ProfilePropertySet("MuteControl", "", typeof(int), 0, "")},
                {1, new ProfilePropertySet("AAMuteControl", "", typeof(int), 0, "")},
                {2, new ProfilePropertySet("VolumeControl", "", typeof(float), 0f, "0", typeof(int))},
                {3, new ProfilePropertySet("VolumeControl", "", typeof(float), 0f, "1", typeof(int))},
                {4, new ProfilePropertySet("AAVolumeControl", "", typeof(float), 0f, "0", typeof(int))},
                {5, new ProfilePropertySet("AAVolumeControl", "", typeof(float), 0f, "1", typeof(int))},
                {6, new ProfilePropertySet("", "Balance", typeof(bool))},
                {7, new ProfilePropertySet("", "AABalance", typeof(bool))}
            };
        }

        /// <summary>
        /// Refreshes every control from the device; needs the control arrays and adapter gain
        /// bounds filled by EventHandlerMapping first.
        /// </summary>
        public override void GetUIValue(Object arg1, Object arg2)
        {

            Object value = null;
            int i = 0;

            //  Jack Info  ---------------------------------
            while (i < 2)
            {
                //  用來讀取音量大小，VolumeControl用來讀取dB
                GlobalClass.GetPropertyValue(DevInfo, "VolumeScalarControl", new object[] { i }, ref value, typeof(float), 0f);
                // The handler is detached while the slider is set so loading a value does not fire
                // VolControls_ValueChanged and write it back or move the paired channel under
                // balance. A device scalar of 0.5 becomes slider value 50.
                m_VolControls[i].ValueChanged -= VolControls_ValueChanged;
                m_VolControls[i].Value = (float)value * 100;
                m_VolControls[i].ValueChanged += VolControls_ValueChanged;

                // The dB text is read separately from VolumeControl, not derived from the scalar,
                // and rounded to one decimal, so -6.02 shows as -6.
                GlobalClass.GetPropertyValue(DevInfo, "VolumeControl", new object[] { i }, ref value, typeof(float), 0f);
                m_dBTextBoxes[i].Text = Math.Round((float)value, 1).ToString();
                i++;
            }

            GlobalClass.GetPropertyValue(DevInfo, "MuteControl", null, ref value, typeof(int), 0);
            // Any nonzero mute value reads as checked.
            m_Mute.IsChecked = Convert.ToBoolean(value, GlobalClass.NumberFormatBy_enUS.NumberFormat);


            //  AA Info  ---------------------------------
            GlobalClass.GetPropertyValue(DevInfo, "AAMuteControl", null, ref value, typeof(int), 0);
            m_AAMute.IsChecked = Convert.ToBoolean(value, GlobalClass.NumberFormatBy_enUS.NumberFormat);

            // Single.Equals treats NaN as equal to NaN, unlike ==, so this skips adapter volumes
            // while m_AAVolStep holds its NaN default.
            if (!m_AAVolStep.Equals(float.NaN))
            {
                i = 0;
                while (i < 2)
                {
                    GlobalClass.GetPropertyValue(DevInfo, "AAVolumeControl", new object[] { i }, ref value, typeof(float), 0f);
                    m_AAdBTextBoxes[i].Text = Math.Round((float)value, 1).ToString();
                    m_AAVolControls[i].ValueChanged -= AAVolControls_ValueChanged;
                    // The slider position is computed from the dB value and the gain bounds, again
                    // with the handler detached so the load is not written back.
                    m_AAVolControls[i].Value = GlobalClass.GetVolumeScalarByDecibel(m_AAMinGain, m_AAMaxGain, (float)value);
                    m_AAVolControls[i].ValueChanged += AAVolControls_ValueChanged;
                    i++;
                }
            }


            //  ToolTip
            string str;
            // Tooltips name the action a click would take: a checked mute box shows the unmute
            // text, an unchecked one the mute text.
            str = m_Mute.IsChecked == true ? "ml_LineInVol_UnMute" : "ml_LineInVol_Mute";
            m_Mute.ToolTip = (string)Application.Current.Resources[str];
            
            str = m_AAMute.IsChecked == true ? "ml_LineInVol_UnMute" : "ml_LineInVol_Mute";
            m_AAMute.ToolTip = (string)Application.Current.Resources[str];

            // Balance checkboxes are not set here; their tooltips follow whatever state they
            // already hold.
            str = m_cBalance.IsChecked == true ? "ml_LineInVol_UnBalance" : "ml_LineInVol_Balance";
            m_cBalance.ToolTip = (string)Application.Current.Resources[str];

            str = m_cAABalance.IsChecked == true ? "ml_LineInVol_UnBalance" : "ml_LineInVol_Balance";
            m_cAABalance.ToolTip = (string)Application.Current.Resources[str];
        }

        //  Do what you want to do before unload UI
        public override void UnloadUI(Object sender, RoutedEventArgs e)
        {
            base.UnloadUI(sender, e);
        }

        /// <summary>
        /// Writes a jack slider move to the device and, with balance on, carries the same move to
        /// the other channel.
        /// </summary>
        private void VolControls_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

            Slider volSlider = (Slider)sender;
            int channel = Convert.ToInt32(volSlider.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            // Channels pair by parity: 0 pairs with 1 and 1 with 0.
            int pairChannel = (channel % 2 == 0) ? channel + 1 : channel - 1;
            Object value = null;

            // The slider value divided by 100 gives the scalar, e.g. 75 becomes 0.75.
            GlobalClass.SetPropertyValue(DevInfo, "VolumeScalarControl",
                Convert.ToSingle(volSlider.Value / 100, GlobalClass.NumberFormatBy_enUS.NumberFormat), new object[] { channel });
            if (m_cBalance.IsChecked == true)
            {                
                m_VolControls[pairChannel].ValueChanged -= VolControls_ValueChanged;
                // The partner moves by the same delta, not to the same value, so an offset between
                // channels is kept: left 40 to 55 moves right 30 to 45. WPF coerces Value into the
                // slider's range, so near an end the partner can move less. Detaching first stops
                // the partner's change from re-entering this handler.
                m_VolControls[pairChannel].Value += (e.NewValue - e.OldValue);
                m_VolControls[pairChannel].ValueChanged += VolControls_ValueChanged;
                GlobalClass.SetPropertyValue(DevInfo, "VolumeScalarControl",
                    Convert.ToSingle(m_VolControls[pairChannel].Value / 100, GlobalClass.NumberFormatBy_enUS.NumberFormat), new object[] { pairChannel });
                // dB comes back from the device after the scalar is set, so the readout shows what
                // the device reports.
                GlobalClass.GetPropertyValue(DevInfo, "VolumeControl", new object[] { pairChannel }, ref value, typeof(float), 0f);
                m_dBTextBoxes[pairChannel].Text = Math.Round((float)value, 1).ToString();
            }

            GlobalClass.GetPropertyValue(DevInfo, "VolumeControl", new object[] { channel }, ref value, typeof(float), 0f);
            m_dBTextBoxes[channel].Text = Math.Round((float)value, 1).ToString();
        }

        /// <summary>
        /// Adapter counterpart of VolControls_ValueChanged; here the dB value is computed locally
        /// and shown without reading it back from the device.
        /// </summary>
        private void AAVolControls_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

            Slider volSlider = (Slider)sender;
            int channel = Convert.ToInt32(volSlider.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            int pairChannel = (channel % 2 == 0) ? channel + 1 : channel - 1;

            // Reads the slider through the Tag channel, so each adapter slider's Tag must match
            // its array slot from EventHandlerMapping.
            float value = GlobalClass.GetDecibelByVolumeScalar(m_AAMinGain, m_AAMaxGain, (float)m_AAVolControls[channel].Value);
            m_AAdBTextBoxes[channel].Text = Math.Round(value, 1).ToString();
            GlobalClass.SetPropertyValue(DevInfo, "AAVolumeControl", value, new object[] { channel });

            if (m_cAABalance.IsChecked == true)
            {
                m_AAVolControls[pairChannel].ValueChanged -= AAVolControls_ValueChanged;
                m_AAVolControls[pairChannel].Value += (e.NewValue - e.OldValue);
                m_AAVolControls[pairChannel].ValueChanged += AAVolControls_ValueChanged;

                value = GlobalClass.GetDecibelByVolumeScalar(m_AAMinGain, m_AAMaxGain, (float)m_AAVolControls[pairChannel].Value);
                GlobalClass.SetPropertyValue(DevInfo, "AAVolumeControl", value, new object[] { pairChannel });
                m_AAdBTextBoxes[pairChannel].Text = Math.Round(value, 1).ToString();
            }
        }

        /// <summary>
        /// Clears the box on focus so a new dB value can be typed; wired to both jack and adapter
        /// boxes.
        /// </summary>
        public void dBTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox textbox = (TextBox)sender;
            textbox.Text = "";
        }

        /// <summary>
        /// Restores the text from the device's current jack dB, so whatever is left typed in the
        /// box is replaced by the stored value once focus leaves.
        /// </summary>
        public void dBTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textbox = (TextBox)sender;
            int channel = Convert.ToInt32(textbox.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            Object value = null;

            GlobalClass.GetPropertyValue(DevInfo, "VolumeControl", new object[] { channel }, ref value, typeof(float), 0f);
            textbox.Text = Math.Round((float)value, 1).ToString();            
        }

        /// <summary>
        /// Same revert for adapter boxes, reading AAVolumeControl for the box's Tag channel.
        /// </summary>
        public void AAdBTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textbox = (TextBox)sender;
            int channel = Convert.ToInt32(textbox.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            Object value = null;
            GlobalClass.GetPropertyValue(DevInfo, "AAVolumeControl", new object[] { channel }, ref value, typeof(float), 0f);
            textbox.Text = Math.Round((float)value, 1).ToString();
        }

        /// <summary>
        /// Rejects a keystroke unless the text it would produce still matches an optional minus,
        /// digits, an optional point and digits.
        /// </summary>
        public void dBTextBoxes_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox textbox = (TextBox)sender;
            Regex regex = new Regex("^-?[0-9]*\\.?[0-9]*$");
            // Builds the would-be text by removing the selection and inserting the typed text at
            // the caret: with "-12" fully selected, typing "5" yields "5". Partial forms like "-"
            // or "." and the empty string pass, so a value can be typed one character at a time.
            string StrValue = textbox.Text.Remove(textbox.SelectionStart, textbox.SelectionLength).Insert(textbox.SelectionStart, e.Text);

            if (!regex.IsMatch(StrValue))
            {
                // Marking the event handled stops the character from being inserted.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Must run before GetUIValue: it binds the control fields by name from m_UI, attaches
        /// handlers, and reads the ranges the adapter sliders depend on.
        /// </summary>
        public override int EventHandlerMapping()
        {

            //  binding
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

            //  Event handler
            m_dBTextBoxes[0].GotFocus -= dBTextBox_GotFocus;
            m_dBTextBoxes[1].GotFocus -= dBTextBox_GotFocus;
            m_AAdBTextBoxes[0].GotFocus -= dBTextBox_GotFocus;
            m_AAdBTextBoxes[1].GotFocus -= dBTextBox_GotFocus;
            m_dBTextBoxes[0].GotFocus += dBTextBox_GotFocus;
            m_dBTextBoxes[1].GotFocus += dBTextBox_GotFocus;
            m_AAdBTextBoxes[0].GotFocus += dBTextBox_GotFocus;
            m_AAdBTextBoxes[1].GotFocus += dBTextBox_GotFocus;

            m_dBTextBoxes[0].LostFocus -= dBTextBox_LostFocus;
            m_dBTextBoxes[1].LostFocus -= dBTextBox_LostFocus;
            m_dBTextBoxes[0].LostFocus += dBTextBox_LostFocus;
            m_dBTextBoxes[1].LostFocus += dBTextBox_LostFocus;

            m_dBTextBoxes[0].PreviewTextInput -= dBTextBoxes_PreviewTextInput;
            m_dBTextBoxes[0].PreviewTextInput += dBTextBoxes_PreviewTextInput;
            m_dBTextBoxes[1].PreviewTextInput -= dBTextBoxes_PreviewTextInput;
            m_dBTextBoxes[1].PreviewTextInput += dBTextBoxes_PreviewTextInput;
            m_AAdBTextBoxes[0].PreviewTextInput -= dBTextBoxes_PreviewTextInput;
            m_AAdBTextBoxes[1].PreviewTextInput -= dBTextBoxes_PreviewTextInput;
            m_AAdBTextBoxes[0].PreviewTextInput += dBTextBoxes_PreviewTextInput;
            m_AAdBTextBoxes[1].PreviewTextInput += dBTextBoxes_PreviewTextInput;

            m_dBTextBoxes[0].KeyDown -= dBTextBox_KeyDown;
            m_dBTextBoxes[1].KeyDown -= dBTextBox_KeyDown;
            m_dBTextBoxes[0].KeyDown += dBTextBox_KeyDown;
            m_dBTextBoxes[1].KeyDown += dBTextBox_KeyDown;
            m_AAdBTextBoxes[0].LostFocus -= AAdBTextBox_LostFocus;
            m_AAdBTextBoxes[1].LostFocus -= AAdBTextBox_LostFocus;
            m_AAdBTextBoxes[0].LostFocus += AAdBTextBox_LostFocus;
            m_AAdBTextBoxes[1].LostFocus += AAdBTextBox_LostFocus;
            m_AAdBTextBoxes[0].KeyDown -= AAdBTextBox_KeyDown;
            m_AAdBTextBoxes[1].KeyDown -= AAdBTextBox_KeyDown;
            m_AAdBTextBoxes[0].KeyDown += AAdBTextBox_KeyDown;
            m_AAdBTextBoxes[1].KeyDown += AAdBTextBox_KeyDown;

            m_Mute.Click -= Mute_Click;
            m_Mute.Click += Mute_Click;
            m_AAMute.Click -= AAMute_Click;
            m_AAMute.Click += AAMute_Click;
            m_cBalance.Click -= cBalance_Click;
            m_cBalance.Click += cBalance_Click;
            m_cAABalance.Click -= AAcBalance_Click;
            m_cAABalance.Click += AAcBalance_Click;


            // Jack range and step are stored; the adapter reads default to NaN so a device without
            // adapter volume leaves m_AAVolStep as NaN.
            Object value = null;
            GlobalClass.GetPropertyValue(DevInfo, "GetMaxVol", null, ref value, typeof(float), 0f);
            m_MaxVol = (float)value;
            GlobalClass.GetPropertyValue(DevInfo, "GetMinVol", null, ref value, typeof(float), 0f);
            m_MinVol = (float)value;
            GlobalClass.GetPropertyValue(DevInfo, "GetVolStep", null, ref value, typeof(float), 0f);
            m_VolStep = (float)value;
            GlobalClass.GetPropertyValue(DevInfo, "GetAAMaxVol", null, ref value, typeof(float), float.NaN);
            m_AAMaxVol = (float)value;
            GlobalClass.GetPropertyValue(DevInfo, "GetAAMinVol", null, ref value, typeof(float), float.NaN);
            m_AAMinVol = (float)value;
            GlobalClass.GetPropertyValue(DevInfo, "GetAAVolStep", null, ref value, typeof(float), float.NaN);
            m_AAVolStep = (float)value;

            // Adapter sliders and balance are enabled only when a step was read. The dB bounds
            // become gains by 10^(dB/20): -20 dB gives 0.1, 0 dB gives 1.
            if (!m_AAVolStep.Equals(float.NaN))
            {
                m_AAVolControls[0].IsEnabled = true;
                m_AAVolControls[1].IsEnabled = true;
                m_cAABalance.IsEnabled = true;
                m_AAMinGain = (float)Math.Pow(10, m_AAMinVol / 20);
                m_AAMaxGain = (float)Math.Pow(10, m_AAMaxVol / 20);
            }
            else
            {
                m_AAVolControls[0].IsEnabled = false;
                m_AAVolControls[1].IsEnabled = false;
                m_cAABalance.IsEnabled = false;
            }

            // The base mapping runs after the fields are bound and the ranges stored.
            base.EventHandlerMapping();
            return 0;
        }

        private void Mute_Click(object sender, RoutedEventArgs e)
        {
            // A checked box writes 1 and an unchecked one 0; a null IsChecked also converts to 0.
            GlobalClass.SetPropertyValue(DevInfo, "MuteControl", Convert.ToInt32(m_Mute.IsChecked, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);

            //  ToolTip
            string str;
            str = m_Mute.IsChecked == true ? "ml_LineInVol_UnMute" : "ml_LineInVol_Mute";
            m_Mute.ToolTip = (string)Application.Current.Resources[str];
        }

        private void AAMute_Click(object sender, RoutedEventArgs e)
        {
            // Same mapping for the adapter mute: checked writes 1, otherwise 0.
            GlobalClass.SetPropertyValue(DevInfo, "AAMuteControl", Convert.ToInt32(m_AAMute.IsChecked, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);

            //  ToolTip
            string str;
            str = m_AAMute.IsChecked == true ? "ml_LineInVol_UnMute" : "ml_LineInVol_Mute";
            m_AAMute.ToolTip = (string)Application.Current.Resources[str];
        }

        /// <summary>
        /// Only the tooltip changes; the balance state itself is read from the checkbox each time a
        /// jack slider moves.
        /// </summary>
        private void cBalance_Click(object sender, RoutedEventArgs e)
        {
            //  ToolTip
            string str;
            str = m_cBalance.IsChecked == true ? "ml_LineInVol_UnBalance" : "ml_LineInVol_Balance";
            m_cBalance.ToolTip = (string)Application.Current.Resources[str];
        }

        /// <summary>
        /// Tooltip only; AAVolControls_ValueChanged reads this checkbox directly on every adapter
        /// slider move.
        /// </summary>
        private void AAcBalance_Click(object sender, RoutedEventArgs e)
        {
            //  ToolTip
            string str;
            str = m_cAABalance.IsChecked == true ? "ml_LineInVol_UnBalance" : "ml_LineInVol_Balance";
            m_cAABalance.ToolTip = (string)Application.Current.Resources[str];
        }
    }
}

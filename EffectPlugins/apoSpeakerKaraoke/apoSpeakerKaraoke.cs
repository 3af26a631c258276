/*
 * Binds a speaker karaoke panel (two enable check boxes, two level sliders with text readouts, a
 * reset button and a logo image) to four stored device properties for render speakers. The
 * constructor declares those properties and their defaults. EventHandlerMapping looks up the named
 * controls in m_UI and wires their handlers. GetUIValue then copies stored values into the
 * controls. User actions flow back through the handlers to GlobalClass.SetPropertyValue.
 * EventHandlerMapping must run before GetUIValue, because the control fields stay null until it
 * does.
 */
using System;

namespace APO_CPL
{
    public class apoSpeakerKaraoke : IAPOInterface
    {
        private System.Windows.Controls.Button m_BtnReset;
        private System.Windows.Controls.CheckBox m_BtnEnableKeyShifting;
        private System.Windows.Controls.CheckBox m_BtnEnableVocalCanellation;
        private System.Windows.Controls.Slider m_KeyShifting;
        private System.Windows.Controls.Slider m_VocalCanellation;
        private System.Windows.Controls.TextBox m_KeyShiftValue;
        private System.Windows.Controls.TextBox m_VocalCancelValue;
        private System.Windows.Controls.Image m_XearLogoBW;

        public apoSpeakerKaraoke()
        {
            this.Name = "SpeakerKaraoke";
            this.m_UIFileName = "apoSpeakerKaraoke.xaml";

            DevInfo.DataFlow = EDataFlow.eRender;
            DevInfo.JackType = FormFactor.Speakers;

            m_PropertySet = new System.Collections.Generic.Dictionary<int, ProfilePropertySet>();
            // The enable flags default to 0 (off), the key shift level to int 0, and the vocal
            // cancel level to uint 50. GetUIValue passes the same fallbacks and BtnReset_Click
            // writes the same values, so keep all three places in sync.
            m_PropertySet.Add(0, new ProfilePropertySet("Enable_KEYSHIFT_GFX", "", typeof(uint), (uint)0, "", null));
            m_PropertySet.Add(1, new ProfilePropertySet("Enable_VOCALCANCEL_GFX", "", typeof(uint), (uint)0, "", null));
            m_PropertySet.Add(2, new ProfilePropertySet("KEYSHIFT_LEVEL", "", typeof(int), (int)0, "", null));
            m_PropertySet.Add(3, new ProfilePropertySet("VOCALCANCEL_LEVEL", "", typeof(uint), (uint)50, "", null));

            this.EnablePropertyName = new string[2, 2]
            {
				{ "Enable_KEYSHIFT_GFX", "EffectStatus_KS" },
                { "Enable_VOCALCANCEL_GFX", "EffectStatus_VC" }
            };
        }

        public override void GetUIValue(object arg1, object arg2)
        {
            // One box is reused as the ref target for all four reads. Each unboxing cast below
            // needs the type passed to that read, because unboxing a uint as int throws
            // InvalidCastException.
            object value = new object();
            GlobalClass.GetPropertyValue(DevInfo, "KEYSHIFT_LEVEL", null, ref value, typeof(int), (int)0);
            // The handler is detached while Value is assigned, so loading the stored level does
            // not raise KeyShifting_ValueChanged and write the same value straight back.
            m_KeyShifting.ValueChanged -= new System.Windows.RoutedPropertyChangedEventHandler<double>(KeyShifting_ValueChanged);
            m_KeyShifting.Value = (int)value;
            m_KeyShifting.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(KeyShifting_ValueChanged);
            // The readout is taken from the slider rather than the raw value, so if the slider
            // coerces the number into its Minimum and Maximum, the text shows the coerced value.
            m_KeyShiftValue.Text = this.m_KeyShifting.Value.ToString();

            GlobalClass.GetPropertyValue(DevInfo, "VOCALCANCEL_LEVEL", null, ref value, typeof(uint), (uint)50);
            m_VocalCanellation.ValueChanged -= new System.Windows.RoutedPropertyChangedEventHandler<double>(VocalCanellation_ValueChanged);
            m_VocalCanellation.Value = (uint)value;
            m_VocalCanellation.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(VocalCanellation_ValueChanged);
            m_VocalCancelValue.Text = this.m_VocalCanellation.Value.ToString();

            GlobalClass.GetPropertyValue(DevInfo, "Enable_KEYSHIFT_GFX", null, ref value, typeof(uint), (uint)0);
            // Any nonzero stored flag checks the box, and 0 clears it.
            m_BtnEnableKeyShifting.IsChecked = Convert.ToBoolean(value, GlobalClass.NumberFormatBy_enUS.NumberFormat);

            GlobalClass.GetPropertyValue(DevInfo, "Enable_VOCALCANCEL_GFX", null, ref value, typeof(uint), (uint)0);
            m_BtnEnableVocalCanellation.IsChecked = Convert.ToBoolean(value, GlobalClass.NumberFormatBy_enUS.NumberFormat);
			
            // The logo is enabled when either effect is on. The click handlers do not change it,
            // so it reflects the flags as of the last GetUIValue call.
            if (((m_BtnEnableKeyShifting.IsChecked == true) || (m_BtnEnableVocalCanellation.IsChecked == true)))
            {
                m_XearLogoBW.IsEnabled = true;
            }
            else
            {
                m_XearLogoBW.IsEnabled = false;
            }
        }

        public override void UnloadUI(Object sender, System.Windows.RoutedEventArgs e)
        {
            base.UnloadUI(sender, e);
        }

        /// <summary>
        /// FindName returns null for a missing name, and then the first handler line below throws.
        /// An element of another type throws InvalidCastException at the cast. The method returns 0
        /// whatever the base call does.
        /// </summary>
        public override int EventHandlerMapping()
        {
            //map element name with UI element
            m_BtnReset = ((System.Windows.Controls.Button)m_UI.FindName("BtnReset"));
			m_BtnEnableKeyShifting = ((System.Windows.Controls.CheckBox)m_UI.FindName("BtnEnableKeyShifting"));
			m_BtnEnableVocalCanellation = ((System.Windows.Controls.CheckBox)m_UI.FindName("BtnEnableVocalCanellation"));
			m_KeyShifting = ((System.Windows.Controls.Slider)m_UI.FindName("KeyShifting"));
			m_VocalCanellation = ((System.Windows.Controls.Slider)m_UI.FindName("VocalCanellation"));
            m_KeyShiftValue = ((System.Windows.Controls.TextBox)m_UI.FindName("KeyShiftValue"));
            m_VocalCancelValue = ((System.Windows.Controls.TextBox)m_UI.FindName("VocalCancelValue"));
            m_XearLogoBW = ((System.Windows.Controls.Image)m_UI.FindName("XearLogoBW"));

            // register event handler
            m_BtnReset.Click -= new System.Windows.RoutedEventHandler(BtnReset_Click);
            // Each handler is removed before it is added. Removing an unsubscribed delegate does
            // nothing, so repeated calls to this method still leave exactly one subscription per
            // event.
            m_BtnReset.Click += new System.Windows.RoutedEventHandler(BtnReset_Click);
            m_BtnEnableKeyShifting.Click -= new System.Windows.RoutedEventHandler(BtnEnableKeyShifting_Click);
            m_BtnEnableKeyShifting.Click += new System.Windows.RoutedEventHandler(BtnEnableKeyShifting_Click);
            m_BtnEnableVocalCanellation.Click -= new System.Windows.RoutedEventHandler(BtnEnableVocalCanellation_Click);
            m_BtnEnableVocalCanellation.Click += new System.Windows.RoutedEventHandler(BtnEnableVocalCanellation_Click);
            m_KeyShifting.ValueChanged -= new System.Windows.RoutedPropertyChangedEventHandler<double>(KeyShifting_ValueChanged);
            m_KeyShifting.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(KeyShifting_ValueChanged);
            m_VocalCanellation.ValueChanged -= new System.Windows.RoutedPropertyChangedEventHandler<double>(VocalCanellation_ValueChanged);
            m_VocalCanellation.ValueChanged += new System.Windows.RoutedPropertyChangedEventHandler<double>(VocalCanellation_ValueChanged);

            base.EventHandlerMapping();
            return 0;
        }

        void KeyShifting_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            // Convert.ToInt32 rounds a double to the nearest integer with ties to even, so 2.5
            // becomes 2 and 3.5 becomes 4. The Math.Round on the next line therefore never changes
            // the shown number.
            int tmpValue = Convert.ToInt32(e.NewValue, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            this.m_KeyShiftValue.Text = Math.Round((float)tmpValue, 0).ToString();
            GlobalClass.SetPropertyValue(DevInfo, "KEYSHIFT_LEVEL", tmpValue, null);
        }

        void VocalCanellation_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            // Rounding works as in the key shift handler, but a value below -0.5 cannot fit a uint
            // and makes Convert.ToUInt32 throw OverflowException.
            uint tmpValue = Convert.ToUInt32(e.NewValue, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            this.m_VocalCancelValue.Text = Math.Round((float)tmpValue, 0).ToString();
            GlobalClass.SetPropertyValue(DevInfo, "VOCALCANCEL_LEVEL", tmpValue, null);
        }

        /// <summary>
        /// Only the levels of effects whose boxes are checked are reset, to 50 and 0. Only the
        /// stored properties change here; the sliders and readouts keep their values until
        /// GetUIValue runs again.
        /// </summary>
        void BtnReset_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (m_BtnEnableVocalCanellation.IsChecked == true)
            {
                GlobalClass.SetPropertyValue(DevInfo, "VOCALCANCEL_LEVEL", Convert.ToUInt32(50, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
            }

            if (m_BtnEnableKeyShifting.IsChecked == true)
            {
                GlobalClass.SetPropertyValue(DevInfo, "KEYSHIFT_LEVEL", Convert.ToInt32(0, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
            }            
        }

        void BtnEnableKeyShifting_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // IsChecked is a bool? value. Convert.ToUInt32 turns true into 1 and false into 0, and
            // a null object also converts to 0.
            GlobalClass.SetPropertyValue(DevInfo, "Enable_KEYSHIFT_GFX", Convert.ToUInt32(m_BtnEnableKeyShifting.IsChecked, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
        }

        void BtnEnableVocalCanellation_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            GlobalClass.SetPropertyValue(DevInfo, "Enable_VOCALCANCEL_GFX", Convert.ToUInt32(m_BtnEnableVocalCanellation.IsChecked, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
        }
    }
}

/*
 * Connects a WPF panel for a render-side speaker effect to stored device properties through a
 * cutoff slider, a level slider, an enable checkbox and four speaker combo boxes.
 * EventHandlerMapping finds the controls by name in the loaded UI and attaches their handlers.
 * GetUIValue then copies stored values into the controls, detaching each handler while it sets the
 * value so that loading does not write the value back. Each handler writes one property when its
 * control changes. The four combo boxes share m_LargeChannelMask: GetUIValue loads it, and every
 * selection change edits it and writes the whole mask back.
 */
namespace APO_CPL
{
	using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Collections.Generic;

	/// <summary>
	/// Clas apoSppeakerFlexBass
	/// </summary>
	public class apoSpeakerFlexBass:IAPOInterface
	{
        Slider m_CutFrequency;
        Slider m_BassLevel;
        ComboBox m_FrontLR;
        ComboBox m_BackLR;
        ComboBox m_SideLR;
        ComboBox m_Center;
        CheckBox m_BtnEnableFlexBass;
        /// <summary>
        /// Bit mask of channels set as large. Each combo box reads its own bit group: front 0x3,
        /// center 0x4, back 0x30 and side 0x600.
        /// </summary>
        uint m_LargeChannelMask;


		/// <summary>
		/// Constructor
		/// </summary>
		public apoSpeakerFlexBass()
		{
            Name = "SpeakerFlexBass";
            m_UIFileName = "apoSpeakerFlexBass.xaml";
            DevInfo.DataFlow = EDataFlow.eRender;
            DevInfo.JackType = FormFactor.Speakers;

            m_PropertySet = new Dictionary<int, ProfilePropertySet>
            {
                {0, new ProfilePropertySet("Enable_BM_GFX", "", typeof(uint), 0u, "", null)},
                {1, new ProfilePropertySet("BM_Slider_Frequency", "", typeof(uint), 120u, "", null)},
                {2, new ProfilePropertySet("", "BassLevel", typeof(uint), 0u, "", null)},
                {3, new ProfilePropertySet("BM_LargeSpeaker", "", typeof(uint), 0u, "", null)},
            };

            EnablePropertyName = new string[1, 2] { { "Enable_BM_GFX", "EffectStatus_FL" } };
		}


		/// <summary>
		/// Initail UI status
		/// </summary>
		public override void GetUIValue(object arg1, object arg2)
		{
            // The same val is reused for every read. It is passed by ref and cast or converted
            // straight after each call, so each read must leave a number in it.
            object val = null;
            
            GlobalClass.GetPropertyValue(DevInfo, "BM_Slider_Frequency", null, ref val, typeof(uint), 120u);    
            // The handler is removed while Value is set and re-added afterwards, so filling the
            // slider does not raise CutFrequency_ValueChanged and store the same value again.
            m_CutFrequency.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(CutFrequency_ValueChanged);
            m_CutFrequency.Value = (uint)val;
            m_CutFrequency.ValueChanged += new RoutedPropertyChangedEventHandler<double>(CutFrequency_ValueChanged);

            GlobalClass.GetPropertyValue(DevInfo, "BM_LargeSpeaker", null, ref val, typeof(uint), 0u);
            m_LargeChannelMask = (uint)val;

            GlobalClass.GetPropertyValue(DevInfo, "Enable_BM_GFX", null, ref val, typeof(uint), 0u);
            m_BtnEnableFlexBass.IsChecked = Convert.ToBoolean(val, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                                           
            GlobalClass.GetPropertyValue(DevInfo, "BM_Slider_BassLevel", null, ref val, typeof(uint), 0u);
            m_BassLevel.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(BassLevel_ValueChanged);
            // The stored level is offset by 12, so stored 0 shows as -12 and stored 12 shows as 0.
            // BassLevel_ValueChanged adds the 12 back, so both offsets must change together.
            m_BassLevel.Value = Convert.ToInt32(val, GlobalClass.NumberFormatBy_enUS.NumberFormat) - 12;
            m_BassLevel.ValueChanged += new RoutedPropertyChangedEventHandler<double>(BassLevel_ValueChanged);


            m_FrontLR.SelectionChanged -= new SelectionChangedEventHandler(LargeSpeaker_SelectionChangedEventHandler);
            // Index 1 is chosen if either front bit is set. For example, mask 0x401 gives front 1,
            // side 1, back 0 and center 0.
            m_FrontLR.SelectedIndex = (m_LargeChannelMask & 3u) != 0u ? 1 : 0;
            m_FrontLR.SelectionChanged += new SelectionChangedEventHandler(LargeSpeaker_SelectionChangedEventHandler);


            m_BackLR.SelectionChanged -= new SelectionChangedEventHandler(LargeSpeaker_SelectionChangedEventHandler);
            m_BackLR.SelectedIndex = (m_LargeChannelMask & 0x30u) != 0u ? 1 : 0;
            m_BackLR.SelectionChanged += new SelectionChangedEventHandler(LargeSpeaker_SelectionChangedEventHandler);
                                                             
            m_SideLR.SelectionChanged -= new SelectionChangedEventHandler(LargeSpeaker_SelectionChangedEventHandler);
            m_SideLR.SelectedIndex = (m_LargeChannelMask & 0x600u) != 0u ? 1 : 0;
            m_SideLR.SelectionChanged += new SelectionChangedEventHandler(LargeSpeaker_SelectionChangedEventHandler);

            m_Center.SelectionChanged -= new SelectionChangedEventHandler(LargeSpeaker_SelectionChangedEventHandler);
            m_Center.SelectedIndex = (m_LargeChannelMask & 4u) != 0u ? 1 : 0;
            m_Center.SelectionChanged += new SelectionChangedEventHandler(LargeSpeaker_SelectionChangedEventHandler);

		}


		/// <summary>
		/// Leave all profile elements and clear content cache from memory.
		/// </summary>
		/// <param name="sender">Event source element.</param>
		/// <param name="e">Event status.</param>
		public override void UnloadUI(object sender, RoutedEventArgs e)
		{
			base.UnloadUI(sender, e);
		}

        void CutFrequency_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            GlobalClass.SetPropertyValue(DevInfo, "BM_Slider_Frequency", Convert.ToUInt32(e.NewValue, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
        }

        void BassLevel_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Reverses the display offset, so a slider value of -12 is stored as 0 and 0 is stored
            // as 12.
            GlobalClass.SetPropertyValue(DevInfo, "BM_Slider_BassLevel", Convert.ToUInt32(e.NewValue + 12, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
        }          
        
        void BtnEnableFlexBass_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool. Convert gives 1 for true and 0 for false or null.
            GlobalClass.SetPropertyValue(DevInfo, "Enable_BM_GFX", Convert.ToUInt32(m_BtnEnableFlexBass.IsChecked, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);                      
        }

        private void LargeSpeaker_SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e)
        {
            ComboBox ui = sender as ComboBox;
            // ANDing with the box's own Tag clears that box's bits, so the Tag must be a mask that
            // keeps every other bit. ORing with the selected item's Tag then sets the new bits.
            // For example, if the front box's Tag keeps every bit but 0x3 and the chosen item's
            // Tag is 0x3, a mask of 0x30 becomes 0x33.
            m_LargeChannelMask &= Convert.ToUInt32(ui.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            ComboBoxItem citem = ui.SelectedItem as ComboBoxItem;
            m_LargeChannelMask |= Convert.ToUInt32(citem.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);            

            // The whole mask is written, so the bits set by the other three boxes are kept.
            GlobalClass.SetPropertyValue(DevInfo, "BM_LargeSpeaker", m_LargeChannelMask, null);
        }


		/// <summary>
		/// Mapping event handler for DSP UI.
		/// </summary>
		/// <returns>
		/// 0 : success. others : error.
		/// </returns>
		public override Int32 EventHandlerMapping()
		{
            // The fields stay null until this runs, so it must come before GetUIValue.
            m_CutFrequency = (Slider)m_UI.FindName("CutFrequency");
            m_BassLevel = (Slider)m_UI.FindName("BassLevel");
            m_FrontLR = (ComboBox)m_UI.FindName("FrontLR");
            m_BackLR = (ComboBox)m_UI.FindName("BackLR");
            m_SideLR  = (ComboBox)m_UI.FindName("SideLR");
            m_Center  = (ComboBox)m_UI.FindName("Center");
            m_BtnEnableFlexBass = (CheckBox)m_UI.FindName("BtnEnableFlexBass");

            // Removing each handler before adding it keeps a single subscription if mapping runs
            // more than once.
            m_BtnEnableFlexBass.Click -= new RoutedEventHandler(BtnEnableFlexBass_Click);            
            m_BtnEnableFlexBass.Click += new RoutedEventHandler(BtnEnableFlexBass_Click);
            m_CutFrequency.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(CutFrequency_ValueChanged);
            m_CutFrequency.ValueChanged += new RoutedPropertyChangedEventHandler<double>(CutFrequency_ValueChanged);
            m_BassLevel.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(BassLevel_ValueChanged);
            m_BassLevel.ValueChanged += new RoutedPropertyChangedEventHandler<double>(BassLevel_ValueChanged);

          
            // Returns 0 without checking the base call's result.
            base.EventHandlerMapping();
            return 0;
		}

	}
}

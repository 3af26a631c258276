/*
 * Binds the WPF controls loaded from apoSpeakerEM.xaml to three UInt32 render-device properties:
 * an enable flag, an environment selection and a room size. EventHandlerMapping must run first,
 * since it finds the controls by name and attaches the click and selection handlers. GetUIValue
 * then reads the stored values and checks the matching controls. Each handler writes the user's
 * choice back through GlobalClass.SetPropertyValue. The environment can be picked from four radio
 * buttons or from the combo box, and both carry it as a string Tag.
 */
using System;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows;

namespace APO_CPL
{
    public class apoSpeakerEM : IAPOInterface
    {
        /// <summary>
        /// Index order matches RFX_ROOMSIZE values, which GetUIValue uses directly as the index, so
        /// the stored size must be 0, 1 or 2.
        /// </summary>
        RadioButton[] m_RoomSizeButton;
        /// <summary>
        /// Environment buttons whose Tag strings are compared against the stored RFX_ENVIRONMENT
        /// value.
        /// </summary>
        RadioButton[] m_EMButton;
        RadioButton m_BtnEffectInCombox;
        CheckBox m_BtnEnableEM;
        ComboBox m_EffectList;

        public apoSpeakerEM()
        {
            this.Name = "SpeakerEnviornment";
            this.m_UIFileName = "apoSpeakerEM.xaml";
            this.DevInfo.DataFlow = EDataFlow.eRender;
            this.DevInfo.JackType = FormFactor.Speakers;
            m_RoomSizeButton = new RadioButton[3];
            m_EMButton = new RadioButton[4];

            // Keys 0 to 2 hold the three properties this panel edits, each typed UInt32 with
            // default 0U.
            this.m_PropertySet = new Dictionary<int, ISkinUIElement.ProfilePropertySet>();
            this.m_PropertySet.Add(0, new ISkinUIElement.ProfilePropertySet("Enable_RFX_GFX", "", typeof(UInt32), 0U, "", null));
            this.m_PropertySet.Add(1, new ISkinUIElement.ProfilePropertySet("RFX_ENVIRONMENT", "", typeof(UInt32), 0U, "", null));
            this.m_PropertySet.Add(2, new ISkinUIElement.ProfilePropertySet("RFX_ROOMSIZE", "", typeof(UInt32), 0U, "", null));

            this.EnablePropertyName = new String[,]{{"Enable_RFX_GFX", "EffectStatus_EM"}};            
        }

        public override void GetUIValue(System.Object arg1, System.Object arg2)
        {
            System.Object value = null;

            // The value is compared through ToString against string Tags, so a stored 2 matches a
            // Tag of "2".
            GlobalClass.GetPropertyValue(this.DevInfo, "RFX_ENVIRONMENT", null, ref value, typeof(UInt32), 0U, true);

            // Checked before the search, so the combo-box option stays chosen when no environment
            // button's Tag matches.
            m_BtnEffectInCombox.IsChecked = true;
            for (int i = 0; i < 4; i++)
            {
                if(m_EMButton[i].Tag.Equals(value.ToString()))
                {
                    m_EMButton[i].IsChecked = true;
                    break;
                }
            }

            // Detached while the selection is restored, so setting SelectedIndex does not run the
            // handler and write the same value back.
            m_EffectList.SelectionChanged -= EffectList_SelectionChangedEventHandler;
            for (int i = 0; i < m_EffectList.Items.Count; i++)
            {
                ComboBoxItem comItem = (ComboBoxItem)m_EffectList.Items[i];
                if (comItem.Tag.Equals(value.ToString()))
                {
                    m_EffectList.SelectedIndex = i;
                    break;
                }
            }
            m_EffectList.SelectionChanged += EffectList_SelectionChangedEventHandler;

            GlobalClass.GetPropertyValue(this.DevInfo, "Enable_RFX_GFX", null, ref value, typeof(UInt32), 0U, true);                       
            // Any nonzero stored flag checks the box, and 0 clears it.
            this.m_BtnEnableEM.IsChecked = Convert.ToBoolean(value, GlobalClass.NumberFormatBy_enUS.NumberFormat);

            GlobalClass.GetPropertyValue(this.DevInfo, "RFX_ROOMSIZE", null, ref value, typeof(UInt32), 0U, true);
            // The unboxing cast needs a boxed UInt32; for example, a stored 1 checks
            // BtnMediumRoom.
            this.m_RoomSizeButton[(uint)value].IsChecked = true;

        }

        public override void UnloadUI(System.Object sender, RoutedEventArgs e)
        {
            base.UnloadUI(sender, e);
        }
        

        //----------------------------------------------------------------------
        // Event handler  
        //----------------------------------------------------------------------
        private void RoomSize_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement senderObj = (FrameworkElement)sender;
            // The button's Tag string is parsed with en-US number format, so "2" is written as 2.
            GlobalClass.SetPropertyValue(this.DevInfo, "RFX_ROOMSIZE", Convert.ToUInt32(senderObj.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
        }

        private void EMItem_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement senderObj = (FrameworkElement)sender;
            m_EffectList.SelectionChanged -= EffectList_SelectionChangedEventHandler;
            // The Tag is used as the combo-box index, so "3" selects the fourth item. This only
            // agrees with GetUIValue, which matches items by Tag, when each item's Tag equals its
            // position.
            m_EffectList.SelectedIndex = Convert.ToInt32(senderObj.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            m_EffectList.SelectionChanged += EffectList_SelectionChangedEventHandler;
            GlobalClass.SetPropertyValue(this.DevInfo, "RFX_ENVIRONMENT", Convert.ToUInt32(senderObj.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
        }

        private void BtnEnableEM_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, and true is written as 1 and false as 0.
            GlobalClass.SetPropertyValue(this.DevInfo, "Enable_RFX_GFX", Convert.ToUInt32(this.m_BtnEnableEM.IsChecked, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
        }

        private void EffectList_SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e)
        {
            // Choosing from the list also selects the radio button that stands for the combo box.
            m_BtnEffectInCombox.IsChecked = true;
            ComboBoxItem comItem = (ComboBoxItem)this.m_EffectList.SelectedItem;
            // The item's Tag, not its index, is written as the environment value.
            GlobalClass.SetPropertyValue(this.DevInfo, "RFX_ENVIRONMENT", Convert.ToUInt32(comItem.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
        }

        // mapping the event handler
        public override int EventHandlerMapping()
        {
            m_EMButton[0] = (RadioButton)this.m_UI.FindName("BtnUnderWater");
            m_EMButton[1] = (RadioButton)this.m_UI.FindName("BtnPsychotic");
            m_EMButton[2] = (RadioButton)this.m_UI.FindName("BtnBathroom");
            m_EMButton[3] = (RadioButton)this.m_UI.FindName("BtnConcertHall");

            m_BtnEffectInCombox = (RadioButton)this.m_UI.FindName("BtnEffectInCombox");

            m_EffectList = (ComboBox)this.m_UI.FindName("EffectList");
            // Removing before adding keeps one subscription when the mapping runs more than once;
            // each Click hookup below follows the same pattern.
            m_EffectList.SelectionChanged -= EffectList_SelectionChangedEventHandler;
            m_EffectList.SelectionChanged += EffectList_SelectionChangedEventHandler;

            m_RoomSizeButton[0] = (RadioButton)this.m_UI.FindName("BtnSmallRoom");
            m_RoomSizeButton[1] = (RadioButton)this.m_UI.FindName("BtnMediumRoom");
            m_RoomSizeButton[2] = (RadioButton)this.m_UI.FindName("BtnLargeRoom");

            for (int i = 0; i < 3; i++)
            {
                m_RoomSizeButton[i].Click -= new RoutedEventHandler(RoomSize_Click);
                m_RoomSizeButton[i].Click += new RoutedEventHandler(RoomSize_Click);
            }

            for (int i = 0; i < 4; i++)
            {
                m_EMButton[i].Click -= new RoutedEventHandler(EMItem_Click);
                m_EMButton[i].Click += new RoutedEventHandler(EMItem_Click);
            }

            
            this.m_BtnEnableEM = (CheckBox)this.m_UI.FindName("BtnEnableEM");
            this.m_BtnEnableEM.Click -= new RoutedEventHandler(BtnEnableEM_Click);
            this.m_BtnEnableEM.Click += new RoutedEventHandler(BtnEnableEM_Click);
            
            // Called after every control is found and wired, then success is reported.
            base.EventHandlerMapping();
            return (int)Error.S_OK;
        }
    }
}

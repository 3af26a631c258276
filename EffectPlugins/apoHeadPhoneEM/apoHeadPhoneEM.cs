/*
 * Drives a headphone environment-effect panel by binding named WPF controls to three unsigned
 * device properties: an enable flag, an environment value and a room size. EventHandlerMapping
 * looks the controls up in m_UI and attaches the click and selection handlers. GetUIValue must run
 * after it, because it reads the properties and dereferences the control arrays to show the stored
 * values. The handlers then write each user change back through GlobalClass.SetPropertyValue.
 * UnloadUI detaches the handlers and drops the control references.
 */
namespace APO_CPL
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Collections.Generic;

    public class apoHeadPhoneEM : IAPOInterface
    {
        /// <summary>
        /// Indexed directly by the stored room-size value, so only values 0 to 2 have a button.
        /// </summary>
        private RadioButton[] m_RoomSizeButton;
        private RadioButton[] m_EMButton;
        /// <summary>
        /// Checked whenever a combo item is chosen, so the combo choice is shown as the selected
        /// environment option.
        /// </summary>
        private RadioButton m_BtnEffectInCombox;
        private CheckBox m_BtnEnableEM;
        private ComboBox m_EffectList;
        /// <summary>
        /// Last room size read or written; RoomSize_Click uses it to skip a write when the clicked
        /// size is already current.
        /// </summary>
        private int pre_oValue;

        public apoHeadPhoneEM()
        {
            // Initialize the variables
            this.Name = "HeadPhoneEnviornment";
            this.m_UIFileName = "apoHeadPhoneEM.xaml";

            this.m_DataFlow = EDataFlow.eRender;
            this.m_JackType = FormFactor.Headphone;

            m_RoomSizeButton = new RadioButton[3];
            m_EMButton = new RadioButton[4];
            this.m_PropertySet = new Dictionary<int, ProfilePropertySet>();

            //                       [PropertySet Name     ,Replay Gain Type(RTGT)                    ,Result Type  ,Value,Display       , Range of Value, Group(prefix for ini file)
            this.m_PropertySet.Add(0, new ProfilePropertySet("Enable_RFX_GFX", "", typeof(uint), (uint)0, "", null));
            this.m_PropertySet.Add(1, new ProfilePropertySet("RFX_ENVIRONMENT", "", typeof(uint), (uint)0, "", null));
            this.m_PropertySet.Add(2, new ProfilePropertySet("RFX_ROOMSIZE", "", typeof(uint), (uint)0, "", null));

            // Set the property name of Enable & Actived.
            EnablePropertyName = new string[1, 2] { { "Enable_RFX_GFX", "EffectStatus_EM" } };
        }

        public override bool IsSupported(DEVICEINFO DevInfo)
        {
            // Environment mode support
            uint Env_Mode = 2;

            // Tests only the bit with value 2; for example flags 3 give 3 & 2 = 2 and return true,
            // while flags 1 give 0 and return false.
            if ((EndpointObject.m_FeatureSupportDSP0 & Env_Mode) == Env_Mode)
            {
                return true;
            }

            return false;
        }

        public override void GetUIValue(Object arg1, Object arg2)
        {
            object ValueObj = null;

            // ValueObj is reused for all three reads, and each read passes 0 as its fallback
            // value.
            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "RFX_ENVIRONMENT", null, ref  ValueObj, typeof(UInt32), (UInt32)0);
            for (int i = 0; i < 4; i++)
            {
                // Compares the Tag with the value's text, so a button matches only when its Tag
                // holds that same text; if none matches, no button is checked here.
                if (m_EMButton[i].Tag.Equals(ValueObj.ToString()))
                {
                    m_EMButton[i].IsChecked = true;
                    break;
                }
            }
            for (int i = 0; i < m_EffectList.Items.Count; i++)
            {
                ComboBoxItem cbi = (ComboBoxItem)m_EffectList.Items[i]; ;
                if (cbi.Tag.Equals(ValueObj.ToString()))
                {
                    // Changing SelectedIndex raises SelectionChanged, so the handler attached in
                    // EventHandlerMapping runs during this load.
                    m_EffectList.SelectedIndex = i;
                    break;
                }
            }

            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "Enable_RFX_GFX", null, ref ValueObj, typeof(UInt32), (UInt32)0);
            // Any nonzero value checks the box and zero clears it.
            m_BtnEnableEM.IsChecked = System.Convert.ToBoolean(ValueObj, GlobalClass.NumberFormatBy_enUS.NumberFormat);

            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "RFX_ROOMSIZE", null, ref ValueObj, typeof(UInt32), (UInt32)0);
            // The unboxing cast needs a boxed uint, and the value is used as the index: 0, 1 and 2
            // pick small, medium and large, while 3 or more throws IndexOutOfRangeException.
            m_RoomSizeButton[(uint)ValueObj].IsChecked = true;

            pre_oValue = System.Convert.ToInt32(ValueObj);
        }

        public override void UnloadUI(object sender, RoutedEventArgs e)
        {
            m_EffectList.SelectionChanged -= EffectList_SelectionChangedEventHandler;

            for (int i = 0; i < 3; i++)
            {
                m_RoomSizeButton[i].Click -= RoomSize_Click;
                m_RoomSizeButton[i] = null;
            }
            for (int i = 0; i < 4; i++)
            {
                m_EMButton[i].Click -= EMItem_Click;
                m_EMButton[i] = null;
            }
            m_BtnEnableEM.Click -= BtnEnableEM_Click;
            m_BtnEffectInCombox = null;
            m_EffectList = null;
            m_BtnEnableEM = null;

            base.UnloadUI(sender, e);
        }

        private void RoomSize_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement fe = (FrameworkElement)sender;
            // With pre_oValue 1, a click on a button tagged "2" writes 2 and caches it, and a
            // second click on the same button writes nothing.
            if (!Convert.ToInt32(fe.Tag).Equals(pre_oValue))
            {
                GlobalClass.SetPropertyValue(EndpointObject.DevInfo, "RFX_ROOMSIZE", System.Convert.ToUInt32(fe.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
                pre_oValue = Convert.ToInt32(fe.Tag);
            }
        }

        private void EMItem_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement fe = (FrameworkElement)sender;

            // Detached around the index change so that the selection handler does not also check
            // m_BtnEffectInCombox and write the property a second time.
            m_EffectList.SelectionChanged -= EffectList_SelectionChangedEventHandler;
            // The button's Tag serves both as a combo index and as the written value, so Tag "2"
            // selects the third item and writes 2.
            m_EffectList.SelectedIndex = System.Convert.ToInt32(fe.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            m_EffectList.SelectionChanged += EffectList_SelectionChangedEventHandler;

            GlobalClass.SetPropertyValue(EndpointObject.DevInfo, "RFX_ENVIRONMENT", System.Convert.ToUInt32(fe.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
        }

        private void BtnEnableEM_Click(object sender, RoutedEventArgs e)
        {
            // A checked box converts to 1 and an unchecked box to 0.
            GlobalClass.SetPropertyValue(EndpointObject.DevInfo, "Enable_RFX_GFX", System.Convert.ToUInt32(m_BtnEnableEM.IsChecked, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
        }

        private void EffectList_SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = (ComboBox)sender;
            ComboBoxItem cbi = (ComboBoxItem)(cb.SelectedItem);

            // An empty selection is ignored, and so is any change after UnloadUI has cleared
            // m_BtnEffectInCombox.
            if (cbi != null && m_BtnEffectInCombox != null)
            {
                m_BtnEffectInCombox.IsChecked = true;
                GlobalClass.SetPropertyValue(EndpointObject.DevInfo, "RFX_ENVIRONMENT", System.Convert.ToUInt32(cbi.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
            }
        }
        public override int EventHandlerMapping()
        {
            // Controls are found by their XAML names, so these strings must match the names in
            // apoHeadPhoneEM.xaml.
            m_EMButton[0] = (RadioButton)m_UI.FindName("BtnUnderWater");
            m_EMButton[1] = (RadioButton)m_UI.FindName("BtnKTV");
            m_EMButton[2] = (RadioButton)m_UI.FindName("BtnBathroom");
            m_EMButton[3] = (RadioButton)m_UI.FindName("BtnConcertHall");

            m_BtnEffectInCombox = (RadioButton)m_UI.FindName("BtnEffectInCombox");
            m_EffectList = (ComboBox)m_UI.FindName("EffectList");
            m_EffectList.SelectionChanged += EffectList_SelectionChangedEventHandler;

            m_RoomSizeButton[0] = (RadioButton)m_UI.FindName("BtnSmallRoom");
            m_RoomSizeButton[1] = (RadioButton)m_UI.FindName("BtnMediumRoom");
            m_RoomSizeButton[2] = (RadioButton)m_UI.FindName("BtnLargeRoom");

            // The arrays hold 3 and 4 buttons, matching the fixed counts that UnloadUI loops over.
            for (int i = 0; i < m_RoomSizeButton.Length; i++)
            {
                m_RoomSizeButton[i].Click += this.RoomSize_Click;
            }

            for (int i = 0; i < m_EMButton.Length; i++)
            {
                m_EMButton[i].Click += EMItem_Click;
            }

            m_BtnEnableEM = (CheckBox)m_UI.FindName("BtnEnableEM");
            m_BtnEnableEM.Click += this.BtnEnableEM_Click;

            // Runs the base mapping only after this class has wired its own controls, and always
            // returns 0.
            base.EventHandlerMapping();

            return 0;
        }

    }
}

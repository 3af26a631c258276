/*
 * Connects a headphone effect page to three UInt32 device properties: an enable flag, an effect
 * selector value and a room size value. The constructor registers the properties and sizes the
 * button arrays. EventHandlerMapping then finds the controls in the loaded UI and hooks their
 * clicks, so it has to run before GetUIValue touches those fields. GetUIValue reads each property
 * and checks the matching control. Each click writes the control's state or Tag straight back to
 * the device.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Collections.Generic;


namespace APO_CPL
{
    public class apoHeadPhoneXearSurround : IAPOInterface
    {
        private CheckBox m_BtnEnableXearSurround;
        /// <summary>
        /// Each stored effect value is used as an index into this array, so each button sits at the
        /// index of the value it represents.
        /// </summary>
        private RadioButton[] m_XearEffectSelector;
        /// <summary>
        /// Works the same way for room size, with four slots covering stored values 0 to 3.
        /// </summary>
        private RadioButton[] m_RoomSizeSelector;

        //============================================================
        public apoHeadPhoneXearSurround()
        {
            this.Name = "HeadPhoneXearSurround";
            this.m_UIFileName = "apoHeadPhoneXearSurround.xaml";

            DevInfo.DataFlow = EDataFlow.Output;
            DevInfo.JackType = FormFactor.Headphone;

            // The handlers and GetUIValue look up property names by these integer keys, 0 to 2.
            // Each property is registered with a UInt32 default of 0.
            this.m_PropertySet = new Dictionary<int, ProfilePropertySet>();
            this.m_PropertySet.Add(0,
            new ProfilePropertySet("Enable_CONLAB_HPSPK_LFX", "", typeof(UInt32), (UInt32)0, "", null));
            this.m_PropertySet.Add(1,
            new ProfilePropertySet("CONLAB_HPSPK_USEHP", "", typeof(UInt32), (UInt32)0, "", null));
            this.m_PropertySet.Add(2,
            new ProfilePropertySet("CONLAB_HPSPK_ROOMSIZE", "", typeof(UInt32), (UInt32)0, "", null));

            this.EnablePropertyName = new String[1, 2]{{"Enable_CONLAB_HPSPK_LFX", "EffectStatus_XS"}};
            this.m_XearEffectSelector = new RadioButton[2];
            this.m_RoomSizeSelector = new RadioButton[4];
        }


        //============================================================
        public override void GetUIValue(object arg1, object arg2)
        {
            // A single Value is reused for all three reads, because each call replaces it by ref.
            object Value = null;

            GlobalClass.GetPropertyValue(this.DevInfo, this.m_PropertySet[0].Name, null, ref Value,
                                        typeof(UInt32),
                                        (UInt32)0, true);
            // Any nonzero stored value checks the box.
            this.m_BtnEnableXearSurround.IsChecked = Convert.ToBoolean(Value, GlobalClass.NumberFormatBy_enUS.NumberFormat);

            // Unlike the other two reads, this one passes a fallback of 1 rather than 0.
            GlobalClass.GetPropertyValue(this.DevInfo, this.m_PropertySet[1].Name, null, ref Value,
                                        typeof(UInt32),
                                        (UInt32)1, true);
            // The stored value is used directly as the array index, so it has to be 0 or 1; for
            // example, 1 checks BtnEnableXearHP.
            this.m_XearEffectSelector[(Convert.ToInt32(Value, GlobalClass.NumberFormatBy_enUS.NumberFormat))].IsChecked = true;

            GlobalClass.GetPropertyValue(this.DevInfo, this.m_PropertySet[2].Name, null, ref Value,
                                        typeof(UInt32),
                                        (UInt32)0, true);
            // This value needs to be in 0 to 3; for example, 2 checks RoomSizeS and 3 checks
            // RoomSizeA.
            this.m_RoomSizeSelector[(Convert.ToInt32(Value, GlobalClass.NumberFormatBy_enUS.NumberFormat))].IsChecked = true;
        }

        public override void UnloadUI(object sender, RoutedEventArgs e)
        {
            base.UnloadUI(sender, e);
        }


        //============================================================
        public override Int32 EventHandlerMapping()
        {
            // The array slots are filled out of on-screen order, so that each slot index matches
            // the property value its button stands for.
            this.m_BtnEnableXearSurround = (CheckBox)this.m_UI.FindName("BtnEnableXearSurround");
            this.m_XearEffectSelector[1] = (RadioButton)this.m_UI.FindName("BtnEnableXearHP");
            this.m_XearEffectSelector[0] = (RadioButton)this.m_UI.FindName("BtnEnableXearSPK");
            this.m_RoomSizeSelector[2] = (RadioButton)this.m_UI.FindName("RoomSizeS");
            this.m_RoomSizeSelector[1] = (RadioButton)this.m_UI.FindName("RoomSizeM");
            this.m_RoomSizeSelector[0] = (RadioButton)this.m_UI.FindName("RoomSizeL");
            this.m_RoomSizeSelector[3] = (RadioButton)this.m_UI.FindName("RoomSizeA");

            // Removing each handler before adding it leaves exactly one subscription, even when
            // this mapping runs again on the same controls.
            this.m_BtnEnableXearSurround.Click -= new RoutedEventHandler(this.BtnEnableXearSurround_Click);
            this.m_BtnEnableXearSurround.Click += new RoutedEventHandler(this.BtnEnableXearSurround_Click);
            this.m_XearEffectSelector[0].Click -= new RoutedEventHandler(this.XearEffectSelector_Click);
            this.m_XearEffectSelector[0].Click += new RoutedEventHandler(this.XearEffectSelector_Click);
            this.m_XearEffectSelector[1].Click -= new RoutedEventHandler(this.XearEffectSelector_Click);
            this.m_XearEffectSelector[1].Click += new RoutedEventHandler(this.XearEffectSelector_Click);
            this.m_RoomSizeSelector[1].Click -= new RoutedEventHandler(this.RoomSizeSelector_Click);
            this.m_RoomSizeSelector[1].Click += new RoutedEventHandler(this.RoomSizeSelector_Click);
            this.m_RoomSizeSelector[2].Click -= new RoutedEventHandler(this.RoomSizeSelector_Click);
            this.m_RoomSizeSelector[2].Click += new RoutedEventHandler(this.RoomSizeSelector_Click);
            this.m_RoomSizeSelector[3].Click -= new RoutedEventHandler(this.RoomSizeSelector_Click);
            this.m_RoomSizeSelector[3].Click += new RoutedEventHandler(this.RoomSizeSelector_Click);
            this.m_RoomSizeSelector[0].Click -= new RoutedEventHandler(this.RoomSizeSelector_Click);
            this.m_RoomSizeSelector[0].Click += new RoutedEventHandler(this.RoomSizeSelector_Click);

            base.EventHandlerMapping();
            return 0;
        }

        private void BtnEnableXearSurround_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so true converts to 1, and false or null converts to
            // 0.
            GlobalClass.SetPropertyValue(this.DevInfo, this.m_PropertySet[0].Name, Convert.ToUInt32(this.m_BtnEnableXearSurround.IsChecked, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
        }

        private void XearEffectSelector_Click(object sender, RoutedEventArgs e)
        {
            RadioButton btn = (RadioButton)sender;
            // The value written comes from the button's Tag, not from its array slot. GetUIValue
            // later indexes by the stored value, so the Tag and the slot must agree.
            GlobalClass.SetPropertyValue(this.DevInfo, this.m_PropertySet[1].Name, Convert.ToUInt32(btn.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
        }

        private void RoomSizeSelector_Click(object sender, RoutedEventArgs e)
        {
            RadioButton btn = (RadioButton)sender;
            // The same Tag-to-slot agreement applies to the four room size buttons.
            GlobalClass.SetPropertyValue(this.DevInfo, this.m_PropertySet[2].Name, Convert.ToUInt32(btn.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
        }
    }
}

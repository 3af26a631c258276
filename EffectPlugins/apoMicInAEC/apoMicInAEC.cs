/*
 * Exposes one capture-side microphone switch as a checkbox backed by a single UInt32 property.
 * EventHandlerMapping finds the checkbox in the loaded UI and wires its click handler. GetUIValue
 * reads the stored value into the checkbox, and each click writes it back. Checking the box also
 * writes 0 to a second property. UnloadUI detaches the handler and drops the checkbox reference.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace APO_CPL
{
    public class apoMicInAEC : IAPOInterface
    {
        CheckBox m_BtnEnableAEC;

        public apoMicInAEC()
        {
            Name = "MicInAEC";
            m_UIFileName = "apoMicInAEC.xaml";
            m_DataFlow = EDataFlow.eCapture;
            m_JackType = FormFactor.Mic;
            m_PropertySet = new Dictionary<int, ProfilePropertySet>();
            m_PropertySet.Add(0, new ProfilePropertySet(
                "Enable_AEC_LFX",
                "",
                typeof(System.UInt32),
                (System.UInt32)0,
                "",
                null));
            // One-row, two-column table pairing the property key with a status name.
            EnablePropertyName = new string[,] { {"Enable_AEC_LFX", "EffectStatus_AEC" } };
        }

        public override bool IsSupported(DEVICEINFO DevInfo)
        {
            return false;
        }

        public override void GetUIValue(object arg1, object arg2)
        {
            object objStatus = null;

            GlobalClass.GetPropertyValue(EndpointObject.DevInfo,
                                         m_PropertySet[0].Name,
                                         null,
                                         ref objStatus,
                                         typeof(System.UInt32),
                                         (System.UInt32)0,
                                         true);
            // Any nonzero stored value shows as checked (1 gives true, 0 gives false); a null
            // objStatus also gives false.
            m_BtnEnableAEC.IsChecked = Convert.ToBoolean(objStatus, GlobalClass.NumberFormatBy_enUS.NumberFormat);
        }

        public override void UnloadUI(object sender, RoutedEventArgs e)
        {
            m_BtnEnableAEC.Click -= new RoutedEventHandler(BtnEnableAEC_Click);
            m_BtnEnableAEC = null;
            base.UnloadUI(sender, e);
        }

        private void BtnEnableAEC_Click(Object sender, RoutedEventArgs e)
        {
            // The nullable IsChecked converts to 1 when checked and 0 when unchecked or null.
            GlobalClass.SetPropertyValue(
                EndpointObject.DevInfo,
                m_PropertySet[0].Name,
                Convert.ToUInt32(m_BtnEnableAEC.IsChecked, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);

            // Only checking writes the other property; unchecking leaves it unchanged.
            if (m_BtnEnableAEC.IsChecked == true)
            {
                GlobalClass.SetPropertyValue(
                    EndpointObject.DevInfo,
                    "Enable_ENC_LFX",
                    Convert.ToUInt32(false), null);
            }
        }

        override public int EventHandlerMapping()
        {
            // GetUIValue and the click handler dereference this field, so it stays null until this
            // runs.
            m_BtnEnableAEC = (CheckBox)m_UI.FindName("BtnEnableAEC");

            m_BtnEnableAEC.Click += new RoutedEventHandler(BtnEnableAEC_Click);
            base.EventHandlerMapping();

            return 0;
        }
    }
}

/*
 * Exposes one capture-side microphone setting, the UInt32 property Enable_ENC_LFX, as a single
 * checkbox. EventHandlerMapping locates the checkbox in the loaded UI and wires its Click handler,
 * GetUIValue copies the stored property into it, and UnloadUI unwires and drops it. Both
 * GetUIValue and UnloadUI dereference m_BtnEnableENC, so EventHandlerMapping must run first.
 * IsSupported gates the plugin on a DSP feature bit.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System;

namespace APO_CPL
{
    public partial class apoMicInENC : IAPOInterface
    {
        CheckBox m_BtnEnableENC;
        public apoMicInENC()
        {
            Name = "MicInENC";
            m_UIFileName = "apoMicInENC.xaml";
            m_DataFlow = EDataFlow.eCapture;
            m_JackType = FormFactor.Mic;
            m_PropertySet = new Dictionary<int, ProfilePropertySet>();
            // GetUIValue looks this entry up by key 0, and the default 0 means the feature starts
            // disabled.
            m_PropertySet.Add(0, new ProfilePropertySet("Enable_ENC_LFX", "", typeof(UInt32), (System.UInt32)0, "", null));
            EnablePropertyName = new string[,] { { "Enable_ENC_LFX", "EffectStatus_ENC" } };
        }
        public override bool IsSupported(DEVICEINFO DevInfo)
        {
            const uint SetFx_EnableEnhancedNC = 0x1000;
            // Only the 0x1000 bit matters, so 0x1003 gives 0x1000 and reports support, while
            // 0x0FFF gives 0.
            if ((EndpointObject.m_FeatureSupportDSP0 & SetFx_EnableEnhancedNC) == SetFx_EnableEnhancedNC)
            {
                return true;
            }
            return false;
        }
        public override void GetUIValue(object arg1, object arg2)
        {
            object val = null;
            GlobalClass.GetPropertyValue(EndpointObject.DevInfo,
                                        m_PropertySet[0].Name,
                                        null,
                                        ref val,
                                        typeof(UInt32),
                                        (uint)0,
                                        true);

            // Any nonzero stored value checks the box, and zero clears it.
            m_BtnEnableENC.IsChecked = Convert.ToBoolean(val, GlobalClass.NumberFormatBy_enUS.NumberFormat);
        }
        public override void UnloadUI(object sender, RoutedEventArgs e)
        {
            // The handler is detached before the field is nulled, because afterward there is no
            // reference left to unhook.
            m_BtnEnableENC.Click -= BtnEnableENC_Click;
            m_BtnEnableENC = null;
            base.UnloadUI(sender, e);
        }
        public override int EventHandlerMapping()
        {
            m_BtnEnableENC = (CheckBox)m_UI.FindName("BtnEnableENC");
            m_BtnEnableENC.Click += BtnEnableENC_Click;
            base.EventHandlerMapping();
            return 0;
        }
    }
}

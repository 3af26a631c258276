using System;
using System.Windows;

namespace APO_CPL
{
    public partial class apoMicInENC : IAPOInterface
    {
        /// <summary>
        /// ENC on/off: on also turns AEC off and shows the ENC prompt (unless the user chose not to see it again)
        /// </summary>
        private void BtnEnableENC_Click(Object sender, RoutedEventArgs e)
        {
            // IsChecked is written as 1 when true and 0 when false; a null IsChecked also converts
            // to 0.
            GlobalClass.SetPropertyValue(
                EndpointObject.DevInfo,
                m_PropertySet[0].Name,
                Convert.ToUInt32(m_BtnEnableENC.IsChecked, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);

            if (m_BtnEnableENC.IsChecked == true)
            {
                // Turning ENC on writes AEC off before the prompt appears. Turning ENC off leaves
                // AEC as it is.
                GlobalClass.SetPropertyValue(
                    EndpointObject.DevInfo,
                    "Enable_AEC_LFX",
                    Convert.ToUInt32(false, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);

                ((DialogENCPromptMsg)GlobalClass.DialogENCPromptMsg).ShowENCPromptWindow();
            }
        }
    }
}

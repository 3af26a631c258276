/*
 * Handles Enter in a dB box. The trimmed text is parsed with the en-US number format, checked
 * against m_MinVol..m_MaxVol, and written as VolumeControl of the channel in the box's Tag. Errors
 * show the range message, and the page then reloads from the driver.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace APO_CPL
{
    public partial class apoSPDIFOutVol
    {
        /// <summary>
        /// Enter in a dB box: the typed dB, within GetMinVol..GetMaxVol, becomes the VolumeControl of the box's channel (Tag)
        /// </summary>
        public void dBTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                TextBox uielement = (TextBox)sender;
                uielement.Text = uielement.Text.Trim();
                int ch = Convert.ToInt32(uielement.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);

                // When negative values are allowed, a lone '-' is a number still being typed.
                // Enter leaves it, with no message and no refresh.
                if (uielement.Text.Length == 1 && uielement.Text[0] == '-' && m_MinVol < 0)
                {
                    return;
                }

                try
                {
                    // For example, with m_MinVol -30 and m_MaxVol 10, "-12.5" is written, while
                    // "15" or "abc" throws and shows the range.
                    float vol = Convert.ToSingle(uielement.Text, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                    // || short-circuits, so the driver is written only after both bounds pass. A
                    // non-S_OK write also shows the range message.
                    if (vol < m_MinVol || vol > m_MaxVol || GlobalClass.SetPropertyValue(DevInfo, "VolumeControl", vol, new object[] { ch }) != (int)Error.S_OK)
                    {
                        throw new Exception();
                    }
                }
                catch (Exception)
                {
                    DialogMessageBox show = (DialogMessageBox)GlobalClass.DialogMessageBox;
                    show.ShowMessageBox(MessageType.Error, String.Format((String)Application.Current.Resources["ml_SPDIFOutVol_VoldB_Range_Error"], m_MinVol, m_MaxVol), ((MainWindow)GlobalClass.MainWindow).m_UI);
                }

                // sliders and dB boxes show the driver's values
                GetUIValue(null, null);
            }
        }
    }
}

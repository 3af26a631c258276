using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace APO_CPL
{
    public partial class apoLineInVol
    {
        /// <summary>
        /// Enter in a jack dB box: the typed dB, within GetMinVol..GetMaxVol, becomes the VolumeControl of the box's channel (Tag)
        /// </summary>
        public void dBTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            dBTextBox_Enter(sender, e, "VolumeControl", m_MinVol, m_MaxVol);
        }

        /// <summary>
        /// Enter in an audio adapter dB box: the typed dB, within GetAAMinVol..GetAAMaxVol, becomes the AAVolumeControl of the box's channel (Tag)
        /// </summary>
        public void AAdBTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            dBTextBox_Enter(sender, e, "AAVolumeControl", m_AAMinVol, m_AAMaxVol);
        }

        /// <summary>
        /// The range check uses the min/max passed in. For the adapter these are NaN when it is
        /// absent; any comparison with NaN is false, so only the parse and the driver call can
        /// reject.
        /// </summary>
        private void dBTextBox_Enter(object sender, KeyEventArgs e, string PropertyName, float MinVol, float MaxVol)
        {
            if (e.Key == Key.Return)
            {
                TextBox textbox = (TextBox)sender;
                textbox.Text = textbox.Text.Trim();
                int channel = Convert.ToInt32(textbox.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);

                // A lone "-" is treated as an unfinished entry. Returning early keeps it in the
                // box instead of showing an error and reloading.
                if (textbox.Text.Length == 1 && textbox.Text[0] == '-' && MinVol < 0)
                {
                    return;
                }

                try
                {
                    float vol = Convert.ToSingle(textbox.Text, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                    // Out of range input, unparsable text and a driver refusal all lead to the
                    // same range error message.
                    if (vol < MinVol || vol > MaxVol || GlobalClass.SetPropertyValue(DevInfo, PropertyName, vol, new object[] { channel }) != (int)Error.S_OK)
                    {
                        throw new Exception();
                    }
                }
                catch (Exception)
                {
                    DialogMessageBox show = (DialogMessageBox)GlobalClass.DialogMessageBox;
                    show.ShowMessageBox(MessageType.Error, String.Format((String)Application.Current.Resources["ml_LineInVol_VoldB_Range_Error"], MinVol, MaxVol), ((MainWindow)GlobalClass.MainWindow).m_UI);
                }

                //  sliders and dB boxes show the driver's values
                GetUIValue(null, null);
            }
        }
    }
}

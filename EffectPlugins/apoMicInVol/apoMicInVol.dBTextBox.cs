using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace APO_CPL
{
    public partial class apoMicInVol : IAPOInterface
    {
        #region dB text boxes
        /// <summary>
        /// Enter in LdB/RdB: writes VolumeControl of the box's channel
        /// </summary>
        public void dBTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter is the only key acted on; other keys fall through with no effect.
            WritedBTextBox(sender, e, "VolumeControl", m_MinVol, m_MaxVol);
        }

        /// <summary>
        /// Enter in AALdB/AARdB: writes AAVolumeControl of the box's channel
        /// </summary>
        public void AAdBTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            WritedBTextBox(sender, e, "AAVolumeControl", m_AAMinVol, m_AAMaxVol);
        }

        /// <summary>
        /// On Enter: a dB value within [MinVol, MaxVol] is written to PropertyName of the box's channel
        /// and the page shows the driver's values again; else the range is told and the box shows the driver's value.
        /// </summary>
        private void WritedBTextBox(object sender, KeyEventArgs e, string PropertyName, float MinVol, float MaxVol)
        {
            DialogMessageBox dialogMessageBox;
            if (e.Key == Key.Enter)
            {
                float SetVol;
                object ReadBack = null;
                TextBox TxtBox_Sender = (TextBox)sender;
                TxtBox_Sender.Text = TxtBox_Sender.Text.Trim();
                int channel = Convert.ToInt32(TxtBox_Sender.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);

                // A lone "-" on Enter is left in the box with no write and no error, so typing a
                // negative value can go on when the range allows it.
                if (TxtBox_Sender.Text.Length == 1 && TxtBox_Sender.Text[0] == '-' && MinVol < 0)
                    return;

                try
                {
                    SetVol = Convert.ToSingle(TxtBox_Sender.Text, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                    // Out-of-range values are thrown into the catch block, so a parse failure, an
                    // out-of-range value and a failed driver write all show the same range
                    // message.
                    if (SetVol < MinVol || SetVol > MaxVol)
                        throw new Exception();

                    int setRes = GlobalClass.SetPropertyValue(EndpointObject.DevInfo, PropertyName, SetVol, new object[] { channel });
                    if (setRes != (int)Error.S_OK)
                        throw new Exception();

                    GetUIValue(null, null);
                }
                catch (Exception)
                {
                    dialogMessageBox = (DialogMessageBox)GlobalClass.DialogMessageBox;
                    dialogMessageBox.ShowMessageBox(MessageType.Error, String.Format((String)Application.Current.Resources["ml_MicInVol_VoldB_Range_Error"], MinVol, MaxVol), ((MainWindow)GlobalClass.MainWindow).m_UI);
                    GlobalClass.GetPropertyValue(EndpointObject.DevInfo, PropertyName, new object[] { channel }, ref ReadBack, typeof(float), 0f, false);
                    // The box shows the driver's value rounded to one decimal, e.g. -12.34 shows
                    // as "-12.3".
                    TxtBox_Sender.Text = Math.Round((float)ReadBack, 1).ToString(GlobalClass.NumberFormatBy_enUS.NumberFormat);
                }
            }
        }
        #endregion
    }
}

using System;
using System.IO;
using System.Windows;

namespace APO_CPL
{
    /// <summary>
    /// User presets: one file per preset in m_ProfilePath, named after the preset, holding the ten bands (EQ_Slider1..10) one per line
    /// </summary>
    public partial class apoSpeakerEQ
    {
        /// <summary>
        /// saves the driver's ten bands under the name in EQProfileName and lists it as the chosen preset
        /// </summary>
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            string name = m_EQProfileName.Text.Trim();
            // An empty name, or one with characters not allowed in a file name, is ignored without
            // any message.
            if (name.Equals("") || name.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
            {
                return;
            }

            string[] bands = new string[10];
            object value = null;
            for (int i = 0; i < bands.Length; i++)
            {
                // i = 0 reads EQ_Slider1, and i = 9 reads EQ_Slider10.
                GlobalClass.GetPropertyValue(DevInfo, "EQ_Slider" + (i + 1), null, ref value, typeof(int), 0);
                bands[i] = Convert.ToString(value, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            }
            // An existing preset with the same name is overwritten.
            File.WriteAllLines(m_ProfilePath + name, bands);

            // Detached so that reloading the list and selecting the new name does not read the
            // file back and apply it again.
            m_EQProfileList.SelectionChanged -= EQProfileList_SelectionChanged;
            LoadEQProfileList();
            m_EQProfileList.SelectedItem = name;
            m_EQProfileList.SelectionChanged += EQProfileList_SelectionChanged;
        }

        /// <summary>
        /// applies the preset chosen in EQProfileList to the driver and the sliders
        /// </summary>
        private void BtnUserDefine_Click(object sender, RoutedEventArgs e)
        {
            if (m_EQProfileList.SelectedItem == null)
            {
                return;
            }

            // The file must have at least ten lines, each an integer. Otherwise this throws.
            string[] bands = File.ReadAllLines(m_ProfilePath + (string)m_EQProfileList.SelectedItem);
            for (int i = 0; i < 10; i++)
            {
                GlobalClass.SetPropertyValue(DevInfo, "EQ_Slider" + (i + 1), Convert.ToInt32(bands[i], GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
            }
            GetUIValue(null, null);
        }

        /// <summary>
        /// deletes the preset chosen in EQProfileList
        /// </summary>
        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (m_EQProfileList.SelectedItem == null)
            {
                return;
            }

            File.Delete(m_ProfilePath + (string)m_EQProfileList.SelectedItem);
            // Reloading selects the first remaining preset while the handler is detached, so that
            // preset is shown but not applied.
            m_EQProfileList.SelectionChanged -= EQProfileList_SelectionChanged;
            LoadEQProfileList();
            m_EQProfileList.SelectionChanged += EQProfileList_SelectionChanged;
        }

        /// <summary>
        /// left empty, the name box shows the chosen preset's name again
        /// </summary>
        public void EQProfileName_LostFocus(object sender, RoutedEventArgs e)
        {
            if (m_EQProfileName.Text.Trim().Equals(""))
            {
                // With no preset chosen, Convert.ToString(null) gives an empty string.
                m_EQProfileName.Text = Convert.ToString(m_EQProfileList.SelectedItem, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            }
        }
    }
}

/*
 * Binds a microphone boost slider on the capture side to the endpoint property "BoostControl".
 * EventHandlerMapping finds the slider and its labels in the loaded UI. It reads indices 1, 2 and
 * 3 of the property to set the slider's maximum, minimum and step, then subscribes the change
 * handler. GetUIValue depends on those controls and loads the current value from index 0. Each
 * slider move writes its new value back to index 0. UnloadUI detaches the handler and clears the
 * control references, so mapping must run again before the next GetUIValue.
 */
namespace APO_CPL
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Collections.Generic;

    public class apoMicInBoost : IAPOInterface
    {
        private Slider m_Boost;
        private TextBox m_BoostValue;
        private TextBlock m_BoostLowValue;
        private TextBlock m_BoostHighValue;

        public apoMicInBoost()
        {
            Name = "MicInBoost";
            m_UIFileName = "apoMicInBoost.xaml";
            m_DataFlow = EDataFlow.eCapture;
            m_JackType = FormFactor.Mic;
            m_PropertySet = new Dictionary<int, ProfilePropertySet>();
            //Init constructor.
            m_PropertySet.Add((int)PropertyUsage.GET_DEFAULT_UI_VALUE, new ProfilePropertySet(
                "BoostControl", "", typeof(float),
                0f, "0", typeof(int)));
        }

        public override void GetUIValue(object arg1, object arg2)
        {
            object tmpValue = null;
            GlobalClass.GetPropertyValue(
                    EndpointObject.DevInfo,
                    "BoostControl",
                    new object[] { 0 },
                    ref tmpValue,
                    typeof(float),
                    (float)0, false);

            // The handler is detached while Value is assigned, so loading the device value does
            // not raise Boost_ValueChanged and write the same value straight back.
            m_Boost.ValueChanged -= Boost_ValueChanged;
            m_Boost.Value = Convert.ToSingle(tmpValue, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            m_Boost.ValueChanged += Boost_ValueChanged;
            // The text comes from m_Boost.Value rather than tmpValue, so it shows the value after
            // the slider has clamped it to its Minimum–Maximum range.
            m_BoostValue.Text = m_Boost.Value.ToString();
        }

        public override bool IsSupported(DEVICEINFO DevInfo)
        {
            object tmpValue = null;
            int hr;

            hr = GlobalClass.GetPropertyValue(
                        EndpointObject.DevInfo,
                        "BoostControl",
                        new object[] { 0 },
                        ref tmpValue,
                        typeof(float),
                        (float)0, false);

            // Support depends only on whether reading index 0 returns ERROR_SUCCESS; the value
            // that was read is discarded.
            return (hr == (int)GlobalClass.ProgramReturnCode.ERROR_SUCCESS) ? true : false;
        }

        public override void UnloadUI(object sender, RoutedEventArgs e)
        {
            // The handler is removed before m_BoostValue is cleared, so a late value change cannot
            // write through a null text box.
            m_Boost.ValueChanged -= Boost_ValueChanged;
            m_Boost = null;
            m_BoostValue = null;

            base.UnloadUI(sender, e);
        }

        public override int EventHandlerMapping()
        {
            object tmpObject = null;
            float fMax, fMin, fSmallChange;

            m_Boost = (Slider)m_UI.FindName("Boost");
            m_BoostValue = (TextBox)m_UI.FindName("BoostValue");

            m_BoostLowValue = (TextBlock)m_UI.FindName("BoostLowValue");
            m_BoostHighValue = (TextBlock)m_UI.FindName("BoostHighValue");

            // Max
            GlobalClass.GetPropertyValue(
                    EndpointObject.DevInfo,
                    "BoostControl",
                    new object[] { 1 },
                    ref tmpObject,
                    typeof(float),
                    (float)0, false);
            fMax = Convert.ToSingle(tmpObject, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            // Min
            GlobalClass.GetPropertyValue(
                    EndpointObject.DevInfo,
                    "BoostControl",
                    new object[] { 2 },
                    ref tmpObject,
                    typeof(float),
                    (float)0, false);
            fMin = Convert.ToSingle(tmpObject, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            // SmallChange
            GlobalClass.GetPropertyValue(
                    EndpointObject.DevInfo,
                    "BoostControl",
                    new object[] { 3 },
                    ref tmpObject,
                    typeof(float),
                    (float)0, false);
            fSmallChange = Convert.ToSingle(tmpObject, GlobalClass.NumberFormatBy_enUS.NumberFormat);

            // The number is placed in front of the label's existing text, e.g. fMin = -12 and text
            // "dB" give "-12 dB"; each repeated mapping on the same UI adds another prefix.
            m_BoostLowValue.Text = fMin.ToString() + " " + m_BoostLowValue.Text;
            m_BoostHighValue.Text = fMax.ToString() + " " + m_BoostHighValue.Text;

            m_Boost.Maximum = fMax;
            m_Boost.Minimum = fMin;


            // One step size serves the tick marks, arrow-key moves and page moves alike.
            m_Boost.TickFrequency = fSmallChange;
            m_Boost.SmallChange = fSmallChange;
            m_Boost.LargeChange = fSmallChange;
            // The handler is subscribed last, so any change to Value while Minimum and Maximum are
            // being set is not written to the device.
            m_Boost.ValueChanged += Boost_ValueChanged;

            //--- For Same UI Event Handler ---------------------------------------------------------------
            base.EventHandlerMapping();
            //---------------------------------------------------------------------------------------------

            return (int)GlobalClass.ProgramReturnCode.ERROR_SUCCESS;
        }

        private void Boost_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            float fSliderPosition = Convert.ToSingle(e.NewValue, GlobalClass.NumberFormatBy_enUS.NumberFormat);

            // The display is rounded but the unrounded float is stored, e.g. a slider at 3.6 shows
            // "4" while 3.6 is written to index 0.
            m_BoostValue.Text = Math.Round(fSliderPosition, 0).ToString();
            GlobalClass.SetPropertyValue(
                        EndpointObject.DevInfo,
                        "BoostControl",
                        fSliderPosition,
                        new object[] { 0 });
        }
    }
}

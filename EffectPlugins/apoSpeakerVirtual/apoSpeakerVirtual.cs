/*
 * Drives a WPF page that places eight speaker images around a listener on a canvas and stores each
 * speaker's bearing and distance as device properties through GlobalClass. Bearings are whole
 * degrees: 0 is straight up (front), positive values lie toward the right, and ±180 is behind.
 * Distances written by the page's own controls stay between MinDistance and MaxDistance.
 * EventHandlerMapping must run first: it looks up the controls, wires every handler and derives
 * the pixel scale. After that, GetUIValue reads the properties back and redraws the images, dB
 * labels and bars. Manual drags, whole-field rotation, a timer spin, dB step buttons and reset all
 * write new property values, sharing the angle and distance fields and the drag flags.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using System.Windows.Threading;


namespace APO_CPL
{
    /// <summary>
    /// This CPL uses to set virtual speaker
    /// </summary>
    public class apoSpeakerVirtual : IAPOInterface
    {
        /// <summary>
        /// Upper bound of a stored speaker distance. Image_MouseMove ignores pointer positions that
        /// round beyond it, and it also fixes the pixel scale in m_DistanceRatio.
        /// </summary>
        public const UInt32 MaxDistance = 50;
        /// <summary>
        /// Lower bound of a stored speaker distance. A speaker dragged closer is still drawn under
        /// the pointer but is stored at this value.
        /// </summary>
        public const UInt32 MinDistance = 19;
        /// <summary>
        /// Distance at which GetVirtualSpeakerVol's ratio (Zero_dB_Distance / distance)² equals 1,
        /// which shows as -3 after the fixed -3 offset.
        /// </summary>
        public const UInt32 Zero_dB_Distance = 28;
        /// <summary>
        /// Smallest whole-degree change that moves the reference angle during a whole-field drag.
        /// At 1, every non-zero step qualifies.
        /// </summary>
        public const int StepAngle = 1;
        
        /// <summary>
        /// The eight speaker images, looked up by name in EventHandlerMapping. Image_MouseMove
        /// tells them apart by their Name, so the XAML names must match its switch cases.
        /// </summary>
        private Image m_Center;
        private Image m_Woofer;
        private Image m_FrontLeft;
        private Image m_FrontRight;
        private Image m_BackLeft;
        private Image m_BackRight;
        private Image m_SideLeft;
        private Image m_SideRight;
        private Image m_Head;
        private Canvas m_SoundField;
        /// <summary>
        /// True while a mouse drag is in progress in either Manual or whole-field mode. It is
        /// cleared on mouse up, on capture loss and on every mode change.
        /// </summary>
        private bool m_Flag_Drag = false;
        /// <summary>
        /// While true, GetUIValue returns at once, so a property refresh during a manual drag
        /// cannot pull the speaker back to its stored position.
        /// </summary>
        private bool m_Flag_SettingByUI = false;
        private bool m_Flag_AngleSettingByUI = false;
        private bool m_Flag_DistanceSettingByUI = false;
        /// <summary>
        /// Pixels per distance unit, set in EventHandlerMapping. Multiplying a distance by it gives
        /// the image's offset from the field centre; dividing a pixel offset by it gives back a
        /// distance.
        /// </summary>
        private double m_DistanceRatio;
        /// <summary>
        /// Per-speaker level labels. Their text is the integer from GetVirtualSpeakerVol and is
        /// parsed again for the bars and by BtndBControl_Click, so it must stay a plain en-US
        /// number.
        /// </summary>
        private TextBlock m_C_dB;
        private TextBlock m_W_dB;
        private TextBlock m_LF_dB;
        private TextBlock m_RF_dB;
        private TextBlock m_LB_dB;
        private TextBlock m_RB_dB;
        private TextBlock m_LS_dB;
        private TextBlock m_RS_dB;
        /// <summary>
        /// Per-speaker level bars, each fed the same number shown in the matching label.
        /// </summary>
        private ProgressBar m_C_dB_Bar;
        private ProgressBar m_W_dB_Bar;
        private ProgressBar m_LF_dB_Bar;
        private ProgressBar m_RF_dB_Bar;
        private ProgressBar m_LB_dB_Bar;
        private ProgressBar m_RB_dB_Bar;
        private ProgressBar m_LS_dB_Bar;
        private ProgressBar m_RS_dB_Bar;

        /// <summary>
        /// Bearings in degrees, kept within -180..180 by every handler that changes them. The
        /// woofer bearing changes only through a manual drag, a reset or a reload.
        /// </summary>
        public Int32 m_Angle_LF = 0;
        private Int32 m_Angle_RF;
        private Int32 m_Angle_LB;
        private Int32 m_Angle_RB;
        private Int32 m_Angle_LS;
        private Int32 m_Angle_RS;
        private Int32 m_Angle_C;
        private Int32 m_Angle_W;

        /// <summary>
        /// Distances in units. Values written by a drag or the dB buttons lie between MinDistance
        /// and MaxDistance; values read from the properties are used as stored.
        /// </summary>
        private UInt32 m_Distance_LF;
        private UInt32 m_Distance_RF;
        private UInt32 m_Distance_LB;
        private UInt32 m_Distance_RB;
        private UInt32 m_Distance_LS;
        private UInt32 m_Distance_RS;
        private UInt32 m_Distance_C;
        private UInt32 m_Distance_W;

        private Button m_Reset;
        private Button m_BtnAdddB;
        private Button m_BtnSubdB;
        private RadioButton m_WiseArround;
        private RadioButton m_CounterClockwise;
        private RadioButton m_Clockwise;
        private RadioButton m_Manual;
        private CheckBox m_BtnEnableSpeakerShift;

        /// <summary>
        /// Rotation toggles. BtnClockwise_Click and BtnCounterClockwise_Click use them to tell a
        /// first click (start) from a second click (stop). While either toggle is set, GetUIValue
        /// ties the timer to the enable checkbox.
        /// </summary>
        private bool m_FlagCounterClockwise = false;
        private bool m_FlagClockwise = false;
        private bool m_FlagWiseArround = false;

        private double m_LastXPoint;
        /// <summary>
        /// Pointer bearing at the last applied step of a whole-field drag; each move turns the
        /// speakers by the difference from it.
        /// </summary>
        private double m_LastPosAngle;

        /// <summary>
        /// The larger of the widest and tallest speaker image. It is subtracted from the field
        /// width so that an image at MaxDistance stays inside the canvas.
        /// </summary>
        private double m_SpeakerUIMaxLength;
        /// <summary>
        /// Bearing, distance and property names of the speaker last moved by Image_MouseMove, which
        /// writes the properties out from these fields.
        /// </summary>
        private UInt32 m_SpeakerDistance;
        private Int32 m_SpeakerAngle;
        private string m_SpeakerAnglePropName;
        private string m_SpeakerDistancePropName;
        private Mutex m_Mutex_UIUpdate;
        /// <summary>
        /// Degree/radian factors: radians * m_180dividePI gives degrees, and degrees *
        /// m_PIdivide180 gives radians.
        /// </summary>
        private double m_180dividePI = 180 / Math.PI;
        private double m_PIdivide180 = Math.PI / 180;
        /// <summary>
        /// Spin direction for TurnArroundAnimation. A value of 0 adds a degree per tick (clockwise
        /// on screen); 1 subtracts one (counter-clockwise).
        /// </summary>
        private int m_AnimationDirection;
        /// <summary>
        /// Spin timer. Its Tick is wired once in the constructor, and its interval comes from the
        /// UI's Tag in EventHandlerMapping.
        /// </summary>
        private DispatcherTimer m_TimerClock;


        /// <summary>
        /// Declares the profile properties with their types and defaults, and the device this page
        /// targets. The angle and distance defaults here match those in GetUIValue and
        /// BtnReset_Click, so a change to one set must be made in all three.
        /// </summary>
        public apoSpeakerVirtual()
        {

            Name = "VirtualSpeaker";
            m_UIFileName = "apoSpeakerVirtual.xaml";

            // Keys 0..16 name the enable flag and the eight angle and eight distance properties,
            // each with a type and a default value.
            m_PropertySet = new Dictionary<int, ProfilePropertySet>();
            m_PropertySet.Add(0, new ProfilePropertySet("Enable_SS_LFX", "", typeof(UInt32), (UInt32)0));
            m_PropertySet.Add(1, new ProfilePropertySet("SS_LF_ANGLE", "", typeof(Int32), -45));
            m_PropertySet.Add(2, new ProfilePropertySet("SS_RF_ANGLE", "", typeof(Int32), 45));
            m_PropertySet.Add(3, new ProfilePropertySet("SS_LB_ANGLE", "", typeof(Int32), -135));
            m_PropertySet.Add(4, new ProfilePropertySet("SS_RB_ANGLE", "", typeof(Int32), 135));
            m_PropertySet.Add(5, new ProfilePropertySet("SS_LS_ANGLE", "", typeof(Int32), -90));
            m_PropertySet.Add(6, new ProfilePropertySet("SS_RS_ANGLE", "", typeof(Int32), 90));
            m_PropertySet.Add(7, new ProfilePropertySet("SS_C_ANGLE", "", typeof(Int32), 0));
            m_PropertySet.Add(8, new ProfilePropertySet("SS_LFE_ANGLE", "", typeof(Int32), 20));
            m_PropertySet.Add(9, new ProfilePropertySet("SS_LF_DIST", "", typeof(UInt32), (UInt32)30));
            m_PropertySet.Add(10, new ProfilePropertySet("SS_RF_DIST", "", typeof(UInt32), (UInt32)30));
            m_PropertySet.Add(11, new ProfilePropertySet("SS_LB_DIST", "", typeof(UInt32), (UInt32)30));
            m_PropertySet.Add(12, new ProfilePropertySet("SS_RB_DIST", "", typeof(UInt32), (UInt32)30));
            m_PropertySet.Add(13, new ProfilePropertySet("SS_LS_DIST", "", typeof(UInt32), (UInt32)30));
            m_PropertySet.Add(14, new ProfilePropertySet("SS_RS_DIST", "", typeof(UInt32), (UInt32)30));
            m_PropertySet.Add(15, new ProfilePropertySet("SS_C_DIST", "", typeof(UInt32), (UInt32)30));
            m_PropertySet.Add(16, new ProfilePropertySet("SS_LFE_DIST", "", typeof(UInt32), (UInt32)30));
            // Keys 17..20 leave the first name empty and carry the names of the four mode radio
            // buttons, typed Boolean with no default.
            m_PropertySet.Add(17, new ProfilePropertySet("", "WiseArround", typeof(Boolean)));
            m_PropertySet.Add(18, new ProfilePropertySet("", "CounterClockwise", typeof(Boolean)));
            m_PropertySet.Add(19, new ProfilePropertySet("", "Clockwise", typeof(Boolean)));
            m_PropertySet.Add(20, new ProfilePropertySet("", "Manual", typeof(Boolean)));

            EnablePropertyName = new string[1, 2];
            EnablePropertyName[0, 0] = "Enable_SS_LFX";
            EnablePropertyName[0, 1] = "EffectStatus_VSS";

            // Targets render endpoints whose form factor is speakers.
            DevInfo.DataFlow = EDataFlow.eRender;
            DevInfo.JackType = FormFactor.Speakers;
            m_Mutex_UIUpdate = new Mutex();
            m_TimerClock = new DispatcherTimer();

            // Wired once per instance. EventHandlerMapping only sets the interval, so repeated
            // mapping never stacks extra tick handlers.
            m_TimerClock.Tick += TurnArroundAnimation;
        }


        /// <summary>
        /// Reloads every speaker from the device properties and redraws the page. Images are placed
        /// by SetSpeakerPositionInUI, labels come from GetVirtualSpeakerVol, and bars are parsed
        /// from the labels. It then restarts the spin if a rotation radio and the enable box are
        /// both checked. It dereferences the controls and m_DistanceRatio, so EventHandlerMapping
        /// must have run first.
        /// </summary>
        public override void GetUIValue(object arg1, object arg2)
        {
            object PropVal = null;

            // A manual drag is in progress (see Image_MouseDown); refreshing now would redraw the
            // dragged speaker from its stored values.
            if (m_Flag_SettingByUI)
                return;

            // Reads the enable flag as UInt32 with default 0. Convert.ToBoolean then turns any
            // non-zero value into a checked box.
            GlobalClass.GetPropertyValue(DevInfo, "Enable_SS_LFX", null, ref PropVal, typeof(UInt32), (UInt32)0);

            m_BtnEnableSpeakerShift.IsChecked = Convert.ToBoolean(PropVal, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            // While a rotation toggle is active, the spin runs only when the effect is enabled, so
            // unchecking the box stops it on the next GetUIValue call.
            if (m_FlagClockwise || m_FlagCounterClockwise)
            {
                if (m_BtnEnableSpeakerShift.IsChecked == true)
                {
                    m_TimerClock.IsEnabled = true;
                }
                else
                {
                    m_TimerClock.IsEnabled = false;
                }
            }


            /* [Angle - LF] */
            GlobalClass.GetPropertyValue(DevInfo, "SS_LF_ANGLE", null, ref PropVal, typeof(Int32), -45);
            // These casts unbox, so each property must come back boxed as exactly Int32 (angles)
            // or UInt32 (distances); any other type throws InvalidCastException.
            m_Angle_LF = (Int32)PropVal;

            /* [Angle - RF] */
            GlobalClass.GetPropertyValue(DevInfo, "SS_RF_ANGLE", null, ref PropVal, typeof(Int32), 45);
            m_Angle_RF = (Int32)PropVal;

            /* [Angle - LB] */
            GlobalClass.GetPropertyValue(DevInfo, "SS_LB_ANGLE", null, ref PropVal, typeof(Int32), -135);
            m_Angle_LB = (Int32)PropVal;

            /* [Angle - RB] */
            GlobalClass.GetPropertyValue(DevInfo, "SS_RB_ANGLE", null, ref PropVal, typeof(Int32), 135);
            m_Angle_RB = (Int32)PropVal;

            /* [Angle - LS] */
            GlobalClass.GetPropertyValue(DevInfo, "SS_LS_ANGLE", null, ref PropVal, typeof(Int32), -90);
            m_Angle_LS = (Int32)PropVal;

            /* [Angle - RS] */
            GlobalClass.GetPropertyValue(DevInfo, "SS_RS_ANGLE", null, ref PropVal, typeof(Int32), 90);
            m_Angle_RS = (Int32)PropVal;

            /* [Angle - C] */
            GlobalClass.GetPropertyValue(DevInfo, "SS_C_ANGLE", null, ref PropVal, typeof(Int32), 0);
            m_Angle_C = (Int32)PropVal;

            /* [Angle - W] */
            GlobalClass.GetPropertyValue(DevInfo, "SS_LFE_ANGLE", null, ref PropVal, typeof(Int32), 20);
            m_Angle_W = (Int32)PropVal;

            /* [Distance - LF] */
            GlobalClass.GetPropertyValue(DevInfo, "SS_LF_DIST", null, ref PropVal, typeof(UInt32), (UInt32)(30)); // 距離預設: 30
            m_Distance_LF = (UInt32)PropVal;

            /* [Distance - RF] */
            GlobalClass.GetPropertyValue(DevInfo, "SS_RF_DIST", null, ref PropVal, typeof(UInt32), (UInt32)(30));
            m_Distance_RF = (UInt32)PropVal;

            /* [Distance - LB] */
            GlobalClass.GetPropertyValue(DevInfo, "SS_LB_DIST", null, ref PropVal, typeof(UInt32), (UInt32)(30));
            m_Distance_LB = (UInt32)PropVal;

            /* [Distance - RB] */
            GlobalClass.GetPropertyValue(DevInfo, "SS_RB_DIST", null, ref PropVal, typeof(UInt32), (UInt32)(30));
            m_Distance_RB = (UInt32)PropVal;

            /* [Distance - LS] */
            GlobalClass.GetPropertyValue(DevInfo, "SS_LS_DIST", null, ref PropVal, typeof(UInt32), (UInt32)(30));
            m_Distance_LS = (UInt32)PropVal;

            /* [Distance - RS] */
            GlobalClass.GetPropertyValue(DevInfo, "SS_RS_DIST", null, ref PropVal, typeof(UInt32), (UInt32)(30));
            m_Distance_RS = (UInt32)PropVal;

            /* [Distance - C] */
            GlobalClass.GetPropertyValue(DevInfo, "SS_C_DIST", null, ref PropVal, typeof(UInt32), (UInt32)(30));
            m_Distance_C = (UInt32)PropVal;

            /* [Distance - W] */
            GlobalClass.GetPropertyValue(DevInfo, "SS_LFE_DIST", null, ref PropVal, typeof(UInt32), (UInt32)(30));
            m_Distance_W = (UInt32)PropVal;


            // Images are placed from the freshly read values, so after this the fields and the
            // drawing match what the device stores.
            SetSpeakerPositionInUI(m_Distance_LF, m_Angle_LF, m_FrontLeft);
            SetSpeakerPositionInUI(m_Distance_RF, m_Angle_RF, m_FrontRight);
            SetSpeakerPositionInUI(m_Distance_LB, m_Angle_LB, m_BackLeft);
            SetSpeakerPositionInUI(m_Distance_RB, m_Angle_RB, m_BackRight);
            SetSpeakerPositionInUI(m_Distance_LS, m_Angle_LS, m_SideLeft);
            SetSpeakerPositionInUI(m_Distance_RS, m_Angle_RS, m_SideRight);
            SetSpeakerPositionInUI(m_Distance_C, m_Angle_C, m_Center);
            SetSpeakerPositionInUI(m_Distance_W, m_Angle_W, m_Woofer);

            // Example: a distance of 30 gives (28/30)² ≈ 0.871, then 20·log10 ≈ -1.20, minus 3 ≈
            // -4.20, shown as -4.
            m_C_dB.Text = GetVirtualSpeakerVol(m_Distance_C).ToString();
            m_W_dB.Text = GetVirtualSpeakerVol(m_Distance_W).ToString();
            m_LF_dB.Text = GetVirtualSpeakerVol(m_Distance_LF).ToString();
            m_RF_dB.Text = GetVirtualSpeakerVol(m_Distance_RF).ToString();
            m_LB_dB.Text = GetVirtualSpeakerVol(m_Distance_LB).ToString();
            m_RB_dB.Text = GetVirtualSpeakerVol(m_Distance_RB).ToString();
            m_LS_dB.Text = GetVirtualSpeakerVol(m_Distance_LS).ToString();
            m_RS_dB.Text = GetVirtualSpeakerVol(m_Distance_RS).ToString();
            // Each bar takes the integer from its label, parsed back with the en-US format.
            m_C_dB_Bar.Value = Convert.ToSingle(m_C_dB.Text, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            m_W_dB_Bar.Value = Convert.ToSingle(m_W_dB.Text, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            m_LF_dB_Bar.Value = Convert.ToSingle(m_LF_dB.Text, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            m_RF_dB_Bar.Value = Convert.ToSingle(m_RF_dB.Text, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            m_LB_dB_Bar.Value = Convert.ToSingle(m_LB_dB.Text, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            m_RB_dB_Bar.Value = Convert.ToSingle(m_RB_dB.Text, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            m_LS_dB_Bar.Value = Convert.ToSingle(m_LS_dB.Text, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            m_RS_dB_Bar.Value = Convert.ToSingle(m_RS_dB.Text, GlobalClass.NumberFormatBy_enUS.NumberFormat);

            // These checks read the radio buttons rather than the toggle flags. A page that opens
            // with a rotation mode checked and the effect enabled therefore resumes spinning.
            // Direction 1 is counter-clockwise and 0 is clockwise.
            if (m_CounterClockwise.IsChecked == true && m_BtnEnableSpeakerShift.IsChecked == true)
            {
                m_AnimationDirection = 1;
                m_TimerClock.IsEnabled = true;
            }
            if (m_Clockwise.IsChecked == true && m_BtnEnableSpeakerShift.IsChecked == true)
            {
                m_AnimationDirection = 0;
                m_TimerClock.IsEnabled = true;
            }

        }


        /// <summary>
        /// Stops the spin before the base unload, so no further ticks write angle properties once
        /// the page is gone.
        /// </summary>
        public override void UnloadUI(object sender, System.Windows.RoutedEventArgs e)
        {
            m_TimerClock.IsEnabled = false;
            base.UnloadUI(sender, e);
        }

        /// <summary>
        /// Starts a whole-field drag, but only when the WiseArround radio is checked. It captures
        /// the mouse to the canvas and records the pointer's bearing from the field centre as the
        /// reference for SoundField_MouseMove.
        /// </summary>
        private void SoundField_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (m_WiseArround.IsChecked == true)
            {
                Mouse.Capture((FrameworkElement)sender);
                m_Flag_Drag = true;

                Point PosXY4_SF = Mouse.GetPosition(m_SoundField);
                double SoundField_CenterX = m_SoundField.Width / 2;
                double SoundField_CenterY = m_SoundField.Height / 2;
                // Screen Y grows downward, so it is negated to get an upward Y before the angle is
                // computed.
                double xValue = PosXY4_SF.X - SoundField_CenterX;
                double yValue = -1 * (PosXY4_SF.Y - SoundField_CenterY);

                double dist = System.Math.Sqrt(xValue * xValue + yValue * yValue);
                // Asin of y/dist gives -90..90 degrees and cannot tell left from right;
                // GetQuadrantAngle resolves that into a bearing. A pointer exactly at the centre
                // has dist 0, which is treated as angle 0.
                m_LastPosAngle = System.Math.Asin(dist == 0 ? 0 : yValue / dist) * m_180dividePI;
                m_LastPosAngle = GetQuadrantAngle(xValue, yValue, m_LastPosAngle);

            }
        }

        /// <summary>
        /// Turns seven speakers (all but the woofer) together by the change in pointer bearing
        /// since the last applied step, then writes their angles. It runs only in WiseArround mode,
        /// during a drag started by SoundField_MouseDown.
        /// </summary>
        private void SoundField_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_WiseArround.IsChecked == true)
            {
                if (m_Flag_Drag)
                {
                    Point MousePos = Mouse.GetPosition(m_SoundField);

                    double SoundField_CenterX = m_SoundField.Width / 2;
                    double SoundField_CenterY = m_SoundField.Height / 2;
                    double xValue = MousePos.X - SoundField_CenterX;
                    double yValue = -1 * (MousePos.Y - SoundField_CenterY);

                    double dist = System.Math.Sqrt(xValue * xValue + yValue * yValue);
                    double MouseAngle = System.Math.Asin(dist == 0 ? 0 : yValue / dist) * m_180dividePI;
                    MouseAngle = GetQuadrantAngle(xValue, yValue, MouseAngle);

                    // The step is the new bearing minus the reference, rounded to whole degrees.
                    // Example: reference 30 and pointer 42.4 give 12.
                    Int32 step = -1 * Convert.ToInt32((m_LastPosAngle - MouseAngle), GlobalClass.NumberFormatBy_enUS.NumberFormat);
                    // Crossing the ±180 seam behind the listener gives a step near ±360, which
                    // this folds back. Example: reference 170 and pointer -175 give -345, then
                    // -345 + 360 = 15.
                    if (Math.Abs(step) > 180)
                        step -= 360 * Math.Sign(step);
                    // A sub-degree move rounds to 0 and leaves the reference unchanged, so slow
                    // movement still builds up to a whole degree.
                    if (step == 0)
                        return;

                    // With StepAngle at 1, every non-zero integer step passes, so the reference
                    // moves to the current bearing whenever a step is applied.
                    if (Math.Abs(step) >= StepAngle)
                    {
                        m_LastPosAngle = MouseAngle;
                    }


                    // Each angle is wrapped once by ±360 if it leaves -180..180. Example: 135 plus
                    // a step of 50 gives 185, minus 360 gives -175. One wrap suffices because the
                    // fold above limits the step to 180.
                    Int32 maxAngle = 180;
                    Int32 wrapAngle = 360 * Math.Sign(step);
                    m_LastXPoint = MousePos.X;
                    m_Angle_C += step;
                    if (Math.Abs(m_Angle_C) > maxAngle)
                        m_Angle_C -= wrapAngle;
                    m_Angle_LF += step;
                    if (Math.Abs(m_Angle_LF) > maxAngle)
                        m_Angle_LF -= wrapAngle;
                    m_Angle_RF += step;
                    if (Math.Abs(m_Angle_RF) > maxAngle)
                        m_Angle_RF -= wrapAngle;
                    m_Angle_LB += step;
                    if (Math.Abs(m_Angle_LB) > maxAngle)
                        m_Angle_LB -= wrapAngle;
                    m_Angle_RB += step;
                    if (Math.Abs(m_Angle_RB) > maxAngle)
                        m_Angle_RB -= wrapAngle;
                    m_Angle_LS += step;
                    if (Math.Abs(m_Angle_LS) > maxAngle)
                        m_Angle_LS -= wrapAngle;
                    m_Angle_RS += step;
                    if (Math.Abs(m_Angle_RS) > maxAngle)
                        m_Angle_RS -= wrapAngle;

                    // All seven angles are written on every applied step; the woofer keeps its
                    // angle.
                    GlobalClass.SetPropertyValue(DevInfo, "SS_C_ANGLE", m_Angle_C, null);
                    GlobalClass.SetPropertyValue(DevInfo, "SS_LF_ANGLE", m_Angle_LF, null);
                    GlobalClass.SetPropertyValue(DevInfo, "SS_RF_ANGLE", m_Angle_RF, null);
                    GlobalClass.SetPropertyValue(DevInfo, "SS_LB_ANGLE", m_Angle_LB, null);
                    GlobalClass.SetPropertyValue(DevInfo, "SS_RB_ANGLE", m_Angle_RB, null);
                    GlobalClass.SetPropertyValue(DevInfo, "SS_LS_ANGLE", m_Angle_LS, null);
                    GlobalClass.SetPropertyValue(DevInfo, "SS_RS_ANGLE", m_Angle_RS, null);
                }
            }
        }

        /// <summary>
        /// Releases the capture only in WiseArround mode, but clears m_Flag_Drag in any mode so
        /// that no drag outlives the button press.
        /// </summary>
        private void SoundField_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (m_WiseArround.IsChecked == true)
            {
                Mouse.Capture(null);
            }
            m_Flag_Drag = false;
        }

        /// <summary>
        /// Starts a manual drag of one speaker, only in Manual mode. It captures the mouse to that
        /// image and raises the image above the others. It also sets m_Flag_SettingByUI so
        /// GetUIValue will not redraw during the drag.
        /// </summary>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (m_Manual.IsChecked == true)
            {
                UIElement DragElement;


                DragElement = (UIElement)sender;
                m_Flag_Drag = true;
                Mouse.Capture(DragElement);
                // Int32.MaxValue keeps the dragged image on top; Speaker_LostMouseCapture puts it
                // back to 0.
                Canvas.SetZIndex(DragElement, Int32.MaxValue);

                Point PosXY4_SF = Mouse.GetPosition(m_SoundField);

                m_LastXPoint = PosXY4_SF.X;
                m_Flag_SettingByUI = true;

            }
        }

        /// <summary>
        /// Releasing the capture raises LostMouseCapture on the image, whose handler clears
        /// m_Flag_Drag and the Z-order. This handler clears only the UI-setting flag.
        /// </summary>
        private void Image_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (m_Manual.IsChecked == true)
            {
                Mouse.Capture(null);
                m_Flag_SettingByUI = false;
            }
        }

        /// <summary>
        /// Moves the dragged image under the pointer and stores its new bearing and distance. It
        /// also updates that speaker's label and bar and writes both properties. Positions are
        /// taken relative to the canvas, so bearing and distance are measured from the field
        /// centre.
        /// </summary>
        private void Image_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_Flag_Drag && m_Manual.IsChecked == true)
            {
                string AnglePropName = "";
                string DistancePropName = "";
                TextBlock dB_Txt = null;
                ProgressBar dB_Bar = null;

                FrameworkElement SpeakerUI = (FrameworkElement)sender;
                Point Pos = Mouse.GetPosition(m_SoundField);

                double Speaker_UI_CenterX = SpeakerUI.Width / 2;
                double Speaker_UI_CenterY = SpeakerUI.Height / 2;

                double SoundField_CenterX = m_SoundField.Width / 2;
                double SoundField_CenterY = m_SoundField.Height / 2;

                double xValue = Pos.X;
                double yValue = Pos.Y;

                double diff_X = xValue - SoundField_CenterX;
                double diff_Y = -1 * (yValue - SoundField_CenterY);

                // 角度: 弧度 * 180/π
                double dist = System.Math.Sqrt(diff_X * diff_X + diff_Y * diff_Y);
                // The arcsine is rounded to whole degrees before GetQuadrantAngle, so the stored
                // bearing is an integer. Example: a pointer 50 px right and 50 px up gives
                // asin(0.707) = 45, and GetQuadrantAngle returns 45 (front right).
                Int32 angle = Convert.ToInt32((System.Math.Asin(dist == 0 ? 0 : diff_Y / dist) * m_180dividePI), GlobalClass.NumberFormatBy_enUS.NumberFormat);

                angle = (Int32)GetQuadrantAngle(diff_X, diff_Y, angle);
                // The pixel distance from the centre, divided by m_DistanceRatio and rounded,
                // gives the distance in units.
                UInt32 dist_Value = Convert.ToUInt32((dist / m_DistanceRatio), GlobalClass.NumberFormatBy_enUS.NumberFormat);

                // Beyond MaxDistance the move is ignored entirely. The image stays where it was
                // and nothing is stored, so a speaker cannot be dragged out of the field.
                if (dist_Value > MaxDistance)
                {
                    return;
                }

                // The image's centre follows the pointer even inside MinDistance; only the stored
                // value is clamped below.
                Canvas.SetLeft(SpeakerUI, (Pos.X - Speaker_UI_CenterX));
                Canvas.SetTop(SpeakerUI, (Pos.Y - Speaker_UI_CenterY));

                // Example: a pointer 12 units from the centre stores 19, so the image sits nearer
                // than its stored distance until the next redraw.
                dist_Value = dist_Value < MinDistance ? MinDistance : dist_Value;
                dist_Value = dist_Value > MaxDistance ? MaxDistance : dist_Value;
                // The image's Name picks which fields, property names, label and bar to update.
                // Each image wired in EventHandlerMapping carries one of these names; any other
                // name would leave dB_Txt null.
                switch (SpeakerUI.Name)
                {
                    case "Center":
                        AnglePropName = "SS_C_ANGLE";
                        DistancePropName = "SS_C_DIST";
                        dB_Txt = m_C_dB;
                        dB_Bar = m_C_dB_Bar;
                        m_Angle_C = angle;
                        m_Distance_C = dist_Value;
                        break;
                    case "Woofer":
                        AnglePropName = "SS_LFE_ANGLE";
                        DistancePropName = "SS_LFE_DIST";
                        dB_Txt = m_W_dB;
                        dB_Bar = m_W_dB_Bar;
                        m_Angle_W = angle;
                        m_Distance_W = dist_Value;
                        break;
                    case "FrontLeft":
                        AnglePropName = "SS_LF_ANGLE";
                        DistancePropName = "SS_LF_DIST";
                        dB_Txt = m_LF_dB;
                        dB_Bar = m_LF_dB_Bar;
                        m_Angle_LF = angle;
                        m_Distance_LF = dist_Value;
                        break;
                    case "FrontRight":
                        AnglePropName = "SS_RF_ANGLE";
                        DistancePropName = "SS_RF_DIST";
                        dB_Txt = m_RF_dB;
                        dB_Bar = m_RF_dB_Bar;
                        m_Angle_RF = angle;
                        m_Distance_RF = dist_Value;
                        break;
                    case "BackLeft":
                        AnglePropName = "SS_LB_ANGLE";
                        DistancePropName = "SS_LB_DIST";
                        dB_Txt = m_LB_dB;
                        dB_Bar = m_LB_dB_Bar;
                        m_Angle_LB = angle;
                        m_Distance_LB = dist_Value;
                        break;
                    case "BackRight":
                        AnglePropName = "SS_RB_ANGLE";
                        DistancePropName = "SS_RB_DIST";
                        dB_Txt = m_RB_dB;
                        dB_Bar = m_RB_dB_Bar;
                        m_Angle_RB = angle;
                        m_Distance_RB = dist_Value;
                        break;
                    case "SideLeft":
                        AnglePropName = "SS_LS_ANGLE";
                        DistancePropName = "SS_LS_DIST";
                        dB_Txt = m_LS_dB;
                        dB_Bar = m_LS_dB_Bar;
                        m_Angle_LS = angle;
                        m_Distance_LS = dist_Value;
                        break;
                    case "SideRight":
                        AnglePropName = "SS_RS_ANGLE";
                        DistancePropName = "SS_RS_DIST";
                        dB_Txt = m_RS_dB;
                        dB_Bar = m_RS_dB_Bar;
                        m_Angle_RS = angle;
                        m_Distance_RS = dist_Value;
                        break;
                }

                // Copied to the shared fields, which the property writes below read.
                m_SpeakerAngle = angle;
                m_SpeakerDistance = dist_Value;
                m_SpeakerAnglePropName = AnglePropName;
                m_SpeakerDistancePropName = DistancePropName;

                // The label and bar use the clamped distance, so they match what is stored.
                dB_Txt.Text = GetVirtualSpeakerVol(dist_Value).ToString();
                dB_Bar.Value = Convert.ToSingle(dB_Txt.Text, GlobalClass.NumberFormatBy_enUS.NumberFormat);


                GlobalClass.SetPropertyValue(DevInfo, m_SpeakerAnglePropName, m_SpeakerAngle, null);
                GlobalClass.SetPropertyValue(DevInfo, m_SpeakerDistancePropName, m_SpeakerDistance, null);
            }
        }

        /// <summary>
        /// Places a speaker image so that its centre sits Distance * m_DistanceRatio pixels from
        /// the field centre at the given bearing. Adding 90 turns the bearing into an angle where
        /// 90 is up, and cos and sin are negated so bearing 0 lands above the centre and positive
        /// bearings land to the right. Example: bearing 90 becomes 180, giving x = +TempDist and y
        /// = 0, straight right.
        /// </summary>
        private void SetSpeakerPositionInUI(UInt32 Distance, Int32 Angle, FrameworkElement Speaker)
        {
            double TempDist = Distance * m_DistanceRatio;

            double SoundField_CenterX = m_SoundField.Width / 2;
            double SoundField_CenterY = m_SoundField.Height / 2;
            // Folds 90 + bearing back into -180..180; for example, 135 + 90 = 225 becomes -135.
            // Sin and cos give the same result either way.
            Angle = Angle + 90;
            if (Angle > 180)
                Angle = -(360 - Angle);

            double yPos = -1 * System.Math.Sin((Angle) * m_PIdivide180) * TempDist;
            double xPos = -1 * System.Math.Cos(Angle * m_PIdivide180) * TempDist;
            // Subtracts half the image size because Canvas.SetLeft and SetTop position the
            // top-left corner.
            xPos = xPos + SoundField_CenterX - Speaker.Width / 2;
            yPos = yPos + SoundField_CenterY - Speaker.Height / 2;

            Canvas.SetLeft(Speaker, xPos);
            Canvas.SetTop(Speaker, yPos);
        }


        /// <summary>
        /// Converts a distance to the displayed level in whole dB: (Zero_dB_Distance / Distance)²,
        /// capped at 2.37, then 20·log10 minus 3, which is in effect 40·log10(28 / Distance) - 3.
        /// Examples: 28 gives -3; 19 gives 2.17, then 3.74, shown as 4; 50 gives 0.314, then
        /// -13.07, shown as -13. BtndBControl_Click inverts this formula.
        /// </summary>
        private int GetVirtualSpeakerVol(UInt32 Distance)
        {
            float Value = (float)Zero_dB_Distance / Distance;
            Value = Value * Value;
            // The cap applies below about 18.2 units (28 / √2.37), so the level tops out at
            // 20·log10(2.37) - 3 ≈ 4.49, shown as 4. A distance of 0 divides to infinity and is
            // also capped.
            Value = Value > 2.37f ? 2.37f : Value;

            float vol = Convert.ToSingle(20 * Math.Log10(Value) - 3);
            // Convert.ToInt32 rounds to the nearest integer, with ties going to the even value.
            return Convert.ToInt32(vol, GlobalClass.NumberFormatBy_enUS.NumberFormat);
        }


        /// <summary>
        /// Returns to Manual mode, stops the spin, and writes the default bearings and a distance
        /// of 30 for all eight speakers. It changes only the properties, not the fields or images;
        /// those follow when GetUIValue next reads the properties.
        /// </summary>
        private void BtnReset_Click(object sender, RoutedEventArgs e)
        {
            m_FlagCounterClockwise = false;
            m_FlagClockwise = false;
            m_FlagWiseArround = false;
            m_Flag_Drag = false;

            // Setting IsChecked in code does not raise Click, so BtnManual_Click does not run; the
            // flags above are cleared here directly instead.
            m_Manual.IsChecked = true;
            m_TimerClock.IsEnabled = false;

            GlobalClass.SetPropertyValue(DevInfo, "SS_LF_ANGLE", -45, null);
            GlobalClass.SetPropertyValue(DevInfo, "SS_RF_ANGLE", 45, null);
            GlobalClass.SetPropertyValue(DevInfo, "SS_LB_ANGLE", -135, null);
            GlobalClass.SetPropertyValue(DevInfo, "SS_RB_ANGLE", 135, null);
            GlobalClass.SetPropertyValue(DevInfo, "SS_LS_ANGLE", -90, null);
            GlobalClass.SetPropertyValue(DevInfo, "SS_RS_ANGLE", 90, null);
            GlobalClass.SetPropertyValue(DevInfo, "SS_C_ANGLE", 0, null);
            GlobalClass.SetPropertyValue(DevInfo, "SS_LFE_ANGLE", 20, null);

            UInt32 Speaker_Distance = 30;
            GlobalClass.SetPropertyValue(DevInfo, "SS_LF_DIST", Speaker_Distance, null);
            GlobalClass.SetPropertyValue(DevInfo, "SS_RF_DIST", Speaker_Distance, null);
            GlobalClass.SetPropertyValue(DevInfo, "SS_LB_DIST", Speaker_Distance, null);
            GlobalClass.SetPropertyValue(DevInfo, "SS_RB_DIST", Speaker_Distance, null);
            GlobalClass.SetPropertyValue(DevInfo, "SS_LS_DIST", Speaker_Distance, null);
            GlobalClass.SetPropertyValue(DevInfo, "SS_RS_DIST", Speaker_Distance, null);
            GlobalClass.SetPropertyValue(DevInfo, "SS_C_DIST", Speaker_Distance, null);
            GlobalClass.SetPropertyValue(DevInfo, "SS_LFE_DIST", Speaker_Distance, null);
        }

        /// <summary>
        /// Writes the checkbox state as 1 or 0. Convert.ToUInt32 on a null IsChecked also gives 0.
        /// </summary>
        private void BtnEnableSpeakerShift_Click(object sender, RoutedEventArgs e)
        {
            GlobalClass.SetPropertyValue(DevInfo, "Enable_SS_LFX", Convert.ToUInt32(m_BtnEnableSpeakerShift.IsChecked, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);

        }

        /// <summary>
        /// Switches to whole-field drag mode: clears the rotation toggles and any drag, and stops
        /// the spin. The drag itself starts in SoundField_MouseDown.
        /// </summary>
        private void BtnWiseArround_Click(object sender, RoutedEventArgs e)
        {
            m_FlagCounterClockwise = false;
            m_FlagClockwise = false;
            m_FlagWiseArround = true;
            m_Flag_Drag = false;
            m_TimerClock.IsEnabled = false;
        }

        /// <summary>
        /// Switches to per-speaker drag mode with the same resets; Image_MouseDown checks this
        /// radio before starting a drag.
        /// </summary>
        private void BtnManual_Click(object sender, RoutedEventArgs e)
        {
            m_FlagCounterClockwise = false;
            m_FlagClockwise = false;
            m_FlagWiseArround = false;
            m_Flag_Drag = false;
            m_TimerClock.IsEnabled = false;
        }

        /// <summary>
        /// Toggles the counter-clockwise spin. A second click while it runs stops the timer and
        /// returns to Manual. Otherwise it clears the clockwise toggle and starts the timer without
        /// checking the enable box; GetUIValue applies that check on its next call.
        /// </summary>
        private void BtnCounterClockwise_Click(object sender, RoutedEventArgs e)
        {
            m_AnimationDirection = 1;
            if (m_FlagCounterClockwise)
            {
                m_FlagCounterClockwise = false;
                m_TimerClock.IsEnabled = false;
                m_Manual.IsChecked = true;
            }
            else
            {
                m_FlagCounterClockwise = true;
                m_FlagClockwise = false;
                m_TimerClock.IsEnabled = true;
            }
        }
        /// <summary>
        /// Clockwise counterpart of BtnCounterClockwise_Click, using direction 0.
        /// </summary>
        private void BtnClockwise_Click(object sender, RoutedEventArgs e)
        {
            m_AnimationDirection = 0;
            if (m_FlagClockwise)
            {
                m_FlagClockwise = false;
                m_TimerClock.IsEnabled = false;
                m_Manual.IsChecked = true;
            }
            else
            {
                m_FlagClockwise = true;
                m_FlagCounterClockwise = false;
                m_TimerClock.IsEnabled = true;
            }
            
        }
        /// <summary>
        /// Timer tick: turns seven speakers one degree in m_AnimationDirection and writes their
        /// angles. It moves no image itself; images are placed only by SetSpeakerPositionInUI from
        /// GetUIValue and by a manual drag.
        /// </summary>
        private void TurnArroundAnimation(object sender, EventArgs e)
        {
			switch (m_AnimationDirection)
            {
                // Clockwise: +1 per tick, with 181 wrapping to -179. The wrap tests for equality,
                // so it relies on the angles already lying in -180..180.
                case 0:
                    m_Angle_C += 1;
                    if (m_Angle_C == 181)
                        m_Angle_C = -179;
                    m_Angle_LF += 1;
                    if (m_Angle_LF == 181)
                        m_Angle_LF = -179;
                    m_Angle_RF += 1;
                    if (m_Angle_RF == 181)
                        m_Angle_RF = -179;
                    m_Angle_LB += 1;
                    if (m_Angle_LB == 181)
                        m_Angle_LB = -179;
                    m_Angle_RB += 1;
                    if (m_Angle_RB == 181)
                        m_Angle_RB = -179;
                    m_Angle_LS += 1;
                    if (m_Angle_LS == 181)
                        m_Angle_LS = -179;
                    m_Angle_RS += 1;
                    if (m_Angle_RS == 181)
                        m_Angle_RS = -179;
                    break;
				// Counter-clockwise: -1 per tick, with -181 wrapping to 179.
				case 1:
                    m_Angle_C -= 1;
                    if (m_Angle_C == -181)
                        m_Angle_C = 179;
                    m_Angle_LF -= 1;
                    if (m_Angle_LF == -181)
                        m_Angle_LF = 179;
                    m_Angle_RF -= 1;
                    if (m_Angle_RF == -181)
                        m_Angle_RF = 179;
                    m_Angle_LB -= 1;
                    if (m_Angle_LB == -181)
                        m_Angle_LB = 179;
                    m_Angle_RB -= 1;
                    if (m_Angle_RB == -181)
                        m_Angle_RB = 179;
                    m_Angle_LS -= 1;
                    if (m_Angle_LS == -181)
                        m_Angle_LS = 179;
                    m_Angle_RS -= 1;
                    if (m_Angle_RS == -181)
                        m_Angle_RS = 179;
                    break;
			}
            // The woofer angle is not part of the spin and is not written.
            GlobalClass.SetPropertyValue(DevInfo, "SS_LF_ANGLE", m_Angle_LF, null);
            GlobalClass.SetPropertyValue(DevInfo, "SS_RF_ANGLE", m_Angle_RF, null);
            GlobalClass.SetPropertyValue(DevInfo, "SS_LB_ANGLE", m_Angle_LB, null);
            GlobalClass.SetPropertyValue(DevInfo, "SS_RB_ANGLE", m_Angle_RB, null);
            GlobalClass.SetPropertyValue(DevInfo, "SS_C_ANGLE", m_Angle_C, null);
            GlobalClass.SetPropertyValue(DevInfo, "SS_LS_ANGLE", m_Angle_LS, null);
            GlobalClass.SetPropertyValue(DevInfo, "SS_RS_ANGLE", m_Angle_RS, null);
        }

        /// <summary>
        /// Turns an arcsine angle (-90..90 degrees) of the point (x, y), with y up, into a bearing:
        /// 0 straight up, positive clockwise, ±180 straight down. The two left-side branches first
        /// produce the usual counter-clockwise angle from +x in -180..180. Subtracting 90, wrapping
        /// and negating then gives 90 minus that angle.
        /// </summary>
        private double GetQuadrantAngle(double x, double y, double angle)
        {
            // Upper-left: asin gives 0..90, but the true angle is 180 minus it. Example: asin 30
            // becomes 150.
            if (x < 0 && y >= 0)
            {
                angle = 180 - angle;
            }
            // Lower-left: asin gives -90..0, and the true angle is -180 minus it. Example: -30
            // becomes -150.
            if (x < 0 && y < 0)
            {
                angle = -180 - angle;
            }
            // Examples: 150 - 90 = 60, negated to -60 (60 degrees left of front). -150 - 90 = -240
            // wraps to 120 and is negated to -120. Straight right: 0 - 90 = -90, negated to 90.
            angle -= 90;
            if (angle < -180)
                angle = 360 + angle;
            return (angle * -1);
        }


        private void BtndBControl_Click(object sender, RoutedEventArgs e)
        {
            // The step comes from the clicked button's Tag, parsed with the en-US format. A
            // positive sign moves speakers nearer (louder); a negative sign moves them farther.
            double TempValue = Convert.ToDouble(((FrameworkElement)sender).Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            UInt32 Distance;

            // Raises or lowers every speaker's level by the step by moving it nearer or farther,
            // inverting GetVirtualSpeakerVol. Value = 10^((label + step + 3)/20) equals
            // (28/distance)², so distance = 28/√Value. It reads the current labels, not the
            // distance fields, and writes only the properties. Example: label -4 with step +1
            // gives 10^0 = 1 and distance 28; step -1 gives 10^-0.1 ≈ 0.794, √ ≈ 0.891, distance ≈
            // 31.4, stored as 31. The same sequence repeats for each speaker below.
            double Value;
            ////////////Center////////////
            Value = Math.Pow(10, (Convert.ToSingle(m_C_dB.Text, GlobalClass.NumberFormatBy_enUS.NumberFormat) + TempValue + 3) / 20);
            // Same 2.37 cap as GetVirtualSpeakerVol. A target above about 4.49 dB therefore maps
            // to 28/√2.37 ≈ 18.2, which rounds to 18 and is then clamped to MinDistance.
            if (Value > 2.37f)
            {
                Value = 2.37f;
            }
            Value = Math.Sqrt(Value);
            // Convert.ToUInt32 rounds to the nearest integer, with ties going to the even value.
            Distance = Convert.ToUInt32(Zero_dB_Distance / Value, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            // Clamps only in the direction of the step. A louder request at or below MinDistance
            // stays at MinDistance; a quieter one at or beyond MaxDistance stays at MaxDistance.
            if ((Distance >= MaxDistance && TempValue < 0) || (Distance <= MinDistance && TempValue > 0))
            {
                Distance = Distance <= MinDistance ? MinDistance : MaxDistance;
            }
            else
            {   // Distance == m_Distance_C --> UI, APO will not change , so APO must change one Distence unit to check the result
                // When the rounded result equals the current distance, the distance still moves
                // one unit: nearer for a positive step, farther for a negative one. The prefix
                // --/++ changes the field as well as the value written.
                if (Distance == m_Distance_C)
                {
                    Distance = TempValue > 0 ? --m_Distance_C : ++m_Distance_C;
                }
            }

            // Only the property is written; the label and image follow on the next GetUIValue
            // call.
            GlobalClass.SetPropertyValue(DevInfo, "SS_C_DIST", Distance, null);

            ////////////Woofer////////////
            Value = Math.Pow(10, (Convert.ToSingle(m_W_dB.Text, GlobalClass.NumberFormatBy_enUS.NumberFormat) + TempValue + 3) / 20);
            // Woofer: the same steps, using m_W_dB and m_Distance_W and writing SS_LFE_DIST.
            if (Value > 2.37f)
            {
                Value = 2.37f;
            }
            Value = Math.Sqrt(Value);
            Distance = Convert.ToUInt32(Zero_dB_Distance / Value, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            if ((Distance >= MaxDistance && TempValue < 0) || (Distance <= MinDistance && TempValue > 0))
            {
                Distance = Distance <= MinDistance ? MinDistance : MaxDistance;
            }
            else
            {   // Distance == m_Distance_W --> UI, APO will not change , so APO must change one Distence unit to check the result
                if (Distance == m_Distance_W)
                {
                    Distance = TempValue > 0 ? --m_Distance_W : ++m_Distance_W;
                }
            }

            GlobalClass.SetPropertyValue(DevInfo, "SS_LFE_DIST", Distance, null);

            ////////////FL////////////
            Value = Math.Pow(10, (Convert.ToSingle(m_LF_dB.Text, GlobalClass.NumberFormatBy_enUS.NumberFormat) + TempValue + 3) / 20);
            if (Value > 2.37f)
            {
                Value = 2.37f;
            }
            Value = Math.Sqrt(Value);
            Distance = Convert.ToUInt32(Zero_dB_Distance / Value, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            if ((Distance >= MaxDistance && TempValue < 0) || (Distance <= MinDistance && TempValue > 0))
            {
                Distance = Distance <= MinDistance ? MinDistance : MaxDistance;
            }
            else
            {   // Distance == m_Distance_LF --> UI, APO will not change , so APO must change one Distence unit to check the result
                if (Distance == m_Distance_LF)
                {
                    Distance = TempValue > 0 ? --m_Distance_LF : ++m_Distance_LF;
                }
            }

            GlobalClass.SetPropertyValue(DevInfo, "SS_LF_DIST", Distance, null);

            ////////////FR////////////
            Value = Math.Pow(10, (Convert.ToSingle(m_RF_dB.Text, GlobalClass.NumberFormatBy_enUS.NumberFormat) + TempValue + 3) / 20);
            if (Value > 2.37f)
            {
                Value = 2.37f;
            }
            Value = Math.Sqrt(Value);
            Distance = Convert.ToUInt32(Zero_dB_Distance / Value, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            if ((Distance >= MaxDistance && TempValue < 0) || (Distance <= MinDistance && TempValue > 0))
            {
                Distance = Distance <= MinDistance ? MinDistance : MaxDistance;
            }
            else
            {   // Distance == m_Distance_RF --> UI, APO will not change , so APO must change one Distence unit to check the result
                if (Distance == m_Distance_RF)
                {
                    Distance = TempValue > 0 ? --m_Distance_RF : ++m_Distance_RF;
                }
            }

            GlobalClass.SetPropertyValue(DevInfo, "SS_RF_DIST", Distance, null);

            ////////////BL////////////
            Value = Math.Pow(10, (Convert.ToSingle(m_LB_dB.Text, GlobalClass.NumberFormatBy_enUS.NumberFormat) + TempValue + 3) / 20);
            if (Value > 2.37f)
            {
                Value = 2.37f;
            }
            Value = Math.Sqrt(Value);
            Distance = Convert.ToUInt32(Zero_dB_Distance / Value, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            if ((Distance >= MaxDistance && TempValue < 0) || (Distance <= MinDistance && TempValue > 0))
            {
                Distance = Distance <= MinDistance ? MinDistance : MaxDistance;
            }
            else
            {   // Distance == m_Distance_LB --> UI, APO will not change , so APO must change one Distence unit to check the result
                if (Distance == m_Distance_LB)
                {
                    Distance = TempValue > 0 ? --m_Distance_LB : ++m_Distance_LB;
                }
            }

            GlobalClass.SetPropertyValue(DevInfo, "SS_LB_DIST", Distance, null);

            ////////////BR////////////
            Value = Math.Pow(10, (Convert.ToSingle(m_RB_dB.Text, GlobalClass.NumberFormatBy_enUS.NumberFormat) + TempValue + 3) / 20);
            if (Value > 2.37f)
            {
                Value = 2.37f;
            }
            Value = Math.Sqrt(Value);
            Distance = Convert.ToUInt32(Zero_dB_Distance / Value, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            if ((Distance >= MaxDistance && TempValue < 0) || (Distance <= MinDistance && TempValue > 0))
            {
                Distance = Distance <= MinDistance ? MinDistance : MaxDistance;
            }
            else
            {   // Distance == m_Distance_RB --> UI, APO will not change , so APO must change one Distence unit to check the result
                if (Distance == m_Distance_RB)
                {
                    Distance = TempValue > 0 ? --m_Distance_RB : ++m_Distance_RB;
                }
            }

            GlobalClass.SetPropertyValue(DevInfo, "SS_RB_DIST", Distance, null);

            ////////////SL////////////
            Value = Math.Pow(10, (Convert.ToSingle(m_LS_dB.Text, GlobalClass.NumberFormatBy_enUS.NumberFormat) + TempValue + 3) / 20);
            if (Value > 2.37f)
            {
                Value = 2.37f;
            }
            Value = Math.Sqrt(Value);
            Distance = Convert.ToUInt32(Zero_dB_Distance / Value, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            if ((Distance >= MaxDistance && TempValue < 0) || (Distance <= MinDistance && TempValue > 0))
            {
                Distance = Distance <= MinDistance ? MinDistance : MaxDistance;
            }
            else
            {   // Distance == m_Distance_LS --> UI, APO will not change , so APO must change one Distence unit to check the result
                if (Distance == m_Distance_LS)
                {
                    Distance = TempValue > 0 ? --m_Distance_LS : ++m_Distance_LS;
                }
            }

            GlobalClass.SetPropertyValue(DevInfo, "SS_LS_DIST", Distance, null);

            ////////////SR////////////
            Value = Math.Pow(10, (Convert.ToSingle(m_RS_dB.Text, GlobalClass.NumberFormatBy_enUS.NumberFormat) + TempValue + 3) / 20);
            if (Value > 2.37f)
            {
                Value = 2.37f;
            }
            Value = Math.Sqrt(Value);
            Distance = Convert.ToUInt32(Zero_dB_Distance / Value, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            if ((Distance >= MaxDistance && TempValue < 0) || (Distance <= MinDistance && TempValue > 0))
            {
                Distance = Distance <= MinDistance ? MinDistance : MaxDistance;
            }
            else
            {   // Distance == m_Distance_RS --> UI, APO will not change , so APO must change one Distence unit to check the result
                if (Distance == m_Distance_RS)
                {
                    Distance = TempValue > 0 ? --m_Distance_RS : ++m_Distance_RS;
                }
            }

            GlobalClass.SetPropertyValue(DevInfo, "SS_RS_DIST", Distance, null);

            return;
        }

        /// <summary>
        /// Binds the page: looks up each named control in the loaded XAML, attaches every handler,
        /// then derives m_DistanceRatio and the spin interval before calling the base mapping.
        /// GetUIValue and all the handlers rely on the fields set here. Returns 0.
        /// </summary>
        public override Int32 EventHandlerMapping()
        {
            // FindName returns null for a missing name, and the cast then stores null. Every name
            // here must exist in the XAML, because the wiring below dereferences these fields.
            m_Center = (Image)m_UI.FindName("Center");
            m_Woofer = (Image)m_UI.FindName("Woofer");
            m_FrontLeft = (Image)m_UI.FindName("FrontLeft");
            m_FrontRight = (Image)m_UI.FindName("FrontRight");
            m_BackLeft = (Image)m_UI.FindName("BackLeft");
            m_BackRight = (Image)m_UI.FindName("BackRight");
            m_SideLeft = (Image)m_UI.FindName("SideLeft");
            m_SideRight = (Image)m_UI.FindName("SideRight");
            m_SoundField = (Canvas)m_UI.FindName("SoundField");
            m_Head = (Image)m_UI.FindName("Head");
            m_C_dB = (TextBlock)m_UI.FindName("C_dB");
            m_W_dB = (TextBlock)m_UI.FindName("W_dB");
            m_LF_dB = (TextBlock)m_UI.FindName("LF_dB");
            m_RF_dB = (TextBlock)m_UI.FindName("RF_dB");
            m_LB_dB = (TextBlock)m_UI.FindName("LB_dB");
            m_RB_dB = (TextBlock)m_UI.FindName("RB_dB");
            m_LS_dB = (TextBlock)m_UI.FindName("LS_dB");
            m_RS_dB = (TextBlock)m_UI.FindName("RS_dB");

            m_C_dB_Bar = (ProgressBar)m_UI.FindName("C_dB_Bar");
            m_W_dB_Bar = (ProgressBar)m_UI.FindName("W_dB_Bar");
            m_LF_dB_Bar = (ProgressBar)m_UI.FindName("LF_dB_Bar");
            m_RF_dB_Bar = (ProgressBar)m_UI.FindName("RF_dB_Bar");
            m_LB_dB_Bar = (ProgressBar)m_UI.FindName("LB_dB_Bar");
            m_RB_dB_Bar = (ProgressBar)m_UI.FindName("RB_dB_Bar");
            m_LS_dB_Bar = (ProgressBar)m_UI.FindName("LS_dB_Bar");
            m_RS_dB_Bar = (ProgressBar)m_UI.FindName("RS_dB_Bar");

            m_BtnEnableSpeakerShift = (CheckBox)m_UI.FindName("BtnEnableSpeakerShift");

            m_Reset = (Button)m_UI.FindName("Reset");
            m_BtnAdddB = (Button)m_UI.FindName("BtnAdddB");
            m_BtnSubdB = (Button)m_UI.FindName("BtnSubdB");

            m_WiseArround = (RadioButton)m_UI.FindName("WiseArround");
            m_CounterClockwise = (RadioButton)m_UI.FindName("CounterClockwise");
            m_Clockwise = (RadioButton)m_UI.FindName("Clockwise");
            m_Manual = (RadioButton)m_UI.FindName("Manual");

            // Adjust All DBVal
            m_BtnAdddB.Click -= new RoutedEventHandler(BtndBControl_Click);
            // Each handler is removed before it is added, so calling this method again leaves
            // exactly one subscription; removing a handler that was never added does nothing.
            m_BtnAdddB.Click += new RoutedEventHandler(BtndBControl_Click);

            m_BtnSubdB.Click -= new RoutedEventHandler(BtndBControl_Click);
            m_BtnSubdB.Click += new RoutedEventHandler(BtndBControl_Click);

            // Speaker DragEvent
            m_Center.MouseLeftButtonDown -= new MouseButtonEventHandler(Image_MouseDown);
            m_Woofer.MouseLeftButtonDown -= new MouseButtonEventHandler(Image_MouseDown);
            m_FrontLeft.MouseLeftButtonDown -= new MouseButtonEventHandler(Image_MouseDown);
            m_FrontRight.MouseLeftButtonDown -= new MouseButtonEventHandler(Image_MouseDown);
            m_BackLeft.MouseLeftButtonDown -= new MouseButtonEventHandler(Image_MouseDown);
            m_BackRight.MouseLeftButtonDown -= new MouseButtonEventHandler(Image_MouseDown);
            m_SideLeft.MouseLeftButtonDown -= new MouseButtonEventHandler(Image_MouseDown);
            m_SideRight.MouseLeftButtonDown -= new MouseButtonEventHandler(Image_MouseDown);

            m_Center.MouseLeftButtonDown += new MouseButtonEventHandler(Image_MouseDown);
            m_Woofer.MouseLeftButtonDown += new MouseButtonEventHandler(Image_MouseDown);
            m_FrontLeft.MouseLeftButtonDown += new MouseButtonEventHandler(Image_MouseDown);
            m_FrontRight.MouseLeftButtonDown += new MouseButtonEventHandler(Image_MouseDown);
            m_BackLeft.MouseLeftButtonDown += new MouseButtonEventHandler(Image_MouseDown);
            m_BackRight.MouseLeftButtonDown += new MouseButtonEventHandler(Image_MouseDown);
            m_SideLeft.MouseLeftButtonDown += new MouseButtonEventHandler(Image_MouseDown);
            m_SideRight.MouseLeftButtonDown += new MouseButtonEventHandler(Image_MouseDown);

            m_Center.MouseLeftButtonUp -= new MouseButtonEventHandler(Image_MouseUp);
            m_Woofer.MouseLeftButtonUp -= new MouseButtonEventHandler(Image_MouseUp);
            m_FrontLeft.MouseLeftButtonUp -= new MouseButtonEventHandler(Image_MouseUp);
            m_FrontRight.MouseLeftButtonUp -= new MouseButtonEventHandler(Image_MouseUp);
            m_BackLeft.MouseLeftButtonUp -= new MouseButtonEventHandler(Image_MouseUp);
            m_BackRight.MouseLeftButtonUp -= new MouseButtonEventHandler(Image_MouseUp);
            m_SideLeft.MouseLeftButtonUp -= new MouseButtonEventHandler(Image_MouseUp);
            m_SideRight.MouseLeftButtonUp -= new MouseButtonEventHandler(Image_MouseUp);

            m_Center.MouseLeftButtonUp += new MouseButtonEventHandler(Image_MouseUp);
            m_Woofer.MouseLeftButtonUp += new MouseButtonEventHandler(Image_MouseUp);
            m_FrontLeft.MouseLeftButtonUp += new MouseButtonEventHandler(Image_MouseUp);
            m_FrontRight.MouseLeftButtonUp += new MouseButtonEventHandler(Image_MouseUp);
            m_BackLeft.MouseLeftButtonUp += new MouseButtonEventHandler(Image_MouseUp);
            m_BackRight.MouseLeftButtonUp += new MouseButtonEventHandler(Image_MouseUp);
            m_SideLeft.MouseLeftButtonUp += new MouseButtonEventHandler(Image_MouseUp);
            m_SideRight.MouseLeftButtonUp += new MouseButtonEventHandler(Image_MouseUp);

            m_Center.LostMouseCapture -= new MouseEventHandler(Speaker_LostMouseCapture);
            m_Woofer.LostMouseCapture -= new MouseEventHandler(Speaker_LostMouseCapture);
            m_FrontLeft.LostMouseCapture -= new MouseEventHandler(Speaker_LostMouseCapture);
            m_FrontRight.LostMouseCapture -= new MouseEventHandler(Speaker_LostMouseCapture);
            m_BackLeft.LostMouseCapture -= new MouseEventHandler(Speaker_LostMouseCapture);
            m_BackRight.LostMouseCapture -= new MouseEventHandler(Speaker_LostMouseCapture);
            m_SideLeft.LostMouseCapture -= new MouseEventHandler(Speaker_LostMouseCapture);
            m_SideRight.LostMouseCapture -= new MouseEventHandler(Speaker_LostMouseCapture);

            m_Center.LostMouseCapture += new MouseEventHandler(Speaker_LostMouseCapture);
            m_Woofer.LostMouseCapture += new MouseEventHandler(Speaker_LostMouseCapture);
            m_FrontLeft.LostMouseCapture += new MouseEventHandler(Speaker_LostMouseCapture);
            m_FrontRight.LostMouseCapture += new MouseEventHandler(Speaker_LostMouseCapture);
            m_BackLeft.LostMouseCapture += new MouseEventHandler(Speaker_LostMouseCapture);
            m_BackRight.LostMouseCapture += new MouseEventHandler(Speaker_LostMouseCapture);
            m_SideLeft.LostMouseCapture += new MouseEventHandler(Speaker_LostMouseCapture);
            m_SideRight.LostMouseCapture += new MouseEventHandler(Speaker_LostMouseCapture);

            m_Center.MouseMove -= new MouseEventHandler(Image_MouseMove);
            m_Woofer.MouseMove -= new MouseEventHandler(Image_MouseMove);
            m_FrontLeft.MouseMove -= new MouseEventHandler(Image_MouseMove);
            m_FrontRight.MouseMove -= new MouseEventHandler(Image_MouseMove);
            m_BackLeft.MouseMove -= new MouseEventHandler(Image_MouseMove);
            m_BackRight.MouseMove -= new MouseEventHandler(Image_MouseMove);
            m_SideLeft.MouseMove -= new MouseEventHandler(Image_MouseMove);
            m_SideRight.MouseMove -= new MouseEventHandler(Image_MouseMove);

            m_Center.MouseMove += new MouseEventHandler(Image_MouseMove);
            m_Woofer.MouseMove += new MouseEventHandler(Image_MouseMove);
            m_FrontLeft.MouseMove += new MouseEventHandler(Image_MouseMove);
            m_FrontRight.MouseMove += new MouseEventHandler(Image_MouseMove);
            m_BackLeft.MouseMove += new MouseEventHandler(Image_MouseMove);
            m_BackRight.MouseMove += new MouseEventHandler(Image_MouseMove);
            m_SideLeft.MouseMove += new MouseEventHandler(Image_MouseMove);
            m_SideRight.MouseMove += new MouseEventHandler(Image_MouseMove);

            // Radio 按鈕
            m_Reset.Click -= new RoutedEventHandler(BtnReset_Click);
            m_WiseArround.Click -= new RoutedEventHandler(BtnWiseArround_Click);
            m_CounterClockwise.Click -= new RoutedEventHandler(BtnCounterClockwise_Click);
            m_Clockwise.Click -= new RoutedEventHandler(BtnClockwise_Click);
            m_Manual.Click -= new RoutedEventHandler(BtnManual_Click);

            m_Reset.Click += new RoutedEventHandler(BtnReset_Click);
            m_WiseArround.Click += new RoutedEventHandler(BtnWiseArround_Click);
            m_CounterClockwise.Click += new RoutedEventHandler(BtnCounterClockwise_Click);
            m_Clockwise.Click += new RoutedEventHandler(BtnClockwise_Click);
            m_Manual.Click += new RoutedEventHandler(BtnManual_Click);

            m_BtnEnableSpeakerShift.Click -= new RoutedEventHandler(BtnEnableSpeakerShift_Click);
            m_BtnEnableSpeakerShift.Click += new RoutedEventHandler(BtnEnableSpeakerShift_Click);

            m_SoundField.MouseDown -= new MouseButtonEventHandler(SoundField_MouseDown);
            m_SoundField.MouseDown += new MouseButtonEventHandler(SoundField_MouseDown);
            m_SoundField.MouseUp -= new MouseButtonEventHandler(SoundField_MouseUp);
            m_SoundField.MouseUp += new MouseButtonEventHandler(SoundField_MouseUp);
            m_SoundField.MouseMove -= new MouseEventHandler(SoundField_MouseMove);
            m_SoundField.MouseMove += new MouseEventHandler(SoundField_MouseMove);

            // Largest width and height across the eight speaker images; the Head image does not
            // count.
            double MaxLength;
            MaxLength = Math.Max(m_Center.Width, m_Woofer.Width);
            MaxLength = Math.Max(MaxLength, m_FrontLeft.Width);
            MaxLength = Math.Max(MaxLength, m_FrontRight.Width);
            MaxLength = Math.Max(MaxLength, m_BackLeft.Width);
            MaxLength = Math.Max(MaxLength, m_BackRight.Width);
            MaxLength = Math.Max(MaxLength, m_SideLeft.Width);
            MaxLength = Math.Max(MaxLength, m_SideRight.Width);

            double MaxHeight;
            MaxHeight = Math.Max(m_Center.Height, m_Woofer.Height);
            MaxHeight = Math.Max(MaxHeight, m_FrontLeft.Height);
            MaxHeight = Math.Max(MaxHeight, m_FrontRight.Height);
            MaxHeight = Math.Max(MaxHeight, m_BackLeft.Height);
            MaxHeight = Math.Max(MaxHeight, m_BackRight.Height);
            MaxHeight = Math.Max(MaxHeight, m_SideLeft.Height);
            MaxHeight = Math.Max(MaxHeight, m_SideRight.Height);

            m_SpeakerUIMaxLength = Math.Max(MaxLength, MaxHeight);
            // Half the usable width divided by MaxDistance. Example: a 400-pixel field with
            // 40-pixel images gives (400 - 40) / 2 / 50 = 3.6 pixels per unit. Distance 30 then
            // sits 108 pixels from the centre, and 50 reaches 180, keeping a whole image inside
            // the edge. Only Width enters the ratio, and the same scale applies vertically.
            m_DistanceRatio = (m_SoundField.Width - m_SpeakerUIMaxLength) / 2 / MaxDistance;

            // The UI root's Tag gives the tick interval in milliseconds. A null Tag yields 0, and
            // a Tag that is not an integer string throws here.
            m_TimerClock.Interval = new TimeSpan(0, 0, 0, 0, Convert.ToInt32(m_UI.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat));

            base.EventHandlerMapping();
            return 0;
        }

        /// <summary>
        /// Ends any drag whenever an image loses capture, whether by its own mouse up or by capture
        /// moving elsewhere. It clears both drag flags so GetUIValue resumes refreshing, and in
        /// Manual mode it drops the image back to Z-index 0.
        /// </summary>
        private void Speaker_LostMouseCapture(object sender, MouseEventArgs e)
        {
            // e.Source is the image that raised the event. The as-cast gives null for any other
            // source, which skips the Z-order reset.
            Image Speaker = e.Source as Image;
            m_Flag_Drag = false;
            m_Flag_SettingByUI = false;
            if (Speaker != null && m_Manual.IsChecked == true)
            {
                Panel.SetZIndex(Speaker, 0);
            }
        }

    }
}

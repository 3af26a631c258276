/*
 * Presents a WPF speaker configuration page for a render device and drives a channel-by-channel
 * test tone sequence. The constructor registers the device properties and their defaults.
 * EventHandlerMapping looks up the XAML controls and wires their handlers, and GetUIValue reads
 * the device properties back into the controls. The control handlers write each change straight to
 * the device through GlobalClass.SetPropertyValue. Test playback shares a queue of channel masks
 * and three flags between the click handlers, GetUIValue and PlayTestSound: a click fills the
 * queue and calls GetUIValue, which plays the last entry, and each later STOP broadcast into
 * GetUIValue plays the next one until the queue is empty.
 */
using System;
using System.Collections;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace APO_CPL
{
    /// <summary>
    /// Extends IAPOInterface and overrides GetUIValue, UnloadUI and EventHandlerMapping. Every
    /// control field stays null until EventHandlerMapping runs, so it must come before GetUIValue
    /// or any handler.
    /// </summary>
    public class apoSpeakerSetting : IAPOInterface
    {
        #region "Private variables"

        // Local Variables
        private RadioButton m_HeadPhone;
        private RadioButton m_Channels2;
        private RadioButton m_Channels4;
        private RadioButton m_Channels6;
        private RadioButton m_Channels8;
        private CheckBox    m_SideBackSwap;
        private CheckBox    m_WooferCenterSwap;
        private CheckBox    m_ChannelCopy;
        private Slider      m_DelayCenter;
        private Slider      m_DelayBack;
        private Slider      m_DelaySide;
        private Label       m_DelayTimeCenter;
        private Label       m_DelayTimeSide;
        private Label       m_DelayTimeBack;
        private Button      m_BtnSpeakerTest;
        /// <summary>
        /// Channel count last read from or written to DevChannelNumControl. 0 selects the headphone
        /// view, and 0, 2, 4, 6 or 8 pick the test order in BtnSpeakerTest_Click.
        /// </summary>
        private UInt32      m_ChannelNumber;
        private RadioButton m_ImgLF;
        private RadioButton m_ImgRF;
        private RadioButton m_ImgLB;
        private RadioButton m_ImgRB;
        private RadioButton m_ImgLS;
        private RadioButton m_ImgRS;
        private RadioButton m_ImgCenter;
        private RadioButton m_ImgWoofer;
        private RadioButton m_LHP;
        private RadioButton m_RHP;
        private RadioButton m_LastPlayChannel;
        private Border      m_SpeakerTestView;
        private Border      m_HeadphoneTestView;
        private Border      m_AreaTimeDelay;
        /// <summary>
        /// Set only after ConfLib.PlayTestSound returns on the dispatcher, and cleared by a STOP
        /// broadcast or a reset. PlayTestSound checks it to decide whether the current sound must
        /// be stopped first.
        /// </summary>
        private bool        m_IsPlaying;
        /// <summary>
        /// Marks that PlayTestSound itself stopped a sound, so the next GetUIValue call only clears
        /// this flag and neither advances nor resets the queue.
        /// </summary>
        private bool        m_IsStoping;
        /// <summary>
        /// Set by the test click handlers so that the GetUIValue call they make plays the first
        /// queued channel even though no STOP arrived.
        /// </summary>
        private bool        m_IsStartPlaying;
        /// <summary>
        /// Channel mask and file for the pending playback. PlayTestSound stores them here because
        /// the dispatcher callback takes no arguments.
        /// </summary>
        private UInt32      m_ChannelMask;
        private string      m_WaveFileName;
        /// <summary>
        /// Channel masks still to be tested, consumed from the end, so every list is built in
        /// reverse play order.
        /// </summary>
        private ArrayList   m_PlayTestSoundOrder;

        #endregion

        /// <summary>
        /// Targets a render device with a speaker form factor, names the XAML layout, and registers
        /// six properties under keys 0 to 5 with their default values. The five Enable and
        /// EXControl names are also listed in EnablePropertyName, whose second column is empty in
        /// every row.
        /// </summary>
        public apoSpeakerSetting()
        {
            this.Name = "SpeakerSetting";
            m_UIFileName = "apoSpeakerSetting.xaml";
            DevInfo.DataFlow = EDataFlow.eRender;
            DevInfo.JackType = FormFactor.Speakers;
            m_PlayTestSoundOrder = new ArrayList();

            //This UI element includes properties existing in APOInterface
            this.m_PropertySet = new System.Collections.Generic.Dictionary<int, ISkinUIElement.ProfilePropertySet>();
            // DevChannelNumControl is the only UInt16 entry, defaulting to 2, which matches the
            // UInt16 reads in GetUIValue and ChannelNumber_Click.
            this.m_PropertySet.Add(0, new ISkinUIElement.ProfilePropertySet("DevChannelNumControl", "", typeof(UInt16), (UInt16)2, "", null));
            this.m_PropertySet.Add(1, new ISkinUIElement.ProfilePropertySet("Enable_SwapSrBk_LFX", "", typeof(UInt32), (UInt32)0, "", null));
            this.m_PropertySet.Add(2, new ISkinUIElement.ProfilePropertySet("Enable_SwapLfeCn_LFX", "", typeof(UInt32), (UInt32)0, "", null));
            this.m_PropertySet.Add(3, new ISkinUIElement.ProfilePropertySet("Enable_Channel_COPY_LFX", "", typeof(UInt32), (UInt32)0, "", null));
            this.m_PropertySet.Add(4, new ISkinUIElement.ProfilePropertySet("Enable_SMART_VOLUME_GFX", "", typeof(UInt32), (UInt32)0, "", null));
            this.m_PropertySet.Add(5, new ISkinUIElement.ProfilePropertySet("EXControl", "", typeof(UInt32), (UInt32)0, "", null));
            m_IsPlaying = false;
            m_IsStoping = false;
            m_IsStartPlaying = false;
            this.EnablePropertyName = new string[5, 2]
            {
                { "Enable_SwapSrBk_LFX", "" },
                { "Enable_SwapLfeCn_LFX", "" },
                { "Enable_Channel_COPY_LFX", "" },
                { "Enable_SMART_VOLUME_GFX", "" },
                { "EXControl", "" }
            };
        }

        /// <summary>
        /// Refreshes every control from the device and then advances the test sound sequence. arg1
        /// carries a broadcast event number; a null arg1 converts to 0, and -1 forces a reset. arg2
        /// is not read.
        /// </summary>
        public override void GetUIValue(object arg1, object arg2)
        {
            object obj = null;
            int iRet;
            int iIsSupportState;

            // Each of the four probes asks whether a 16-bit, 44100 Hz stream with 2, 4, 6 or 8
            // channels is supported. A result of exactly 1 enables that radio button, and anything
            // else disables it. obj is reused for every read in this method.
            iRet = GlobalClass.GetPropertyValue(DevInfo, "IsSupportFormat", new object[] { (UInt16)2, (UInt16)16, (UInt32)44100 }, ref obj, typeof(int), 0);
            iIsSupportState = Convert.ToInt32(obj, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            if (iIsSupportState == 1)
                m_Channels2.IsEnabled = true;
            else
                m_Channels2.IsEnabled = false;

            iRet = GlobalClass.GetPropertyValue(DevInfo, "IsSupportFormat", new object[] { (UInt16)4, (UInt16)16, (UInt32)44100 }, ref obj, typeof(int), 0);
            iIsSupportState = Convert.ToInt32(obj, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            if (iIsSupportState == 1)
                m_Channels4.IsEnabled = true;
            else
                m_Channels4.IsEnabled = false;

            iRet = GlobalClass.GetPropertyValue(DevInfo, "IsSupportFormat", new object[] { (UInt16)6, (UInt16)16, (UInt32)44100 }, ref obj, typeof(int), 0);
            iIsSupportState = Convert.ToInt32(obj, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            if (iIsSupportState == 1)
                m_Channels6.IsEnabled = true;
            else
                m_Channels6.IsEnabled = false;

            iRet = GlobalClass.GetPropertyValue(DevInfo, "IsSupportFormat", new object[] { (UInt16)8, (UInt16)16, (UInt32)44100 }, ref obj, typeof(int), 0);
            iIsSupportState = Convert.ToInt32(obj, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            if (iIsSupportState == 1)
                m_Channels8.IsEnabled = true;
            else
                m_Channels8.IsEnabled = false;

            //Get Initial Status
            GlobalClass.GetPropertyValue(DevInfo, "Enable_SwapSrBk_LFX", null, ref obj, typeof(UInt32), (UInt32)0, true);
            m_SideBackSwap.IsChecked = Convert.ToBoolean(obj, GlobalClass.NumberFormatBy_enUS.NumberFormat);

            GlobalClass.GetPropertyValue(DevInfo, "Enable_SwapLfeCn_LFX", null, ref obj, typeof(UInt32), (UInt32)0, true);
            m_WooferCenterSwap.IsChecked = Convert.ToBoolean(obj, GlobalClass.NumberFormatBy_enUS.NumberFormat);

            GlobalClass.GetPropertyValue(DevInfo, "Enable_Channel_COPY_LFX", null, ref obj, typeof(UInt32), (UInt32)0, true);
            m_ChannelCopy.IsChecked = Convert.ToBoolean(obj, GlobalClass.NumberFormatBy_enUS.NumberFormat);

            UInt32 nStatus;
            GlobalClass.GetPropertyValue(DevInfo, "DevChannelNumControl", null, ref obj, typeof(UInt16), (UInt16)2, false);
            nStatus = Convert.ToUInt16(obj, GlobalClass.NumberFormatBy_enUS.NumberFormat);

            // Baseline for any layout: channel copy enabled, both swaps disabled, and the speaker
            // view shown with every icon visible. The switch only hides or enables things on top
            // of this, so an unlisted count such as 3 leaves all icons visible and no channel
            // radio checked.
            m_ChannelCopy.IsEnabled = true;
            m_SideBackSwap.IsEnabled = false;
            m_WooferCenterSwap.IsEnabled = false;
            m_ChannelNumber = nStatus;
            m_SpeakerTestView.Visibility = Visibility.Visible;
            m_HeadphoneTestView.Visibility = Visibility.Hidden;
            m_ImgLB.Visibility = Visibility.Visible;
            m_ImgRB.Visibility = Visibility.Visible;
            m_ImgLS.Visibility = Visibility.Visible;
            m_ImgRS.Visibility = Visibility.Visible;
            m_ImgCenter.Visibility = Visibility.Visible;
            m_ImgWoofer.Visibility = Visibility.Visible;

            switch (nStatus)
            {
                // 0 means headphones: the headphone test view replaces the speaker view, and
                // channel copy is disabled.
                case 0:
                    m_SpeakerTestView.Visibility = Visibility.Hidden;
                    m_HeadphoneTestView.Visibility = Visibility.Visible;
                    m_ChannelCopy.IsEnabled = false;
                    break;
                // Stereo keeps only the front left and right icons visible and disables channel
                // copy.
                case 2:
                    m_Channels2.IsChecked = true;
                    m_ImgLB.Visibility = Visibility.Hidden;
                    m_ImgRB.Visibility = Visibility.Hidden;
                    m_ImgLS.Visibility = Visibility.Hidden;
                    m_ImgRS.Visibility = Visibility.Hidden;
                    m_ImgCenter.Visibility = Visibility.Hidden;
                    m_ImgWoofer.Visibility = Visibility.Hidden;
                    m_ChannelCopy.IsEnabled = false;
                    break;
                // Four channels add the back pair, while side, centre and woofer stay hidden.
                case 4:
                    m_Channels4.IsChecked = true;
                    m_ImgLS.Visibility = Visibility.Hidden;
                    m_ImgRS.Visibility = Visibility.Hidden;
                    m_ImgCenter.Visibility = Visibility.Hidden;
                    m_ImgWoofer.Visibility = Visibility.Hidden;
                    break;
                // Six channels keep centre and woofer, so the woofer/centre swap becomes
                // available; the side icons stay hidden.
                case 6:
                    m_Channels6.IsChecked = true;
                    m_ImgLS.Visibility = Visibility.Hidden;
                    m_ImgRS.Visibility = Visibility.Hidden;
                    m_WooferCenterSwap.IsEnabled = true;
                    break;
                // Eight channels show every icon and enable both swaps.
                case 8:
                    m_Channels8.IsChecked = true;
                    m_WooferCenterSwap.IsEnabled = true;
                    m_SideBackSwap.IsEnabled = true;
                    break;
            }

            // Once the handlers are wired, setting a slider Value that differs from the current
            // one raises ValueChanged, which writes the same value back through the delay
            // handlers.
            GlobalClass.GetPropertyValue(DevInfo, "SpeakerDelay_C", null, ref obj, typeof(UInt32), (UInt32)0, true);
            m_DelayCenter.Value = Convert.ToDouble(obj, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            m_DelayTimeCenter.Content = obj;

            double dDelay;
            GlobalClass.GetPropertyValue(DevInfo, "SpeakerDelay_B", null, ref obj, typeof(UInt32), (UInt32)0, true);
            m_DelayBack.Value = dDelay = Convert.ToDouble(obj, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            m_DelayTimeBack.Content = dDelay;

            GlobalClass.GetPropertyValue(DevInfo, "SpeakerDelay_S", null, ref obj, typeof(UInt32), (UInt32)0, true);
            m_DelaySide.Value = dDelay = Convert.ToDouble(obj, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            m_DelayTimeSide.Content = dDelay;

            // A STOP broadcast means the current test sound has ended, so the playing flag is
            // cleared and the test sound is closed before the queue logic below decides what comes
            // next.
            if (Convert.ToInt32(arg1, GlobalClass.NumberFormatBy_enUS.NumberFormat) == (int)EAPOInterfaceBroadcastEvent.STOP)
            {
                m_IsPlaying = false;
                GlobalClass.ConfLib.CloseTestSound();
            }

            //Stoping test sound
            if (m_IsStoping)
            {
                // This call is the one that follows PlayTestSound stopping an earlier sound, so
                // only the flag is cleared and the queue is left untouched.
                m_IsStoping = false;
            }
            else if ((m_PlayTestSoundOrder.Count != 0 && Convert.ToInt32(arg1, GlobalClass.NumberFormatBy_enUS.NumberFormat) == (int)EAPOInterfaceBroadcastEvent.STOP) || m_IsStartPlaying)
            {
                // Plays the last queued mask. For an 8-channel test the queue is 1024, 512, 8, 4,
                // 32, 16, 2, 1, so front left (1) plays first. Then come front right, back left,
                // back right, centre, woofer, side left and side right, one per STOP broadcast.
                m_IsStartPlaying = false;
                // The ArrayList holds boxed UInt32 values, so the unboxing cast needs exactly that
                // type. A mask that matches none of these eight cases plays nothing but is still
                // removed below.
                switch ((UInt32)m_PlayTestSoundOrder[m_PlayTestSoundOrder.Count - 1])
                {
                    case 1: //eLFX_FRONT_LEFT
                        m_ImgLF.IsChecked = true;
                        PlayTestSound("sound\\L-Front.wav", 1);
                        break;
                    case 2: //eLFX_FRONT_RIGHT
                        m_ImgRF.IsChecked = true;
                        PlayTestSound("sound\\R-Front.wav", 2);
                        break;
                    case 4: //eLFX_FRONT_CENTER
                        m_ImgCenter.IsChecked = true;
                        PlayTestSound("sound\\Center.wav", 4);
                        break;
                    case 8: //eLFX_LOW_FREQUENCY
                        m_ImgWoofer.IsChecked = true;
                        PlayTestSound("sound\\Subwoofer.wav", 8);
                        break;
                    case 16://eLFX_BACK_LEFT
                        m_ImgLB.IsChecked = true;
                        PlayTestSound("sound\\L-BackSurround.wav", 16);
                        break;
                    case 32://eLFX_BACK_RIGHT
                        m_ImgRB.IsChecked = true;
                        PlayTestSound("sound\\R-BackSurround.wav", 32);
                        break;
                    case 512://LFX_SIDE_LEFT
                        m_ImgLS.IsChecked = true;
                        PlayTestSound("sound\\L-Surround.wav", 512);
                        break;
                    case 1024://LFX_SIDE_RIGHT
                        m_ImgRS.IsChecked = true;
                        PlayTestSound("sound\\R-Surround.wav", 1024);
                        break;
                }
                // Remove deletes the first entry equal to the last one. Every order built in this
                // class holds distinct masks, so this drops the entry just played.
                m_PlayTestSoundOrder.Remove(m_PlayTestSoundOrder[m_PlayTestSoundOrder.Count - 1]);
            }
            else if ((m_PlayTestSoundOrder.Count == 0 && Convert.ToInt32(arg1, GlobalClass.NumberFormatBy_enUS.NumberFormat) == (int)EAPOInterfaceBroadcastEvent.STOP) || Convert.ToInt32(arg1, GlobalClass.NumberFormatBy_enUS.NumberFormat) == -1)
            {
                // Reached when a STOP arrives with nothing left to play, or on the -1 request. It
                // empties the queue, clears the playing flag and unchecks every speaker icon.
                m_PlayTestSoundOrder.Clear();
                m_IsPlaying = false;
                m_ImgLF.IsChecked = false;
                m_ImgRF.IsChecked = false;
                m_ImgCenter.IsChecked = false;
                m_ImgWoofer.IsChecked = false;
                m_ImgLB.IsChecked = false;
                m_ImgRB.IsChecked = false;
                m_ImgLS.IsChecked = false;
                m_ImgRS.IsChecked = false;
            }
        }

        /// <summary>
        /// Adds nothing to the base unload.
        /// </summary>
        public override void UnloadUI(object sender, RoutedEventArgs e)
        {
            base.UnloadUI(sender, e);
        }

        /// <summary>
        /// Handles the 2, 4, 6 and 8 channel radio buttons, whose Tag holds the channel count. The
        /// device property is written only when it differs from the stored value, while
        /// m_ChannelNumber always follows the Tag. The icon layout is redrawn only by the next
        /// GetUIValue.
        /// </summary>
        private void ChannelNumber_Click(object sender, RoutedEventArgs e)
        {
            RadioButton rd = (RadioButton)sender;
            int iRet = 0;
            object obj = null;
            UInt16 nStatus, nTag;
            GlobalClass.GetPropertyValue(DevInfo, "DevChannelNumControl", null, ref obj, typeof(UInt16), (UInt16)2, false);
            nStatus = Convert.ToUInt16(obj, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            nTag = Convert.ToUInt16(rd.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);

            if (nStatus != nTag)
                iRet = GlobalClass.SetPropertyValue(DevInfo, "DevChannelNumControl", nTag, null);

            m_ChannelNumber = Convert.ToUInt32(rd.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);
        }

        /// <summary>
        /// Writes the centre delay. Convert.ToUInt32 rounds the double to the nearest integer with
        /// ties to even, so 2.5 stores 2 and 3.5 stores 4; a value below -0.5 throws
        /// OverflowException.
        /// </summary>
        private void DelayCenter_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            GlobalClass.SetPropertyValue(DevInfo, "SpeakerDelay_C", Convert.ToUInt32(e.NewValue, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
        }

        /// <summary>
        /// Same conversion as DelayCenter_ValueChanged, applied to the back delay.
        /// </summary>
        private void DelayBack_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            GlobalClass.SetPropertyValue(DevInfo, "SpeakerDelay_B", Convert.ToUInt32(e.NewValue, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
        }

        /// <summary>
        /// Same conversion as DelayCenter_ValueChanged, applied to the side delay.
        /// </summary>
        private void DelaySide_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            GlobalClass.SetPropertyValue(DevInfo, "SpeakerDelay_S", Convert.ToUInt32(e.NewValue, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
        }

        /// <summary>
        /// Queues every channel of the current layout and starts playback through GetUIValue. Each
        /// list is written back to front because GetUIValue plays from the end. For 0 and 2 the
        /// queue is 2, 1, so left plays before right.
        /// </summary>
        private void BtnSpeakerTest_Click(object sender, RoutedEventArgs e)
        {
            m_PlayTestSoundOrder.Clear();

            if (m_ChannelNumber == 2 || m_ChannelNumber == 0)
            {
                m_PlayTestSoundOrder.Add((UInt32)2);
                m_PlayTestSoundOrder.Add((UInt32)1);
            }

            if (m_ChannelNumber == 4)
            {
                m_PlayTestSoundOrder.Add((UInt32)32);
                m_PlayTestSoundOrder.Add((UInt32)16);
                m_PlayTestSoundOrder.Add((UInt32)2);
                m_PlayTestSoundOrder.Add((UInt32)1);
            }

            if (m_ChannelNumber == 6)
            {
                m_PlayTestSoundOrder.Add((UInt32)8);
                m_PlayTestSoundOrder.Add((UInt32)4);
                m_PlayTestSoundOrder.Add((UInt32)32);
                m_PlayTestSoundOrder.Add((UInt32)16);
                m_PlayTestSoundOrder.Add((UInt32)2);
                m_PlayTestSoundOrder.Add((UInt32)1);
            }

            if (m_ChannelNumber == 8)
            {
                m_PlayTestSoundOrder.Add((UInt32)1024);
                m_PlayTestSoundOrder.Add((UInt32)512);
                m_PlayTestSoundOrder.Add((UInt32)8);
                m_PlayTestSoundOrder.Add((UInt32)4);
                m_PlayTestSoundOrder.Add((UInt32)32);
                m_PlayTestSoundOrder.Add((UInt32)16);
                m_PlayTestSoundOrder.Add((UInt32)2);
                m_PlayTestSoundOrder.Add((UInt32)1);
            }
            // Makes the following GetUIValue call play the first channel without waiting for a
            // STOP broadcast.
            m_IsStartPlaying = true;
            this.GetUIValue(null, null);
        }

        /// <summary>
        /// IsChecked is a nullable bool, and true converts to 1 and false to 0 for the device flag.
        /// The two handlers below follow the same rule.
        /// </summary>
        private void SideBackSwap_Click(object sender, RoutedEventArgs e)
        {
            GlobalClass.SetPropertyValue(DevInfo, "Enable_SwapSrBk_LFX", Convert.ToUInt32(m_SideBackSwap.IsChecked, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
        }

        private void WooferCenterSwap_Click(object sender, RoutedEventArgs e)
        {
            GlobalClass.SetPropertyValue(DevInfo, "Enable_SwapLfeCn_LFX", Convert.ToUInt32(m_WooferCenterSwap.IsChecked, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
        }

        private void ChannelCopy_Click(object sender, RoutedEventArgs e)
        {
            GlobalClass.SetPropertyValue(DevInfo, "Enable_Channel_COPY_LFX", Convert.ToUInt32(m_ChannelCopy.IsChecked, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
        }

        /// <summary>
        /// Tests a single channel. The clicked element's Tag is taken as its channel mask and
        /// becomes the only queue entry, so GetUIValue plays it and the following STOP resets the
        /// icons.
        /// </summary>
        private void SingleChannelTest_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement rd = (FrameworkElement)sender;
            m_ChannelMask = Convert.ToUInt32(rd.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);

            m_PlayTestSoundOrder.Clear();
            m_PlayTestSoundOrder.Add(m_ChannelMask);
            m_IsStartPlaying = true;
            this.GetUIValue(null, null);
        }

        /// <summary>
        /// Starts playing one file on the given mask. If a sound is already playing, it is stopped
        /// first, and m_IsStoping makes the next GetUIValue call ignore that stop.
        /// </summary>
        private void PlayTestSound(string WaveFileName, UInt32 ChannelMask)
        {
            m_ChannelMask = ChannelMask;
            m_WaveFileName = WaveFileName;
            if (m_IsPlaying)
            {
                GlobalClass.ConfLib.StopTestSound();
                m_IsStoping = true;
            }
            // The play call is posted to the application dispatcher at normal priority, so it runs
            // after the current handler returns. Each posted callback plays whatever file and mask
            // are stored when it runs.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(PlayTestSoundThread));
        }

        /// <summary>
        /// Runs on the dispatcher thread, not a new thread. m_IsPlaying is set only after
        /// ConfLib.PlayTestSound returns.
        /// </summary>
        private void PlayTestSoundThread()
        {
            GlobalClass.ConfLib.PlayTestSound(m_WaveFileName, m_ChannelMask, DevInfo);
            m_IsPlaying = true; 
        }

        /// <summary>
        /// Binds the fields to the named XAML elements and wires the handlers. Each handler is
        /// removed before it is added, so repeated calls leave exactly one subscription per event.
        /// A missing element among those that get a handler leaves its field null, and the
        /// subscription throws. The base mapping runs last, and 0 is returned.
        /// </summary>
        public override int EventHandlerMapping()
        {
            m_HeadPhone = (RadioButton)m_UI.FindName("HeadPhone");
            m_Channels2 = (RadioButton)m_UI.FindName("Channels2");
            m_Channels4 = (RadioButton)m_UI.FindName("Channels4");
            m_Channels6 = (RadioButton)m_UI.FindName("Channels6");
            m_Channels8 = (RadioButton)m_UI.FindName("Channels8");
            m_SideBackSwap = (CheckBox)m_UI.FindName("SideBackSwap");
            m_WooferCenterSwap = (CheckBox)m_UI.FindName("WooferCenterSwap");
            m_ChannelCopy = (CheckBox)m_UI.FindName("ChannelCopy");
            m_DelayCenter = (Slider)m_UI.FindName("DelayCenter");
            m_DelayBack = (Slider)m_UI.FindName("DelayBack");
            m_DelaySide = (Slider)m_UI.FindName("DelaySide");
            m_DelayTimeCenter = (Label)m_UI.FindName("DelayTimeCenter");
            m_DelayTimeSide = (Label)m_UI.FindName("DelayTimeSide");
            m_DelayTimeBack = (Label)m_UI.FindName("DelayTimeBack");
            m_BtnSpeakerTest = (Button)m_UI.FindName("BtnSpeakerTest");
            m_ImgLF = (RadioButton)m_UI.FindName("ImgLF");
            m_ImgRF = (RadioButton)m_UI.FindName("ImgRF");
            m_ImgLB = (RadioButton)m_UI.FindName("ImgLB");
            m_ImgRB = (RadioButton)m_UI.FindName("ImgRB");
            m_ImgLS = (RadioButton)m_UI.FindName("ImgLS");
            m_ImgRS = (RadioButton)m_UI.FindName("ImgRS");
            m_ImgCenter = (RadioButton)m_UI.FindName("ImgCenter");
            m_ImgWoofer = (RadioButton)m_UI.FindName("ImgWoofer");
            m_LHP = (RadioButton)m_UI.FindName("LHP");
            m_RHP = (RadioButton)m_UI.FindName("RHP");
            m_SpeakerTestView = (Border)m_UI.FindName("SpeakerTestView");
            m_HeadphoneTestView = (Border)m_UI.FindName("HeadphoneTestView");
            m_AreaTimeDelay = (Border)m_UI.FindName("AreaTimeDelay");

            m_Channels2.Click -= new RoutedEventHandler(ChannelNumber_Click);
            m_Channels2.Click += new RoutedEventHandler(ChannelNumber_Click);
            m_Channels4.Click -= new RoutedEventHandler(ChannelNumber_Click);
            m_Channels4.Click += new RoutedEventHandler(ChannelNumber_Click);
            m_Channels6.Click -= new RoutedEventHandler(ChannelNumber_Click);
            m_Channels6.Click += new RoutedEventHandler(ChannelNumber_Click);
            m_Channels8.Click -= new RoutedEventHandler(ChannelNumber_Click);
            m_Channels8.Click += new RoutedEventHandler(ChannelNumber_Click);
            m_DelayCenter.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(DelayCenter_ValueChanged);
            m_DelayBack.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(DelayBack_ValueChanged);
            m_DelaySide.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(DelaySide_ValueChanged);
            m_DelayCenter.ValueChanged += new RoutedPropertyChangedEventHandler<double>(DelayCenter_ValueChanged);
            m_DelayBack.ValueChanged += new RoutedPropertyChangedEventHandler<double>(DelayBack_ValueChanged);
            m_DelaySide.ValueChanged += new RoutedPropertyChangedEventHandler<double>(DelaySide_ValueChanged);
            m_BtnSpeakerTest.Click -= new RoutedEventHandler(BtnSpeakerTest_Click);
            m_BtnSpeakerTest.Click += new RoutedEventHandler(BtnSpeakerTest_Click);
            m_SideBackSwap.Click -= new RoutedEventHandler(SideBackSwap_Click);
            m_SideBackSwap.Click += new RoutedEventHandler(SideBackSwap_Click);
            m_WooferCenterSwap.Click -= new RoutedEventHandler(WooferCenterSwap_Click);
            m_WooferCenterSwap.Click += new RoutedEventHandler(WooferCenterSwap_Click);
            m_ChannelCopy.Click -= new RoutedEventHandler(ChannelCopy_Click);
            m_ChannelCopy.Click += new RoutedEventHandler(ChannelCopy_Click);
            m_ImgLF.Click -= new RoutedEventHandler(SingleChannelTest_Click);
            m_ImgRF.Click -= new RoutedEventHandler(SingleChannelTest_Click);
            m_ImgLB.Click -= new RoutedEventHandler(SingleChannelTest_Click);
            m_ImgRB.Click -= new RoutedEventHandler(SingleChannelTest_Click);
            m_ImgLS.Click -= new RoutedEventHandler(SingleChannelTest_Click);
            m_ImgRS.Click -= new RoutedEventHandler(SingleChannelTest_Click);
            m_ImgCenter.Click -= new RoutedEventHandler(SingleChannelTest_Click);
            m_ImgWoofer.Click -= new RoutedEventHandler(SingleChannelTest_Click);
            // The headphone buttons share SingleChannelTest_Click, so their Tags are passed on as
            // channel masks as well.
            m_LHP.Click -= new RoutedEventHandler(SingleChannelTest_Click);
            m_RHP.Click -= new RoutedEventHandler(SingleChannelTest_Click);
            m_ImgLF.Click += new RoutedEventHandler(SingleChannelTest_Click);
            m_ImgRF.Click += new RoutedEventHandler(SingleChannelTest_Click);
            m_ImgLB.Click += new RoutedEventHandler(SingleChannelTest_Click);
            m_ImgRB.Click += new RoutedEventHandler(SingleChannelTest_Click);
            m_ImgLS.Click += new RoutedEventHandler(SingleChannelTest_Click);
            m_ImgRS.Click += new RoutedEventHandler(SingleChannelTest_Click);
            m_ImgCenter.Click += new RoutedEventHandler(SingleChannelTest_Click);
            m_ImgWoofer.Click += new RoutedEventHandler(SingleChannelTest_Click);
            m_LHP.Click += new RoutedEventHandler(SingleChannelTest_Click);
            m_RHP.Click += new RoutedEventHandler(SingleChannelTest_Click);
            base.EventHandlerMapping();
            return 0;
        }
    }
}

/*
 * Hosts a settings page for a headphone surround effect on a rendering endpoint: it reads the
 * effect's endpoint properties into WPF controls and writes them back when the user clicks.
 * EventHandlerMapping must run first, because it finds the controls in m_UI and attaches the click
 * handlers; UnloadUI detaches those handlers again. GetUIValue both refreshes the controls and
 * drives a speaker test: the click handlers queue channel values in m_PlayTestSoundOrder and call
 * it directly. Each later STOP broadcast then plays the next queued channel through ConfLib, until
 * the queue is empty and the channel buttons are reset.
 */
namespace APO_CPL
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Collections;
    using System.Collections.Generic;
    using System.Threading;
    using System.Windows.Threading;

    public class apoHeadPhoneXearSurroundHeadPhone : IAPOInterface
    {        
        private CheckBox m_BtnEnableXearSurroundHeadPhone = null;
        private CheckBox m_ChannelCopy = null;
        /// <summary>
        /// Room size selectors, indexed by the stored room size value, so they cover the values 0
        /// to 3 (L is 0, M is 1, S is 2, A is 3 as mapped in EventHandlerMapping).
        /// </summary>
        private RadioButton[] m_RoomSizeSelector = new RadioButton[4];
        private FrameworkElement m_MainContent = null;
        private FrameworkElement m_WarningContent = null;
        private Button m_ChannelsSetting = null;
        /// <summary>
        /// Room size last read in GetUIValue; RoomSizeSelector_Click writes only when the clicked
        /// tag differs from it.
        /// </summary>
        private int pre_oValue = 0;
        private Border m_SpeakerTestView = null;
        private RadioButton m_ImgLF = null;
        private RadioButton m_ImgRF = null;
        private RadioButton m_ImgLB = null;
        private RadioButton m_ImgRB = null;
        private RadioButton m_ImgCenter = null;
        private RadioButton m_ImgWoofer = null;
        private CheckBox m_BtnSpeakerTest = null; 
        /// <summary>
        /// Shared between the click handlers and PlayTestSound; it holds either a clicked button's
        /// tag or the mask passed for playback.
        /// </summary>
        private uint m_ChannelMask = 0;       
       

        
        /// <summary>
        /// Pending test channels as boxed uint values, consumed from the end, so the last value
        /// added plays first.
        /// </summary>
        ArrayList m_PlayTestSoundOrder = null;
        /// <summary>
        /// m_IsPlaying is true once ConfLib.PlayTestSound has returned; m_IsStoping tells
        /// GetUIValue to skip one pass after a running sound was stopped; m_IsStartPlaying makes
        /// GetUIValue play the queue's last entry without waiting for a STOP event.
        /// </summary>
        private bool m_IsPlaying;
        private bool m_IsStoping;
        private bool m_IsStartPlaying;
        private string m_WaveFileName;
        public apoHeadPhoneXearSurroundHeadPhone()
        {
            Name = "HeadPhoneXearSurroundHeadPhone";
            m_UIFileName = "apoHeadPhoneXearSurroundHeadPhone.xaml";
            m_DataFlow = EDataFlow.RenderingDevice;
            m_JackType = FormFactor.Headphone;

            //settup Properties Add m_PropertySet
            m_PropertySet = new Dictionary<int, ProfilePropertySet>();
            // Keys 0 to 5 are read by index throughout the class; each value is a uint, with
            // defaults such as room size 1 and key 3 set to 3.
            m_PropertySet.Add(0, new ProfilePropertySet("Enable_CONLAB_HPSPK_LFX", "", typeof(uint), (uint)0, "", null));
            m_PropertySet.Add(1, new ProfilePropertySet("CONLAB_HPSPK_USEHP", "", typeof(uint), (uint)0, "", null));
            m_PropertySet.Add(2, new ProfilePropertySet("CONLAB_HPSPK_ROOMSIZE", "", typeof(uint), (uint)1, "", null));
            m_PropertySet.Add(3, new ProfilePropertySet("CONLAB_HPSPK_SFX", "", typeof(uint), (uint)3, "", null));
            m_PropertySet.Add(4, new ProfilePropertySet("CONLAB_HPSPK_SPKANGLE", "", typeof(uint), (uint)3, "", null));
            m_PropertySet.Add(5, new ProfilePropertySet("Enable_Channel_COPY_LFX", "", typeof(uint), (uint)0, "", null));          

            //settup EnablePropertyName EnableExeName


            EnablePropertyName = new string[1, 2];
            // A single row that pairs the enable property with a status name.
            EnablePropertyName[0, 0] = "Enable_CONLAB_HPSPK_LFX";
            EnablePropertyName[0, 1] = "EffectStatus_XS";
          
                        
            m_IsPlaying = false;
            m_IsStoping = false;
            m_IsStartPlaying = false;            
            m_PlayTestSoundOrder = new ArrayList();                        
            
        }

        #region implement IAPOInterface
        public override bool IsSupported(DEVICEINFO DevInfo)
        {
            // The effect is offered only when this bit is set in the endpoint's DSP feature flags.
            const uint HPSPK = 0x0020;

            if ((EndpointObject.m_FeatureSupportDSP0 & HPSPK) == HPSPK)
                return true;
            else
                return false;

        }

        public override void GetUIValue(object arg1, object arg2)
        {
            // One boxed variable is reused for every property read, so each read overwrites the
            // value from the read before it.
            object oValue = 0;

            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, m_PropertySet[0].Name, null, ref oValue, typeof(UInt32), (UInt32)0);
            m_BtnEnableXearSurroundHeadPhone.IsChecked = Convert.ToBoolean(oValue, GlobalClass.NumberFormatBy_enUS.NumberFormat);

            int result;

            // The return code is kept, because the channel count counts only when the read
            // returned 0.
            result = GlobalClass.GetPropertyValue(EndpointObject.DevInfo, "DevChannelNumControl", null, ref oValue, typeof(UInt16), (UInt16)2);           
                                 
            // The defaults leave the enable checkbox disabled and ConditionEnable false; only the
            // two-channel branch below changes them.
            m_BtnEnableXearSurroundHeadPhone.IsEnabled = false;
            m_UI.Resources["ConditionEnable"] = false;
            // If the read left oValue null, neither content panel's visibility is changed.
            if (oValue != null)
            { 
                m_MainContent.Visibility = Visibility.Visible;
                m_WarningContent.Visibility = Visibility.Collapsed;

                // Example: a successful read that returns 2 hides MainContent, shows
                // WarningContent and enables the checkbox; ConditionEnable becomes true only when
                // the checkbox is also checked. Any other count keeps MainContent visible and the
                // checkbox disabled.
                if ((result == 0) && Convert.ToUInt16(oValue, GlobalClass.NumberFormatBy_enUS.NumberFormat) == 2)
                {
                    m_MainContent.Visibility = Visibility.Collapsed;
                    m_WarningContent.Visibility = Visibility.Visible;
                    m_BtnEnableXearSurroundHeadPhone.IsEnabled = true;
                    if ((bool)m_BtnEnableXearSurroundHeadPhone.IsChecked)
                        m_UI.Resources["ConditionEnable"] = true;
                }              
            }
          
            
            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, m_PropertySet[2].Name, null, ref oValue, typeof(UInt32), (UInt32)1);
            // The stored room size is used directly as an array index, so it must lie in 0 to 3 or
            // this line throws.
            m_RoomSizeSelector[Convert.ToInt32(oValue, GlobalClass.NumberFormatBy_enUS.NumberFormat)].IsChecked = true;
            pre_oValue = Convert.ToInt32(oValue);


            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, m_PropertySet[5].Name, null, ref oValue, typeof(UInt32), (UInt32)0);
            m_ChannelCopy.IsChecked = Convert.ToBoolean(oValue, GlobalClass.NumberFormatBy_enUS.NumberFormat); 


            // A STOP broadcast means the current sound has ended, so the flag is cleared and the
            // test sound is closed before the queue is checked.
            if (Convert.ToInt32(arg1, GlobalClass.NumberFormatBy_enUS.NumberFormat) == (int)EAPOInterfaceBroadcastEvent.STOP)
            {
                m_IsPlaying = false;
                GlobalClass.ConfLib.CloseTestSound();
            }

            // After PlayTestSound has stopped a running sound, this pass returns here and leaves
            // the queue alone.
            if (m_IsStoping)
            {
                m_IsStoping = false;
                return;
            }
           
            //PlayTestSound
            if ((m_PlayTestSoundOrder.Count != 0 && Convert.ToInt32(arg1, GlobalClass.NumberFormatBy_enUS.NumberFormat) == (int)EAPOInterfaceBroadcastEvent.STOP) || m_IsStartPlaying)
            {
                // Each case value picks the channel button to check and the wave file to play; a
                // value with no matching case plays nothing but is still removed.
                m_IsStartPlaying = false;                
                switch (Convert.ToUInt32(m_PlayTestSoundOrder[(m_PlayTestSoundOrder.Count - 1)]))
                {
                    case 1:
                        {
                            m_ImgLF.IsChecked = true;
                            PlayTestSound("sound\\XH-L-Front.wav", 63);
                        }
                        break;
                    case 2:
                        {
                            m_ImgRF.IsChecked = true;
                            PlayTestSound("sound\\XH-R-Front.wav", 63);
                        }
                        break;
                    case 4:
                        {
                            m_ImgCenter.IsChecked = true;
                            PlayTestSound("sound\\XH-Center.wav", 63);
                        }
                        break;
                    case 8:
                        {
                            m_ImgWoofer.IsChecked = true;
                            PlayTestSound("sound\\XH-Subwoofer.wav", 63);
                        }
                        break;
                    case 16:
                        {
                            m_ImgLB.IsChecked = true;
                            PlayTestSound("sound\\XH-L-BackSurround.wav", 63);
                        }
                        break;
                    case 32:
                        {
                            m_ImgRB.IsChecked = true;
                            PlayTestSound("sound\\XH-R-BackSurround.wav", 63);
                        }
                        break;
                }                

                // ArrayList.Remove removes the first equal element; the queued values are
                // distinct, so this removes the last one. Example: after BtnSpeakerTest_Click
                // queues 8,4,32,16,2,1, the values play in the order 1,2,16,32,4,8, one per STOP
                // broadcast.
                m_PlayTestSoundOrder.Remove(m_PlayTestSoundOrder[(m_PlayTestSoundOrder.Count - 1)]);
            }
            else
            {
                //松開Button
                if ((m_PlayTestSoundOrder.Count == 0 && Convert.ToInt32(arg1, GlobalClass.NumberFormatBy_enUS.NumberFormat) == (int)EAPOInterfaceBroadcastEvent.STOP)
                    || Convert.ToInt32(arg2, GlobalClass.NumberFormatBy_enUS.NumberFormat) == (int)EDataUpdatedEvent.Value_Changed)
                {
                    // Reached when a STOP comes with nothing left to play, or when arg2 reports
                    // Value_Changed. The queue, the playing flag and every test button are reset.
                    m_PlayTestSoundOrder.Clear();
                    m_IsPlaying = false;

                    m_ImgLF.IsChecked = false;
                    m_ImgRF.IsChecked = false;
                    m_ImgCenter.IsChecked = false;
                    m_ImgWoofer.IsChecked = false;
                    m_ImgLB.IsChecked = false;
                    m_ImgRB.IsChecked = false;
                    m_BtnSpeakerTest.IsChecked = false;
                }           
               
            }
        }
        #endregion

        #region event handler
        
        private void SingleChannelTest_Click(object sender, RoutedEventArgs e)
        {
            // Checks the test toggle so that it shows a test is running while one channel plays.
            m_BtnSpeakerTest.IsChecked = true;    
    
            FrameworkElement fe = (FrameworkElement)sender;
            // The clicked button's Tag must convert to one of the case values handled in
            // GetUIValue.
            m_ChannelMask = Convert.ToUInt32(fe.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);

            //ChannelList Clear
            m_PlayTestSoundOrder.Clear();
            // The queue is replaced with this one channel, so any test in progress stops
            // advancing.
            m_PlayTestSoundOrder.Add(m_ChannelMask);           
            m_IsStartPlaying = true;
            // Calling GetUIValue with null arguments plays the queued channel at once through the
            // m_IsStartPlaying path.
            GetUIValue(null, null);
        }

        private void BtnSpeakerTest_Click(object sender, RoutedEventArgs e)
        {
            if ((bool)m_BtnSpeakerTest.IsChecked)
            {               
                //ChannelList Clear                
                m_PlayTestSoundOrder.Clear();

                // Added in reverse of the play order, because GetUIValue takes entries from the
                // end.
                m_PlayTestSoundOrder.Add((uint)8);
                m_PlayTestSoundOrder.Add((uint)4);
                m_PlayTestSoundOrder.Add((uint)32);
                m_PlayTestSoundOrder.Add((uint)16);
                m_PlayTestSoundOrder.Add((uint)2);              
                m_PlayTestSoundOrder.Add((uint)1);             
                m_IsStartPlaying = true;
                GetUIValue(null, null);                
            }
            else
            {
                m_PlayTestSoundOrder.Clear();
            }
        }


        /// <summary>
        /// Stores the file and mask in fields because the dispatcher callback takes no arguments.
        /// If a sound is already playing, it is stopped first and m_IsStoping is set, so the next
        /// GetUIValue pass does not advance the queue.
        /// </summary>
        private void PlayTestSound(string WaveFileName, uint ChannelMask)
        {         
            m_ChannelMask = ChannelMask;
            m_WaveFileName = WaveFileName;

            if (m_IsPlaying == true)
            {
                GlobalClass.ConfLib.StopTestSound();
                m_IsStoping = true;
            }
                     
            // BeginInvoke queues playback on the UI dispatcher and returns at once, so playback
            // starts after this method and its caller have finished.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(this.PlayTestSoundThread));
        }

        private void PlayTestSoundThread()
        {
            GlobalClass.ConfLib.PlayTestSound(m_WaveFileName, m_ChannelMask, EndpointObject.DevInfo);
            // Set only after the play call returns, so PlayTestSound stops a sound only after this
            // callback has run.
            m_IsPlaying = true;           
        }
        #endregion

        #region methods

        public override void UnloadUI(object sender, RoutedEventArgs e)
        {
            // Each handler attached in EventHandlerMapping is removed here, so the controls keep
            // no reference to this object after unloading.
            m_BtnEnableXearSurroundHeadPhone.Click -= this.BtnEnableXearSurroundHeadPhone_Click;           
            m_RoomSizeSelector[1].Click -= RoomSizeSelector_Click;
            m_RoomSizeSelector[2].Click -= RoomSizeSelector_Click;
            m_RoomSizeSelector[3].Click -= RoomSizeSelector_Click;
            m_RoomSizeSelector[0].Click -= RoomSizeSelector_Click;
            m_ChannelsSetting.Click -= ChannelsSetting_Click;
            m_ChannelCopy.Click -= ChannelCopy_Click;
            m_BtnSpeakerTest.Click -= BtnSpeakerTest_Click;

            m_ImgLF.Click -= SingleChannelTest_Click;
            m_ImgRF.Click -= SingleChannelTest_Click;
            m_ImgLB.Click -= SingleChannelTest_Click;
            m_ImgRB.Click -= SingleChannelTest_Click;
            m_ImgCenter.Click -= SingleChannelTest_Click;
            m_ImgWoofer.Click -= SingleChannelTest_Click;

            // Clearing the references means that GetUIValue or the click handlers can be used
            // again only after EventHandlerMapping has run.
            m_MainContent = null;
            m_WarningContent = null;
            m_ChannelsSetting = null;
            m_BtnEnableXearSurroundHeadPhone = null;
            m_RoomSizeSelector[2] = null;
            m_RoomSizeSelector[1] = null;
            m_RoomSizeSelector[0] = null;
            m_RoomSizeSelector[3] = null;
            m_ChannelCopy = null;
            base.UnloadUI(sender, e);
        }
        private void ChannelsSetting_Click(object sender, RoutedEventArgs e)
        {
            IAPOInterface apoEffect;
            // Looks through the endpoint's effects for the one named SpeakerSetting and passes its
            // TitleBtn resource to the main window's jack popup handler, as if that button had
            // been clicked; if no effect matches, nothing happens.
            for (int i = 0; i < EndpointObject.m_APOEffects.Count; i++)
            {
                apoEffect = ((IAPOInterface)EndpointObject.m_APOEffects[i]);

                if (apoEffect.Name.Equals("SpeakerSetting"))
                {
                    ((MainWindow)GlobalClass.MainWindow).JackPopupMenu_Click(apoEffect.m_UI.Resources["TitleBtn"], null);
                    break;
                }
            }
        }

        public override int EventHandlerMapping()
        {
            // Every later access depends on these names in the XAML; the casts throw if a control
            // has a different type.
            m_MainContent = (FrameworkElement)m_UI.FindName("MainContent");
            m_WarningContent = (FrameworkElement)m_UI.FindName("WarningContent");
            m_ChannelsSetting = (Button)m_UI.FindName("ChannelsSetting");
            m_TitleBtn = (Button)m_UI.Resources["TitleBtn"];
            m_BtnEnableXearSurroundHeadPhone = (CheckBox)m_UI.FindName("BtnEnableXearSurroundHeadPhone");

            m_SpeakerTestView = (Border)m_UI.FindName("SpeakerTestView");
            m_ImgLF = (RadioButton)m_UI.FindName("ImgLF");
            m_ImgRF = (RadioButton)m_UI.FindName("ImgRF");
            m_ImgLB = (RadioButton)m_UI.FindName("ImgLB");
            m_ImgRB = (RadioButton)m_UI.FindName("ImgRB");
            m_ImgCenter = (RadioButton)m_UI.FindName("ImgCenter");
            m_ImgWoofer = (RadioButton)m_UI.FindName("ImgWoofer");
            m_BtnSpeakerTest = (CheckBox)m_UI.FindName("BtnSpeakerTest");

            // The array index sets the stored value each selector stands for, and GetUIValue
            // checks the selector whose index equals the stored room size.
            m_RoomSizeSelector[2] = (RadioButton)m_UI.FindName("RoomSizeS");
            m_RoomSizeSelector[1] = (RadioButton)m_UI.FindName("RoomSizeM");
            m_RoomSizeSelector[0] = (RadioButton)m_UI.FindName("RoomSizeL");
            m_RoomSizeSelector[3] = (RadioButton)m_UI.FindName("RoomSizeA");
            m_ChannelCopy = (CheckBox)m_UI.FindName("ChannelCopy");

            // Handlers are attached only after every control has been found, so none of them can
            // run against an unset field.
            m_BtnEnableXearSurroundHeadPhone.Click += new RoutedEventHandler(this.BtnEnableXearSurroundHeadPhone_Click);
            m_BtnSpeakerTest.Click += new RoutedEventHandler(this.BtnSpeakerTest_Click);
            m_ImgLF.Click += new RoutedEventHandler(this.SingleChannelTest_Click);
            m_ImgRF.Click += new RoutedEventHandler(this.SingleChannelTest_Click);
            m_ImgLB.Click += new RoutedEventHandler(this.SingleChannelTest_Click);
            m_ImgRB.Click += new RoutedEventHandler(this.SingleChannelTest_Click);
            m_ImgCenter.Click += new RoutedEventHandler(this.SingleChannelTest_Click);
            m_ImgWoofer.Click += new RoutedEventHandler(this.SingleChannelTest_Click);


            m_RoomSizeSelector[1].Click += RoomSizeSelector_Click;
            m_RoomSizeSelector[2].Click += RoomSizeSelector_Click;
            m_RoomSizeSelector[3].Click += RoomSizeSelector_Click;
            m_RoomSizeSelector[0].Click += RoomSizeSelector_Click;
            m_ChannelsSetting.Click += ChannelsSetting_Click;
            m_ChannelCopy.Click += ChannelCopy_Click;
            // The base mapping runs after this class's own controls are wired.
            base.EventHandlerMapping();
            return 0;
        }       

        private void BtnEnableXearSurroundHeadPhone_Click(object sender, RoutedEventArgs e)
        {
            // The enable flag is stored as 0 or 1 from the checkbox state.
            GlobalClass.SetPropertyValue(EndpointObject.DevInfo, m_PropertySet[0].Name, Convert.ToUInt32(m_BtnEnableXearSurroundHeadPhone.IsChecked, GlobalClass.NumberFormatBy_enUS.NumberFormat));
            if (m_BtnEnableXearSurroundHeadPhone.IsChecked.Equals(true))
            {
                // Enabling also writes key 1 as 1 and key 3 as 3; disabling leaves those keys
                // unchanged.
                GlobalClass.SetPropertyValue(EndpointObject.DevInfo, m_PropertySet[1].Name, Convert.ToUInt32(1, GlobalClass.NumberFormatBy_enUS.NumberFormat));
                GlobalClass.SetPropertyValue(EndpointObject.DevInfo, m_PropertySet[3].Name, Convert.ToUInt32(3, GlobalClass.NumberFormatBy_enUS.NumberFormat));
            }
            else
            {
                // Disabling empties the test queue, so later STOP events play nothing further.
                m_PlayTestSoundOrder.Clear();
            }

        }

        private void RoomSizeSelector_Click(object sender, RoutedEventArgs e)
        {
            RadioButton btn = (RadioButton)sender;
            // Skips the write when the clicked size equals the value read at the last refresh;
            // pre_oValue changes only in GetUIValue.
            if (!Convert.ToInt32(btn.Tag).Equals(pre_oValue))
            {                
                GlobalClass.SetPropertyValue(EndpointObject.DevInfo, m_PropertySet[2].Name, Convert.ToUInt32(btn.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat));               
            }
        }

        private void ChannelCopy_Click(object sender, RoutedEventArgs e)
        {
            // The checkbox state is stored as 0 or 1 under key 5.
            GlobalClass.SetPropertyValue(EndpointObject.DevInfo, m_PropertySet[5].Name, Convert.ToUInt32(m_ChannelCopy.IsChecked, GlobalClass.NumberFormatBy_enUS.NumberFormat));
        }
        #endregion
    }
}

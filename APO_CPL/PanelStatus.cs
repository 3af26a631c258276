/*
 * Shows a read-only status panel: the default render and capture devices, the render sample rate,
 * the render channel count and which render and capture effects are on. The constructor sizes the
 * label arrays. EventHandlerMapping then binds them to named elements of the loaded XAML and hooks
 * Unloaded. GetUIValue reads device and property state from the static GlobalClass and sets each
 * label's text, size and visibility. MinWidth is used as a 0/1 on-off flag that GetUIValue sets
 * and later reads back. When the view unloads, UnloadUI drops every element reference and queues a
 * rebuild followed by a fresh GetUIValue call on the dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;


namespace APO_CPL
{
    /// <summary>
    /// Skin element that only displays values; the write, XML and sync overrides below do nothing
    /// beyond returning empty or zero.
    /// </summary>
    public class PanelStatus : ISkinUIElement
    {
        /// <summary>
        /// Labels for 2, 4, 6 and 8 channels in that order, so the slot for N channels is N/2 - 1.
        /// </summary>
        private TextBlock[] m_ChannelStatus;
        /// <summary>
        /// MinWidth is 1 when a default render device exists and 0 when it does not; GetUIValue
        /// uses this to decide whether to read render channels and effects.
        /// </summary>
        private TextBlock m_DefaultRenderDevice;
        private TextBlock m_DefaultCaptureDevice;
        private TextBlock m_RenderSampleRate;
        /// <summary>
        /// Bound to the same elements as m_EffectRenderStatus[9] and [12], so their MinWidth
        /// reflects the effect flags written by the previous refresh.
        /// </summary>
        private TextBlock m_EffectStatus_DL;
        private TextBlock m_EffectStatus_Interactive;
        /// <summary>
        /// Thirteen render-effect labels; each label's Name is matched against the second column of
        /// an APO's EnablePropertyName table.
        /// </summary>
        private TextBlock[] m_EffectRenderStatus;
        /// <summary>
        /// Four capture-effect labels, matched by Name the same way as the render labels.
        /// </summary>
        private TextBlock[] m_EffectCaptureStatus;
        /// <summary>
        /// Indicator shown when any lit render-effect label has a Tag equal to this element's Name.
        /// </summary>
        private TextBlock m_OutTB;
        /// <summary>
        /// Capture-side counterpart of m_OutTB, driven by the Tag of lit capture labels.
        /// </summary>
        private TextBlock m_InTB;
        /// <summary>
        /// Hidden on every refresh and never made visible by this class.
        /// </summary>
        private System.Windows.Controls.Image m_DolbyIMG;
        private System.Windows.Controls.Image m_DTSIMG;


        public PanelStatus()
        { 
            Name = "Status Panel";
            m_UIFileName = "PanelStatus.xaml";

            // Array sizes must equal the number of FindName assignments in EventHandlerMapping and
            // UnloadUI, or those indexed writes go out of range.
            m_ChannelStatus = new TextBlock[4];
            m_EffectRenderStatus = new TextBlock[13];
            m_EffectCaptureStatus = new TextBlock[4];
        }


        /************************************************************************************************\
        Function    :   IsSupported
        Parameters  :   DEVICEINFO
        Return      :   A flag that indicate if the device is suppoted.
        Notes       :   Check if the UI element is supported by the device.
        \************************************************************************************************/
        public override bool IsSupported(DEVICEINFO DevInfo)
        {
            // The panel is offered for every device.
            return true;
        }


        /************************************************************************************************\
        Function    :   EffectSync 
        Parameters  :   Component Type  : Indicated the type of the component, as defined by ComponentType.     
                        Event ID        : ID of the event that occured.
        Return      :   N/A
        Notes       :   The function is called by a live instance notification. Do custom sync jobs for related settings.
        \************************************************************************************************/
        public override void EffectSync(int ComponentType, int EventId)
        {
            // Live notifications are ignored; values change only when GetUIValue runs.
            return;
        }


        /************************************************************************************************\
        Function    :   EventHandlerMapping
        Parameters  :   N/A
        Return      :   An integer flag indicate the result.
        Notes       :   Build the mapping table between the UI and event handler functions
        \************************************************************************************************/
        public override int EventHandlerMapping()
        {
            /*
               * Init the association between UI element and corresponding function.
               */
            m_DefaultRenderDevice           = (TextBlock)  m_UI.FindName("DefaultRenderDevice");
            // Names must match the x:Name values in PanelStatus.xaml; FindName returns null for an
            // unknown name, and GetUIValue dereferences every one of these fields.
            m_DefaultCaptureDevice          = (TextBlock)  m_UI.FindName("DefaultCaptureDevice");
            m_RenderSampleRate              = (TextBlock)  m_UI.FindName("RenderSampleRate");
            m_EffectStatus_DL               = (TextBlock)  m_UI.FindName("EffectStatus_DL");
            m_EffectStatus_Interactive      = (TextBlock)  m_UI.FindName("EffectStatus_Interactive");
            m_OutTB                         = (TextBlock)  m_UI.FindName("OutTB");
            m_InTB                          = (TextBlock)  m_UI.FindName("InTB");
            m_DolbyIMG                      = (System.Windows.Controls.Image)m_UI.FindName("DolbyIMG");
            m_DTSIMG                        = (System.Windows.Controls.Image)m_UI.FindName("DTSIMG");
            // Slot order must follow the N/2 - 1 rule used in GetUIValue.
            m_ChannelStatus[0]              = (TextBlock)  m_UI.FindName("Channels2");
            m_ChannelStatus[1]              = (TextBlock)  m_UI.FindName("Channels4");
            m_ChannelStatus[2]              = (TextBlock)  m_UI.FindName("Channels6");
            m_ChannelStatus[3]              = (TextBlock)  m_UI.FindName("Channels8");
            // Render slots 9 and 12 repeat the lookups of m_EffectStatus_DL and
            // m_EffectStatus_Interactive, so both references point at the same elements.
            m_EffectRenderStatus[0]         = (TextBlock)  m_UI.FindName("EffectStatus_VSS");
            m_EffectRenderStatus[1]         = (TextBlock)  m_UI.FindName("EffectStatus_EM");
            m_EffectRenderStatus[2]         = (TextBlock)  m_UI.FindName("EffectStatus_FL");
            m_EffectRenderStatus[3]         = (TextBlock)  m_UI.FindName("EffectStatus_KS");
            m_EffectRenderStatus[4]         = (TextBlock)  m_UI.FindName("EffectStatus_VC");
            m_EffectRenderStatus[5]         = (TextBlock)  m_UI.FindName("EffectStatus_EQ");
            m_EffectRenderStatus[6]         = (TextBlock)  m_UI.FindName("EffectStatus_XS");
            m_EffectRenderStatus[7]         = (TextBlock)  m_UI.FindName("EffectStatus_PLIIx");
            m_EffectRenderStatus[8]         = (TextBlock)  m_UI.FindName("EffectStatus_DS");
            m_EffectRenderStatus[9]         = (TextBlock)  m_UI.FindName("EffectStatus_DL");
            m_EffectRenderStatus[10]        = (TextBlock)  m_UI.FindName("EffectStatus_SS");
            m_EffectRenderStatus[11]        = (TextBlock)  m_UI.FindName("EffectStatus_NeoPC");
            m_EffectRenderStatus[12]        = (TextBlock)  m_UI.FindName("EffectStatus_Interactive");
            m_EffectCaptureStatus[0]        = (TextBlock)  m_UI.FindName("EffectStatus_AEC");
            m_EffectCaptureStatus[1]        = (TextBlock)  m_UI.FindName("EffectStatus_ENC");
            m_EffectCaptureStatus[2]        = (TextBlock)  m_UI.FindName("EffectStatus_CSI");
            m_EffectCaptureStatus[3]        = (TextBlock)  m_UI.FindName("EffectStatus_BF");


            // UnloadUI removes this handler again, so each mapping pass adds exactly one
            // subscription.
            m_UI.Unloaded += new RoutedEventHandler(UnloadUI);

            // Returns 0 on every path.
            return 0;
        }


        /************************************************************************************************\
        Function    :   GetUIValue
        Parameters  :   
                        arg1    :   additional parameter 1
                        arg2    :   additional parameter 2
        Return      :   N/A  
        Notes       :   Get property value.
        \************************************************************************************************/
        public override void GetUIValue(Object arg1, Object arg2)
        {
            // Reused as the out slot for every GetPropertyValue call below, so each read
            // overwrites the previous one.
            object PropertyValue = null;
            uint ChannelNumber;
            // Speaker output and mic input are the starting targets; the label-text checks below
            // can replace them.
            DEVICEINFO CurrentDevInfo = GlobalClass.CurrentSpeakerDevInfo;
            DEVICEINFO CurrentCaptureDevInfo = GlobalClass.CurrentMicInDevInfo;
            // Set once any CSI entry reads true, and it stays true for the rest of this call.
            bool CSIStatus = false;

            /*
             * Get the current device's UI info.
             */
            if (GlobalClass.DefaultRenderDevIndex == -1)
            {
                // An index of -1 means there is no default render device. The label shows the
                // fallback text and MinWidth 0, which skips the channel and render-effect pass
                // further down.
                m_DefaultRenderDevice.Text = "Speakers Out";
                m_DefaultRenderDevice.MinWidth = 0;
                m_RenderSampleRate.Text = "--";
            }
            else
            {
                // The default index selects a DEVICEINFO from the global list, and its jack type
                // names the label.
                DEVICEINFO DevInfo = (DEVICEINFO)GlobalClass.DevInfoList[GlobalClass.DefaultRenderDevIndex];

                // Label text is the FormFactor enum name plus " Out", for example "Headphone Out";
                // the device-selection checks below compare against exactly these strings.
                m_DefaultRenderDevice.Text = DevInfo.JackType.ToString() + " Out";
                m_DefaultRenderDevice.MinWidth = 1;

                // These flags still hold the values from the previous refresh, because the effect
                // labels are reset only later in this method. For an SPDIF jack with either effect
                // flagged on, a fixed 48 is shown instead of reading the device.
                if (DevInfo.JackType == FormFactor.SPDIF && (m_EffectStatus_DL.MinWidth == 1 || m_EffectStatus_Interactive.MinWidth == 1))
                {
                    m_RenderSampleRate.Text = "48";
                }
                else
                {
                    GlobalClass.GetPropertyValue(DevInfo, "DevSampleRateControl", null, ref PropertyValue, typeof(uint));
                    // Hertz are turned into kilohertz rounded to one decimal, parsed with en-US
                    // number rules: 44100 gives "44.1" and 48000 gives "48".
                    m_RenderSampleRate.Text = Convert.ToString(Math.Round(Convert.ToDouble(PropertyValue, GlobalClass.NumberFormatBy_enUS.NumberFormat) / 1000, 1));
                }
            }

            // Same pattern for capture: -1 gives the fallback "Mic In" text with MinWidth 0, which
            // skips the capture-effect pass.
            if (GlobalClass.DefaultCaptureDevIndex == -1)
            {
                m_DefaultCaptureDevice.Text = "Mic In";
                m_DefaultCaptureDevice.MinWidth = 0;
            }
            else
            {
                // The capture label is built from the selected device's jack type plus " In".
                DEVICEINFO DevInfo = (DEVICEINFO)GlobalClass.DevInfoList[GlobalClass.DefaultCaptureDevIndex];

                m_DefaultCaptureDevice.Text = DevInfo.JackType.ToString() + " In";
                m_DefaultCaptureDevice.MinWidth = 1;
            }

            /*
            Reloading for PI DDI.
            */
            if (GlobalClass.CurrentHeadPhoneDevInfo.DeviceState == DEVICESTATE.DEVICE_STATE_ACTIVE && m_DefaultRenderDevice.Text.Equals("Headphone Out"))
            {
                // Only the first check whose label text matches and whose device is active
                // applies, because the label can equal at most one of the three strings. With no
                // match, the speaker default from above is kept.
                CurrentDevInfo = GlobalClass.CurrentHeadPhoneDevInfo;
            }

            if (GlobalClass.CurrentSpdifOutDevInfo.DeviceState == DEVICESTATE.DEVICE_STATE_ACTIVE && m_DefaultRenderDevice.Text.Equals("SPDIF Out"))
            {
                CurrentDevInfo = GlobalClass.CurrentSpdifOutDevInfo;
            }

            if (GlobalClass.CurrentSpeakerDevInfo.DeviceState == DEVICESTATE.DEVICE_STATE_ACTIVE && m_DefaultRenderDevice.Text.Equals("Speakers Out"))
            {
                CurrentDevInfo = GlobalClass.CurrentSpeakerDevInfo;
            }

            // Capture target is picked the same way from the capture label text.
            if (GlobalClass.CurrentMicInDevInfo.DeviceState == DEVICESTATE.DEVICE_STATE_ACTIVE && m_DefaultCaptureDevice.Text.Equals("Mic In"))
            {
                CurrentCaptureDevInfo = GlobalClass.CurrentMicInDevInfo;
            }

            if (GlobalClass.CurrentLinInDevInfo.DeviceState == DEVICESTATE.DEVICE_STATE_ACTIVE && m_DefaultCaptureDevice.Text.Equals("Line In"))
            {
                CurrentCaptureDevInfo = GlobalClass.CurrentLinInDevInfo;
            }

            if (GlobalClass.CurrentSpdifInDevInfo.DeviceState == DEVICESTATE.DEVICE_STATE_ACTIVE && m_DefaultCaptureDevice.Text.Equals("SPDIF In"))
            {
                CurrentCaptureDevInfo = GlobalClass.CurrentSpdifInDevInfo;
            }

            /*
             * Get channel information.
             */
            for (Int32 iLoop = 0; iLoop < 4; iLoop++)
            {
                // All channel labels are cleared, so only the one set below stays marked.
                m_ChannelStatus[iLoop].MinWidth = 0;
            }

            /*
             * Get effect status.
             */
            for (Int32 iLoop = 0; iLoop < m_EffectRenderStatus.Length; iLoop++)
            {
                // Height and Width 0 collapse the label, and MinWidth 0 marks it off; a matching
                // APO entry below restores the size and sets the real flag.
                m_EffectRenderStatus[iLoop].Height = 0;
                m_EffectRenderStatus[iLoop].Width = 0;
                m_EffectRenderStatus[iLoop].MinWidth = 0;
            }

            for (Int32 iLoop = 0; iLoop < m_EffectCaptureStatus.Length; iLoop++)
            {
                // Capture labels are collapsed and marked off the same way.
                m_EffectCaptureStatus[iLoop].Height = 0;
                m_EffectCaptureStatus[iLoop].Width = 0;
                m_EffectCaptureStatus[iLoop].MinWidth = 0;

            }

            /*
             * Reset indication and status images.
             */
            m_OutTB.Visibility = Visibility.Hidden;
            // Both direction indicators start hidden and are shown only if a lit label's Tag
            // points at them.
            m_InTB.Visibility = Visibility.Hidden;
            m_DolbyIMG.Visibility = Visibility.Hidden;
            m_DTSIMG.Visibility = Visibility.Hidden;

            if (m_DefaultRenderDevice.MinWidth == 1)
            {
                // Only runs when a default render device exists, and reads the channel count from
                // the selected render device.
                GlobalClass.GetPropertyValue(CurrentDevInfo, "DevChannelNumControl", null, ref PropertyValue, typeof(UInt16), (UInt16)2);
                ChannelNumber = Convert.ToUInt16(PropertyValue, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                // Channel count picks the slot: 2 to 0, 4 to 1, 6 to 2, 8 to 3.
                m_ChannelStatus[(ChannelNumber / 2) - 1].MinWidth = 1;

                for (Int32 iLoop = 0; iLoop < GlobalClass.EndpointList.Count; iLoop++)
                {
                    IEndpointInterface endpoint = (IEndpointInterface)GlobalClass.EndpointList[iLoop];

                    // Only the first endpoint whose DevInfo equals the selected device is scanned;
                    // the break after its loop ends the search.
                    if (endpoint.DevInfo.Equals(CurrentDevInfo))
                    {
                        for (Int32 iIndex = 0; iIndex < endpoint.m_APOEffects.Count; iIndex++)
                        {
                            IAPOInterface iAPO = (IAPOInterface)endpoint.m_APOEffects[iIndex];

                            // Each row pairs a device property name in column 0 with a label Name
                            // in column 1; rows with no label name are skipped.
                            String[,] PropertyNameList = iAPO.EnablePropertyName;

                            if (PropertyNameList != null)
                            {
                                // Length counts every cell, so for a two-column table Length / 2
                                // is the row count, for example 6 cells give 3 rows.
                                for (Int32 iTemp = 0; iTemp < PropertyNameList.Length / 2; iTemp++)
                                {
                                    if (PropertyNameList[iTemp, 1] != null)
                                    {
                                        for (Int32 stIcon = 0; stIcon < m_EffectRenderStatus.Length; stIcon++)
                                        {
                                            if (PropertyNameList[iTemp, 1].Equals(m_EffectRenderStatus[stIcon].Name))
                                            {
                                                // Height 11 makes the label visible again; the three
                                                // listed labels get width 50 and all others 25.
                                                m_EffectRenderStatus[stIcon].Height = 11;
                                                m_EffectRenderStatus[stIcon].Width = (m_EffectRenderStatus[stIcon].Name.Equals("EffectStatus_SS") | m_EffectRenderStatus[stIcon].Name.Equals("EffectStatus_NeoPC") | m_EffectRenderStatus[stIcon].Name.Equals("EffectStatus_Interactive")) ? 50 : 25;

                                                // The enable property is read from the selected
                                                // render device, and its value becomes the on/off
                                                // flag in MinWidth.
                                                GlobalClass.GetPropertyValue(CurrentDevInfo, PropertyNameList[iTemp, 0], null, ref PropertyValue, typeof(UInt32), (UInt32)0);
                                                m_EffectRenderStatus[stIcon].MinWidth = Convert.ToUInt32(PropertyValue, GlobalClass.NumberFormatBy_enUS.NumberFormat);

                                                // Any one lit label tagged with the Out indicator's
                                                // name is enough to show it.
                                                if (m_EffectRenderStatus[stIcon].Tag.Equals(m_OutTB.Name)) m_OutTB.Visibility = Visibility.Visible;

                                                // A row lights at most one label, because label
                                                // names are unique.
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Endpoints after the first match are not examined.
                        break;
                    }
                }
            }

            // Same walk for the selected capture device, using the capture labels.
            if (m_DefaultCaptureDevice.MinWidth == 1)
            {
                for (Int32 iLoop = 0; iLoop < GlobalClass.EndpointList.Count; iLoop++)
                {
                    IEndpointInterface endpoint = (IEndpointInterface)GlobalClass.EndpointList[iLoop];

                    if (endpoint.DevInfo.Equals(CurrentCaptureDevInfo))
                    {
                        for (Int32 iIndex = 0; iIndex < endpoint.m_APOEffects.Count; iIndex++)
                        {
                            IAPOInterface iAPO = (IAPOInterface)endpoint.m_APOEffects[iIndex];

                            String[,] PropertyNameList = iAPO.EnablePropertyName;

                            if (PropertyNameList != null)
                            {
                                for (Int32 iTemp = 0; iTemp < PropertyNameList.Length / 2; iTemp++)
                                {
                                    if (PropertyNameList[iTemp, 1] != null)
                                    {
                                        for (Int32 stIcon = 0; stIcon < m_EffectCaptureStatus.Length; stIcon++)
                                        {
                                            if (PropertyNameList[iTemp, 1].Equals(m_EffectCaptureStatus[stIcon].Name))
                                            {
                                                m_EffectCaptureStatus[stIcon].Height = 11;
                                                // Capture labels use a fixed width of 20.
                                                m_EffectCaptureStatus[stIcon].Width = 20;


                                                GlobalClass.GetPropertyValue(CurrentCaptureDevInfo, PropertyNameList[iTemp, 0], null, ref PropertyValue, typeof(UInt32), (UInt32)0);

                                                /*
                                                 * CSI contains multiple sub-Status. Cannot indicate all these status using Status icon.
                                                 * We use the status icon relect the CSI indicates anyone of the sub-status is on.
                                                 */

                                                if (m_EffectCaptureStatus[stIcon].Name.Equals("EffectStatus_CSI"))
                                                {
                                                    // Several rows can name the CSI label; a true value
                                                    // from any of them sets the sticky CSIStatus.
                                                    if (Convert.ToBoolean(PropertyValue).Equals(true))
                                                    {
                                                        CSIStatus = true;
                                                    }
                                                }

                                                // Once CSIStatus is true the CSI label stays at 1
                                                // even if a later CSI row reads 0. Every other label
                                                // takes its own property value.
                                                m_EffectCaptureStatus[stIcon].MinWidth = (CSIStatus && m_EffectCaptureStatus[stIcon].Name.Equals("EffectStatus_CSI")) ? 1 : Convert.ToUInt32(PropertyValue, GlobalClass.NumberFormatBy_enUS.NumberFormat);

                                                // Shows the In indicator when a lit capture label is
                                                // tagged with its name.
                                                if (m_EffectCaptureStatus[stIcon].Tag.Equals(m_InTB.Name)) m_InTB.Visibility = Visibility.Visible;

                                                break;
                                            }

                                        }
                                    }
                                }
                            }
                        }
                        // Stops after the first matching capture endpoint.
                        break;
                    }
                }
            }
        }

        /************************************************************************************************\
        Function    :   GenerateXMLPropertyString
        Parameters  :   N/A
        Return      :   Property String.
        Notes       :   Generate the xml string for property setting.
        \************************************************************************************************/
        public override String GenerateXMLPropertyString()
        {

            // This panel contributes no property XML.
            return "";
        }


        /************************************************************************************************\
        Function    :   GenerateXMLUIFunctionString 
        Parameters  :   N/A
        Return      :   UI function string.
        Notes       :   Generate UI function string.
        \************************************************************************************************/
        public override String GenerateXMLUIFunctionString()
        {
            // This panel contributes no UI function XML.
            return "";
        }

        /************************************************************************************************\
        Function    :   UnloadUI
        Parameters  :   N/A
        Return      :   none
        Notes       :   Trigger when the UI is going to Unload
        \************************************************************************************************/
        public override void UnloadUI(Object sender, System.Windows.RoutedEventArgs e)
        {
            // Every element reference is released so the unloaded visual tree is not kept alive
            // through these fields.
            m_DefaultRenderDevice           = null;
            m_DefaultCaptureDevice          = null;
            m_RenderSampleRate              = null;
            m_EffectStatus_DL               = null;
            m_EffectStatus_Interactive      = null;
            m_OutTB                         = null;
            m_InTB                          = null;
            m_DolbyIMG                      = null;
            m_DTSIMG                        = null;
            m_ChannelStatus[0]              = null;
            m_ChannelStatus[1]              = null;
            m_ChannelStatus[2]              = null;
            m_ChannelStatus[3]              = null;
            m_EffectRenderStatus[0]         = null;
            m_EffectRenderStatus[1]         = null;
            m_EffectRenderStatus[2]         = null;
            m_EffectRenderStatus[3]         = null;
            m_EffectRenderStatus[4]         = null;
            m_EffectRenderStatus[5]         = null;
            m_EffectRenderStatus[6]         = null;
            m_EffectRenderStatus[7]         = null;
            m_EffectRenderStatus[8]         = null;
            m_EffectRenderStatus[9]         = null;
            m_EffectRenderStatus[10]        = null;
            m_EffectRenderStatus[11]        = null;
            m_EffectRenderStatus[12]        = null;
            m_EffectCaptureStatus[0]        = null;
            m_EffectCaptureStatus[1]        = null;
            m_EffectCaptureStatus[2]        = null;
            m_EffectCaptureStatus[3]        = null;

            // The handler is detached before m_UI is cleared, so it does not fire again on the old
            // tree.
            m_UI.Unloaded -= UnloadUI;
            m_UI = null;

            // Both calls are queued at the same priority and run in queue order, so MakeUp runs
            // before the GetUIValue(null, -1) refresh. That refresh dereferences the fields
            // cleared above, so they must be bound again before it runs.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new pBuildUI(MakeUp));
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new pGetUIValue(GetUIValue), null, -1);
        }

        /************************************************************************************************\
        Function    :   SetPropertyValue
        Parameters  :   N/A
        Return      :   none
        Notes       :   Set UI element property.
        \************************************************************************************************/
        public override Int32 SetPropertyValue(String propertyValue)
        {

            // Input is ignored and 0 is returned.
            return 0;
        }


        /************************************************************************************************\
        Function    :   ReloadUI
        Parameters  :   N/A
        Return      :   Flag indicate if function is successfully called.
        Notes       :   Reload UI.
        \************************************************************************************************/
        public override Int32 ReloadUI()
        {
            // Nothing is reloaded, and 0 is returned.
            return 0;
        }
    }
} 

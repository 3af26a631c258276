/*
 * Shows an information dialog, loaded from a skin file, with the current device's codec, driver,
 * firmware and DirectX versions and the running assembly's version, plus a modal detail window
 * with rows read from an Information.info XML file. EventHandlerMapping looks up the named skin
 * elements and wires the handlers; UnloadUI removes the same handlers, drops the references and
 * queues MakeUp followed by GetInformationData so the skin is rebuilt and refilled. Both windows
 * stay alive between uses: a close request is cancelled and turned into a hide unless the
 * application is shutting down or m_CanClose is set. Two arrow buttons move the detail
 * ScrollViewer by a step stored in its Tag, and ScrollChanged enables each arrow only while there
 * is room to move that way.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Xml;
using System.Threading;
using System.Windows.Threading;

namespace APO_CPL
{
    public class DialogInfo : ISkinUIElement
    {
        private Button m_BtnExit;                                                           // Exit Information Window
        private Button m_BtnClose;                                                          // Exit Information Window
        private Button m_BtnDetail;                                                         // Show Detail Information Window
        private Hyperlink m_UrlLink;                                                        // Navigate Vista Audio DCP WEB site
        private ListView m_DetailInformation;                                               // List view of Detail Information

        private Canvas m_MainContent;                                                       // Main Content (from skin)

        private Button m_DetailWindowExit;                                                  // Exit Detail Information Window
        private Button m_DetailWindowClose;                                                 // Exit Detail Information Window
        public Window m_DetailWindow;                                                       // Detail Information Window(copy from skin object, was modified)
        private ScrollViewer m_DetailScrollViewer;                                          // Detail Information ScrollViewer
        private Grid m_DetailContent;                                                       // Detail Information Content
        private RepeatButton m_DetailWindowArrowUp;                                         // ScrollViewer ArrowUp
        private RepeatButton m_DetailWindowArrowDown;                                       // ScrollViewer ArrowDown

        private TextBlock m_AudioCodec;                                                     // Audio Codec
        private TextBlock m_DriverVer;                                                      // Driver Version
        private TextBlock m_FirmwareVer;                                                    // Firmware Version
        private TextBlock m_DirectXVer;                                                     // DirectX Version
        private TextBlock m_CPLVer;                                                         // APO_CPL Version

        /// <summary>
        /// Sets the skin file loaded for this element and its display name; m_CanClose starts
        /// false, so both Closing handlers turn a close into a hide until it is set otherwise.
        /// </summary>
        public DialogInfo()
        {
            m_UIFileName = "Dialog_Info.xaml";
            Name = "Information Dialog";
            m_CanClose = false;
        }

        /// <summary>
        /// 當裝置端點支援此APO時，UI呼叫method，回傳是否裝置端可以顯示此APO UI
        /// </summary>
        /// <param name="DevInfo">裝置資訊</param>
        /// <returns>是否裝置端可以顯示此APO UI</returns>
        public override bool IsSupported(DEVICEINFO DevInfo)
        {
            // Returns true for any device, so the information dialog is offered for every
            // endpoint.
            return true;
        }

        /// <summary>
        /// There is no effect state to synchronise, so these events are ignored.
        /// </summary>
        public override void EffectSync(int ComponentType, int EventId) { }

        /// <summary>
        /// Drag Information Window
        /// </summary>
        /// <param name="sender">Caller Object</param>
        /// <param name="e">Event Argument</param>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // e.Source is the element that raised the event; a source that is not a
                // FrameworkElement makes this cast throw, the empty catch absorbs it, and the
                // window stays where it is.
                FrameworkElement fromObj = (FrameworkElement)e.Source;

                // Only a press on the window background, its title bar image or its title text
                // starts a drag, so clicks on buttons and other controls keep their normal
                // behaviour.
                if (((fromObj is Window) && fromObj.Name == "DialogInfo") ||
                    ((fromObj is Image) && fromObj.Name == "InfoTitleBar") ||
                    ((fromObj is TextBlock) && fromObj.Name == "ml_DialogWelcomeMsgBar_Text"))
                {
                    Window winObj = (Window)m_UI;
                    // DragMove runs until the mouse button is released and throws if the left
                    // button is no longer down; that exception is swallowed below.
                    winObj.DragMove();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Get Information Data
        /// </summary>
        public void GetInformationData()
        {
            object propertyValue = null;
            // The loop stops at the entry in GlobalClass.DevInfoList whose DeviceId equals
            // GlobalClass.CurrentDeviceId; with no match it runs to the end and leaves the last
            // entry in ptrDevInfo, and with an empty list the newly constructed DEVICEINFO is
            // used.
            DEVICEINFO ptrDevInfo = new DEVICEINFO();

            // Get Device Information
            for (int i = 0; i < GlobalClass.DevInfoList.Count; i++)
            {
                ptrDevInfo = (DEVICEINFO)GlobalClass.DevInfoList[i];
                if (GlobalClass.CurrentDeviceId.Equals(ptrDevInfo.DeviceId))
                {
                    break;
                }
            }

            // Show Information Data
            if (GlobalClass.ValidDeviceList.Count != 0)
            {
                DEVICESTATE state = ptrDevInfo.DeviceState;
                ptrDevInfo.DeviceState = DEVICESTATE.DEVICE_STATE_ACTIVE;
                GlobalClass.GetPropertyValue(ptrDevInfo, "GetAudioCodecName", null, ref propertyValue, typeof(String), "0.0.0.0", false);
                // propertyValue is reused for all four reads, so each result is copied into its
                // text block before the next read overwrites it.
                m_AudioCodec.Text = (String)propertyValue;
                GlobalClass.GetPropertyValue(ptrDevInfo, "GetDriverVer", null, ref propertyValue, typeof(String), "0.0.0.0", false);
                m_DriverVer.Text = (String)propertyValue;
                GlobalClass.GetPropertyValue(ptrDevInfo, "GetFirmwareVer", null, ref propertyValue, typeof(String), "0.0.0.0", false);
                m_FirmwareVer.Text = (String)propertyValue;
                GlobalClass.GetPropertyValue(ptrDevInfo, "GetDirectXVer", null, ref propertyValue, typeof(String), "0.0.0.0", false);
                m_DirectXVer.Text = (String)propertyValue;
                ptrDevInfo.DeviceState = state;

                // The APO_CPL version is the executing assembly's version in four-part form, for
                // example 1.2.3.4.
                m_CPLVer.Text = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        /// <summary>
        /// update UI's value to discriminant interface
        /// </summary>
        /// <param name="arg1">property name</param>
        /// <param name="arg2">property value</param>
        public override void GetUIValue(object arg1, object arg2) { }

        /// <summary>
        /// usually uesd in update parameter value (currently unused)
        /// </summary>
        /// <returns>empty</returns>
        public override string GenerateXMLPropertyString() { return ""; }

        /// <summary>
        /// usually uesd in update UI's value to string (None value return)
        /// </summary>
        /// <returns>empty</returns>
        public override string GenerateXMLUIFunctionString() { return ""; }

        /// <summary>
        /// the information dialog keeps no property in profiles
        /// </summary>
        /// <returns>0</returns>
        public override int SetPropertyValue(string propertyValue) { return 0; }

        /// <summary>
        /// 卸載介面上的用戶操作event回傳函數
        /// </summary>
        /// <param name="sender">呼叫端物件</param>
        /// <param name="e">觸發此event的相依資料</param>
        public override void UnloadUI(object sender, RoutedEventArgs e)
        {
            // Each removal here mirrors a subscription in EventHandlerMapping; the Exit and Close
            // buttons of each window share one handler, so both buttons must be detached.
            m_DetailScrollViewer.ScrollChanged -= DetailScrollViewer_ScrollChanged;

            // Event handlers of Main content
            m_BtnExit.Click -= BtnExit_Click;
            m_BtnClose.Click -= BtnExit_Click;

            m_BtnDetail.Click -= BtnDetail_Click;
            m_UrlLink.RequestNavigate -= UrlLink_RequestNavigate;
            m_UI.MouseLeftButtonDown -= Window_MouseLeftButtonDown;

            // Event handlers of Detail window
            m_DetailWindowExit.Click -= DetailWindowExit_Click;
            m_DetailWindowClose.Click -= DetailWindowExit_Click;
            m_DetailWindow.MouseLeftButtonDown -= DetailWindow_MouseLeftButtonDown;

            m_DetailWindowArrowUp.Click -= DetailWindowArrowUp_Click;
            m_DetailWindowArrowDown.Click -= DetailWindowArrowDown_Click;

            ((Window)m_UI).Closing -= InformationWindow_Closing;
            m_DetailWindow.Closing -= DetailWindow_Closing;

            // Remove Main content object
            m_BtnExit = null;
            // The references are dropped so the old skin elements are not held by this object once
            // the skin is rebuilt.
            m_BtnClose = null;
            m_BtnDetail = null;
            m_MainContent = null;
            m_UrlLink = null;
            m_AudioCodec = null;
            m_DriverVer = null;
            m_FirmwareVer = null;
            m_DirectXVer = null;
            m_CPLVer = null;

            // Remove Detail content object
            m_DetailInformation = null;
            m_DetailWindowExit = null;
            m_DetailWindowClose = null;
            m_DetailWindow = null;
            m_DetailScrollViewer = null;
            m_DetailContent = null;
            m_DetailWindowArrowUp = null;
            m_DetailWindowArrowDown = null;

            // This handler detaches itself from Unloaded before m_UI is cleared, because the
            // reference is needed to reach the event.
            m_UI.Unloaded -= new RoutedEventHandler(UnloadUI);
            m_UI = null;
            // Both calls are queued at Normal priority and run in queue order after this handler
            // returns: MakeUp rebuilds the skin first, then GetInformationData writes into the
            // text blocks.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new pBuildUI(MakeUp));
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(GetInformationData));
        }

        /// <summary>
        /// Show Detail Information Window
        /// </summary>
        /// <param name="sender">Caller Object</param>
        /// <param name="e">Event Argument</param>
        private void BtnDetail_Click(object sender, RoutedEventArgs e)
        {
            // Clearing XmlResolver stops the parser from resolving external entities or DTDs while
            // loading the file.
            XmlDocument myXmlDoc = new XmlDocument();
            myXmlDoc.XmlResolver = null;
            try
            {
                // Add Row to Grid
                myXmlDoc.Load("Information.info");
                // Only the first Information element is read, and each of its child nodes becomes
                // one grid row; the file name is relative, so it resolves against the process's
                // current directory.
                XmlNodeList nodeList = myXmlDoc.GetElementsByTagName("Information");
                XmlNode nd = nodeList[0];
                XmlAttribute SourceValue = null;
                XmlAttribute VersionValue = null;
                XmlAttribute ModifiedDateValue = null;

                Border newBorder = null;
                TextBlock newTextBlock = null;

                // Old cells and rows are removed first, so a repeated click rebuilds the table
                // instead of appending to it.
                m_DetailContent.Children.Clear();
                m_DetailContent.RowDefinitions.Clear();
                for (int i = 0; i < nd.ChildNodes.Count; i++)
                {
                    m_DetailContent.RowDefinitions.Add(new RowDefinition());
                    // Each child needs Name, Version and ModifiedDate attributes; a missing one
                    // leaves null here, the Value access below throws, and the catch ends the loop
                    // while rows already built stay in the grid.
                    SourceValue = (XmlAttribute)nd.ChildNodes[i].Attributes.GetNamedItem("Name");
                    VersionValue = (XmlAttribute)nd.ChildNodes[i].Attributes.GetNamedItem("Version");
                    ModifiedDateValue = (XmlAttribute)nd.ChildNodes[i].Attributes.GetNamedItem("ModifiedDate");

                    // Column 0 holds the name, left aligned, with right and bottom borders in the
                    // skin's DetailCellBorderColor brush; the row index is the row just added.
                    newBorder = new Border();
                    newBorder.BorderThickness = new Thickness(0, 0, 1, 1);
                    newBorder.BorderBrush = (SolidColorBrush)m_MainContent.Resources["DetailCellBorderColor"];
                    Grid.SetColumn(newBorder, 0);
                    Grid.SetRow(newBorder, m_DetailContent.RowDefinitions.Count - 1);
                    newTextBlock = new TextBlock();
                    newTextBlock.TextAlignment = TextAlignment.Left;
                    newTextBlock.Foreground = (SolidColorBrush)m_MainContent.Resources["DetailFontColor"];
                    newTextBlock.Text = SourceValue.Value;
                    newBorder.Child = newTextBlock;
                    m_DetailContent.Children.Add(newBorder);

                    // Column 1 holds the version, centred, with the same right and bottom borders.
                    newBorder = new Border();
                    newBorder.BorderThickness = new Thickness(0, 0, 1, 1);
                    newBorder.BorderBrush = (SolidColorBrush)m_MainContent.Resources["DetailCellBorderColor"];
                    Grid.SetColumn(newBorder, 1);
                    Grid.SetRow(newBorder, m_DetailContent.RowDefinitions.Count - 1);
                    newTextBlock = new TextBlock();
                    newTextBlock.TextAlignment = TextAlignment.Center;
                    newTextBlock.Foreground = (SolidColorBrush)m_MainContent.Resources["DetailFontColor"];
                    newTextBlock.Text = VersionValue.Value;
                    newBorder.Child = newTextBlock;
                    m_DetailContent.Children.Add(newBorder);

                    // Column 2 holds the modified date, centred, with only a bottom border in a
                    // fixed opaque grey of 192, 192, 192.
                    newBorder = new Border();
                    if (i + 1 == nd.ChildNodes.Count)
                    {
                        newBorder.BorderThickness = new Thickness(0, 0, 0, 1);
                    }
                    else
                    {
                        newBorder.BorderThickness = new Thickness(0, 0, 0, 1);
                    }
                    newBorder.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 192, 192, 192));
                    Grid.SetColumn(newBorder, 2);
                    Grid.SetRow(newBorder, m_DetailContent.RowDefinitions.Count - 1);
                    newTextBlock = new TextBlock();
                    newTextBlock.TextAlignment = TextAlignment.Center;
                    newTextBlock.Foreground = (SolidColorBrush)m_MainContent.Resources["DetailFontColor"];
                    newTextBlock.Text = ModifiedDateValue.Value;
                    newBorder.Child = newTextBlock;
                    m_DetailContent.Children.Add(newBorder);
                }

            }
            catch (Exception)
            {
            }

            ((Window)m_UI).ShowInTaskbar = false;
            // The main window is taken off the taskbar while the modal detail window is shown and
            // put back once ShowDialog returns; the detail window opens even when the table could
            // not be built.
            m_DetailWindow.ShowDialog();
            ((Window)m_UI).ShowInTaskbar = true;
        }

        /// <summary>
        /// Exit Detail Information Window
        /// </summary>
        /// <param name="sender">Caller Object</param>
        /// <param name="e">Event Argument</param>
        private void DetailWindowExit_Click(object sender, RoutedEventArgs e)
        {
            // Hide keeps the window object, which comes from the skin resources, so it can be
            // shown again on the next click.
            m_DetailWindow.Hide();
        }

        /// <summary>
        /// Drag Detail Information Window
        /// </summary>
        /// <param name="sender">Caller Object</param>
        /// <param name="e">Event Argument</param>
        private void DetailWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Uses the same filter as the main window's drag handler, matched against the
                // detail window's own element names.
                FrameworkElement fromObj = (FrameworkElement)e.Source;

                if (((fromObj is Window) && fromObj.Name == "DetailWindow") ||
                    ((fromObj is Image) && fromObj.Name == "DetailWindowTitleBar") ||
                    ((fromObj is TextBlock) && fromObj.Name == "ml_DetailWindowTitleBar_Text"))
                {
                    m_DetailWindow.DragMove();
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 用SetEventHandler使介面上有響應
        /// </summary>
        /// <returns>0代表成功執行</returns>
        public override int EventHandlerMapping()
        {
            // Every name looked up here must exist in the loaded skin; a missing element leaves
            // null, and wiring a handler to it below throws.
            m_BtnExit = (Button)m_UI.FindName("BtnExit");
            m_BtnClose = (Button)m_UI.FindName("BtnClose");
            m_BtnDetail = (Button)m_UI.FindName("BtnDetail");
            m_MainContent = (Canvas)m_UI.FindName("MainContent");
            m_UrlLink = (Hyperlink)m_UI.FindName("UrlLink");

            m_AudioCodec = (TextBlock)m_UI.FindName("AudioCodec");
            m_DriverVer = (TextBlock)m_UI.FindName("DriverVer");
            m_FirmwareVer = (TextBlock)m_UI.FindName("FirmwareVer");
            m_DirectXVer = (TextBlock)m_UI.FindName("DirectXVer");
            m_CPLVer = (TextBlock)m_UI.FindName("CPLVer");

            m_DetailInformation = (ListView)m_UI.FindName("DetailInformation");
            m_DetailWindowExit = (Button)m_UI.FindName("DetailWindowExit");
            m_DetailWindowClose = (Button)m_UI.FindName("DetailWindowClose");

            // The detail window is taken from MainContent's resources, so m_MainContent must be
            // found before this line.
            m_DetailWindow = (Window)m_MainContent.Resources["DetailWindow"];
            m_DetailScrollViewer = (ScrollViewer)m_UI.FindName("DetailScrollViewer");
            m_DetailContent = (Grid)m_UI.FindName("DetailContent");
            m_DetailWindowArrowUp = (RepeatButton)m_UI.FindName("DetailWindowArrowUp");
            m_DetailWindowArrowDown = (RepeatButton)m_UI.FindName("DetailWindowArrowDown");

            // Add event handlers of Main content
            m_DetailScrollViewer.ScrollChanged += DetailScrollViewer_ScrollChanged;
            // The Exit and Close buttons both hide the main window through BtnExit_Click.
            m_BtnExit.Click += BtnExit_Click;
            m_BtnClose.Click += BtnExit_Click;
            m_BtnDetail.Click += BtnDetail_Click;
            m_UrlLink.RequestNavigate += UrlLink_RequestNavigate;
            m_UI.MouseLeftButtonDown += Window_MouseLeftButtonDown;

            // Add event handlers of Detail window
            m_DetailWindowExit.Click += DetailWindowExit_Click;
            m_DetailWindowClose.Click += DetailWindowExit_Click;
            m_DetailWindow.MouseLeftButtonDown += DetailWindow_MouseLeftButtonDown;

            m_DetailWindowArrowUp.Click += DetailWindowArrowUp_Click;
            m_DetailWindowArrowDown.Click += DetailWindowArrowDown_Click;

            ((Window)m_UI).Closing += InformationWindow_Closing;
            m_DetailWindow.Closing += DetailWindow_Closing;

            // Unloaded runs UnloadUI, which removes every handler added here.
            m_UI.Unloaded += new RoutedEventHandler(UnloadUI);
            return 0;
        }

        /// <summary>
        /// Prevent "InformationWindow" closing, just hidden
        /// </summary>
        /// <param name="sender">Caller Object</param>
        /// <param name="e">Event Argument</param>
        public void InformationWindow_Closing(object sender, CancelEventArgs e)
        {
            // The close is cancelled unless the application is shutting down or m_CanClose allows
            // it, so the window survives and can be shown again.
            if (!GlobalClass.IsShutdown && !m_CanClose)
            {
                e.Cancel = true;
                // The hide is queued rather than done here because WPF does not allow visibility
                // changes while a window is inside its Closing event.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new pDispatchThread(InformationWindow_Hide));
            }
        }

        /// <summary>
        /// "InformationWindow" Hide function
        /// </summary>
        public void InformationWindow_Hide()
        {
            ((Window)m_UI).Hide();
        }

        /// <summary>
        /// Prevent "DetailWindow" closing, just hidden
        /// </summary>
        /// <param name="sender">Caller Object</param>
        /// <param name="e">Event Argument</param>
        public void DetailWindow_Closing(object sender, CancelEventArgs e)
        {
            // Same rule as the main window: the detail window is kept and only hidden.
            if (!GlobalClass.IsShutdown && !m_CanClose)
            {
                e.Cancel = true;
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new pDispatchThread(DetailWindow_Hide));
            }
        }

        /// <summary>
        /// "DetailWindow" Hide function
        /// </summary>
        public void DetailWindow_Hide()
        {
            m_DetailWindow.Hide();
        }

        /// <summary>
        /// 目前沒有作用
        /// </summary>
        /// <returns>0代表成功執行</returns>
        public override int ReloadUI()
        {
            return 0;
        }

        /// <summary>
        /// Exit Information Window
        /// </summary>
        /// <param name="sender">Caller Object</param>
        /// <param name="e">Event Argument</param>
        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            ((Window)m_UI).Hide();
        }

        /// <summary>
        /// Vista Audio DCP WEB site
        /// </summary>
        /// <param name="sender">Caller Object</param>
        /// <param name="e">Event Argument</param>
        private void UrlLink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Starts a process for the link's absolute URI so the system's default handler opens
            // it; marking the event handled stops further handling of the request.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        /// <summary>
        /// Detail Information ScrollViewer Changed
        /// </summary>
        /// <param name="sender">Caller Object</param>
        /// <param name="e">Event Argument</param>
        public void DetailScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // The up arrow is disabled only at the top, where the offset is 0.
            if (e.VerticalOffset == 0)
            {
                m_DetailWindowArrowUp.IsEnabled = false;
            }
            else
            {
                m_DetailWindowArrowUp.IsEnabled = true;
            }

            // The down arrow is disabled once offset plus the explicit Height reaches the content
            // extent; for example, Height 200 and ExtentHeight 500 disable it at offset 300 or
            // more.
            if (e.VerticalOffset + m_DetailScrollViewer.Height >= m_DetailScrollViewer.ExtentHeight)
            {
                m_DetailWindowArrowDown.IsEnabled = false;
            }
            else
            {
                m_DetailWindowArrowDown.IsEnabled = true;
            }
        }

        /// <summary>
        /// Detail information ScrollViewer ArrowUp Function
        /// </summary>
        /// <param name="sender">Caller Object</param>
        /// <param name="e">Event Argument</param>
        private void DetailWindowArrowUp_Click(object sender, RoutedEventArgs e)
        {
            // Tag holds the step as text parsed in en-US number format; for example, Tag "20"
            // moves the offset from 60 to 40, and a Tag that is not a number makes Convert throw.
            m_DetailScrollViewer.ScrollToVerticalOffset(m_DetailScrollViewer.VerticalOffset - Convert.ToDouble(m_DetailScrollViewer.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat));
        }

        /// <summary>
        /// Detail information ScrollViewer ArrowDown Function
        /// </summary>
        /// <param name="sender">Caller Object</param>
        /// <param name="e">Event Argument</param>
        private void DetailWindowArrowDown_Click(object sender, RoutedEventArgs e)
        {
            // Uses the same Tag step as the up arrow, added instead of subtracted.
            m_DetailScrollViewer.ScrollToVerticalOffset(m_DetailScrollViewer.VerticalOffset + Convert.ToDouble(m_DetailScrollViewer.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat));
        }
    }
}

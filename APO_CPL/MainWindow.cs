/*
 * Connects the skin's main window to the endpoints that GlobalClass holds. EventHandlerMapping
 * looks up the named skin elements, places the status, peak meter and profile panels, and hooks
 * the window's handlers. GetUIValue then refreshes the jack buttons and the master volume from
 * driver properties. A clicked jack control is mapped back to its endpoint through its parent, and
 * a page is shown by hiding every FrameContent child before GlobalClass.ShowDefaultFrameContent
 * runs. Closing becomes hide-to-tray or quit, and when the skin unloads the handlers are unhooked,
 * m_UI is cleared and Rebuild is queued to make the window again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace APO_CPL
{
    /// <summary>
    /// Main window (skin MainWindow.xaml): jack buttons, page menu, effect pages, status, peak meter and profile panels,
    /// launch menu, master volume and the system tray icon
    /// </summary>
    public class MainWindow : ISkinUIElement
    {
        #region Public Variable
        /// <summary>
        /// Shows and hides the profile panel
        /// </summary>
        public ToggleButton m_PanelSwitchButton;
        /// <summary>
        /// Information, settings and quit
        /// </summary>
        public Popup m_LaunchMenu;
        /// <summary>
        /// Volume and mute of the default output endpoint
        /// </summary>
        public Popup m_PWindowMasterVol;
        /// <summary>
        /// System tray icon
        /// </summary>
        public System.Windows.Forms.NotifyIcon m_SystemTray;
        /// <summary>
        /// AppSetting "SystemTray"
        /// </summary>
        public bool m_IsSystemTrayShow;
        /// <summary>
        /// Window was shown when the skin was unloaded
        /// </summary>
        public bool m_IsWindowShow;
        #endregion

        #region Private Variable
        private Popup m_PJackPopupMenu;
        private Grid m_PJackPopupMenuContent;
        private Button m_BtnLaunchMenu;
        private Button m_MenuInformation;
        private Button m_MenuAppSetting;
        private Button m_MenuQuit;
        private Button m_BtnMasterVol;
        private Slider m_MasterVolume;
        private CheckBox m_MasterMute;
        private Button m_BtnWinMinimize;
        private Button m_BtnWinClose;
        #endregion

        /// <summary>
        /// The window starts as one that cannot really close, so Closing hides or quits instead.
        /// The tray is on, and the window counts as shown so Rebuild shows it unless m_IsWindowShow
        /// is changed. The tray icon is the one associated with the running assembly's file.
        /// </summary>
        public MainWindow()
            : base()
        {
            m_UIFileName = "MainWindow.xaml";
            Name = "Main Window";
            m_CanClose = false;
            m_IsSystemTrayShow = true;
            m_IsWindowShow = true;

            m_SystemTray = new System.Windows.Forms.NotifyIcon();
            m_SystemTray.Icon = System.Drawing.Icon.ExtractAssociatedIcon(System.Reflection.Assembly.GetExecutingAssembly().Location);
            m_SystemTray.MouseClick += new System.Windows.Forms.MouseEventHandler(SystemTray_MouseClick);
        }

        /// <summary>
        /// The main window applies to any endpoint.
        /// </summary>
        public override bool IsSupported(DEVICEINFO DevInfo)
        {
            return true;
        }

        public override void EffectSync(int ComponentType, int EventId)
        {
        }

        #region EventHandlerMapping
        /// <summary>
        /// Needs m_UI loaded from MainWindow.xaml with every name below. A missing element gives
        /// null, and the += on it throws; an element of another type fails the cast. Returns 0,
        /// matching Error.S_OK.
        /// </summary>
        public override int EventHandlerMapping()
        {
            m_PanelSwitchButton = (ToggleButton)m_UI.FindName("PanelSwitchButton");
            m_LaunchMenu = (Popup)m_UI.FindName("LaunchMenu");
            m_PWindowMasterVol = (Popup)m_UI.FindName("PWindowMasterVol");
            m_PJackPopupMenu = (Popup)m_UI.FindName("PJackPopupMenu");
            m_PJackPopupMenuContent = (Grid)m_UI.FindName("PJackPopupMenuContent");
            m_BtnLaunchMenu = (Button)m_UI.FindName("BtnLaunchMenu");
            m_MenuInformation = (Button)m_UI.FindName("MenuInformation");
            m_MenuAppSetting = (Button)m_UI.FindName("MenuAppSetting");
            m_MenuQuit = (Button)m_UI.FindName("MenuQuit");
            m_BtnMasterVol = (Button)m_UI.FindName("BtnMasterVol");
            m_MasterVolume = (Slider)m_UI.FindName("MasterVolume");
            m_MasterMute = (CheckBox)m_UI.FindName("MasterMute");
            m_BtnWinMinimize = (Button)m_UI.FindName("BtnWinMinimize");
            m_BtnWinClose = (Button)m_UI.FindName("BtnWinClose");

            // Each place comes from this skin, while the panel objects live in GlobalClass and
            // outlast skin reloads.
            PlacePanel((Panel)m_UI.FindName("StatusPanel"), GlobalClass.StatusPanel);
            PlacePanel((Panel)m_UI.FindName("PeakMeterPanel"), GlobalClass.PeakMeterPanel);
            PlacePanel((Panel)m_UI.FindName("ProfilePanel"), GlobalClass.ProfilePanel);

            // The tray tooltip is taken from the skin window's title.
            m_SystemTray.Text = ((Window)m_UI).Title;

            m_PanelSwitchButton.Click += new RoutedEventHandler(PanelSwitchButton_Click);
            m_BtnLaunchMenu.Click += new RoutedEventHandler(BtnLaunchMenu_Click);
            m_MenuInformation.Click += new RoutedEventHandler(MenuInformation_Click);
            m_MenuAppSetting.Click += new RoutedEventHandler(MenuAppSetting_Click);
            m_MenuQuit.Click += new RoutedEventHandler(MenuQuit_Click);
            m_BtnMasterVol.Click += new RoutedEventHandler(BtnMasterVol_Click);
            m_MasterVolume.ValueChanged += new RoutedPropertyChangedEventHandler<double>(MasterVolume_ValueChanged);
            m_MasterMute.Click += new RoutedEventHandler(MasterMute_Click);
            m_BtnWinMinimize.Click += new RoutedEventHandler(BtnWinMinimize_Click);
            m_BtnWinClose.Click += new RoutedEventHandler(BtnWinClose_Click);
            ((Window)m_UI).MouseLeftButtonDown += new MouseButtonEventHandler(Window_MouseLeftButtonDown);
            ((Window)m_UI).Closing += new System.ComponentModel.CancelEventHandler(MainWindow_Closing);
            // UnloadUI removes each of these, so a handler added here must also be removed there.
            m_UI.Unloaded += new RoutedEventHandler(UnloadUI);
            return 0;
        }
        #endregion

        #region GetUIValue
        /// <summary>
        /// Refresh jack enabled and default states and the master volume
        /// </summary>
        public override void GetUIValue(Object arg1, Object arg2)
        {
            // One holder is reused by every GetPropertyValue read below.
            object value = null;

            for (int i = 0; i < GlobalClass.EndpointList.Count; i++)
            {
                IEndpointInterface endpoint = (IEndpointInterface)GlobalClass.EndpointList[i];
                if (endpoint.m_JackButton == null)
                {
                    continue;   // new endpoint, its button comes with LoadEndpointButton
                }
                // A jack button is enabled only while its endpoint is Active; any other
                // DEVICESTATE greys it out.
                endpoint.m_JackButton.IsEnabled = (endpoint.DevInfo.DeviceState == DEVICESTATE.Active);
                // DefaultDeviceControl is read with argument 1 and default 0. The second child of
                // the jack button panel is its default-device radio, checked only when the driver
                // returns 1.
                GlobalClass.GetPropertyValue(endpoint.DevInfo, "DefaultDeviceControl", new object[] { 1 }, ref value, typeof(int), 0, false);
                ((RadioButton)((Panel)endpoint.m_JackButton).Children[1]).IsChecked = ((int)value == 1);
            }

            // DefaultRenderDevIndex of -1 means there is no entry in DevInfoList to use, so the
            // volume button is disabled and no volume is read.
            m_BtnMasterVol.IsEnabled = (GlobalClass.DefaultRenderDevIndex != -1);
            if (GlobalClass.DefaultRenderDevIndex != -1)
            {
                DEVICEINFO DevInfo = (DEVICEINFO)GlobalClass.DevInfoList[GlobalClass.DefaultRenderDevIndex];

                // The scalar is shown times 100 on the slider: a read of 0.35 puts the slider at
                // 35.
                GlobalClass.GetPropertyValue(DevInfo, "VolumeScalarControl", new object[] { -1 }, ref value, typeof(float), (float)0, false);
                // The handler is detached while the slider is set, so showing the driver's value
                // does not write it straight back through MasterVolume_ValueChanged.
                m_MasterVolume.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(MasterVolume_ValueChanged);
                m_MasterVolume.Value = (float)value * 100;
                m_MasterVolume.ValueChanged += new RoutedPropertyChangedEventHandler<double>(MasterVolume_ValueChanged);

                // Mute is read as an int; Convert.ToBoolean turns 0 into unchecked and any other
                // value into checked.
                GlobalClass.GetPropertyValue(DevInfo, "MuteControl", null, ref value, typeof(int), (int)0, false);
                m_MasterMute.IsChecked = Convert.ToBoolean(value, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            }
            else
            {
                // Without a default output, an open volume popup is closed, since its slider and
                // mute box work on DevInfoList[DefaultRenderDevIndex].
                m_PWindowMasterVol.IsOpen = false;
            }
        }
        #endregion

        #region Jack buttons and page menu
        /// <summary>
        /// Show the first page of the clicked endpoint
        /// </summary>
        public void JackButton_Click(object sender, RoutedEventArgs e)
        {
            // Only the endpoint's first APO page is shown. An endpoint with no effects, or a
            // sender that belongs to no endpoint, does nothing.
            IEndpointInterface endpoint = GetEndpoint(sender);
            if (endpoint != null && endpoint.m_APOEffects.Count != 0)
            {
                ShowPage((IAPOInterface)endpoint.m_APOEffects[0]);
            }
        }

        /// <summary>
        /// Open the page menu of the clicked endpoint
        /// </summary>
        public void JackButton_RightClick(object sender, MouseButtonEventArgs e)
        {
            // The jack button's parent carries a Tag equal to the Tag of that endpoint's page menu
            // in PJackPopupMenuContent. Only the matching menu stays visible; the others are
            // collapsed.
            object JackTag = ((FrameworkElement)((FrameworkElement)sender).Parent).Tag;

            foreach (FrameworkElement PageMenu in m_PJackPopupMenuContent.Children)
            {
                PageMenu.Visibility = JackTag.Equals(PageMenu.Tag) ? Visibility.Visible : Visibility.Collapsed;
            }
            // The popup opens at the clicked button.
            m_PJackPopupMenu.PlacementTarget = (UIElement)sender;
            m_PJackPopupMenu.IsOpen = true;
        }

        /// <summary>
        /// Show the page whose title button was clicked
        /// </summary>
        public void JackPopupMenu_Click(object sender, RoutedEventArgs e)
        {
            // The menu closes first. Then every endpoint's effects are searched for the page whose
            // m_TitleBtn is the sender; the first match is shown and the search stops.
            m_PJackPopupMenu.IsOpen = false;
            for (int i = 0; i < GlobalClass.EndpointList.Count; i++)
            {
                IEndpointInterface endpoint = (IEndpointInterface)GlobalClass.EndpointList[i];
                for (int j = 0; j < endpoint.m_APOEffects.Count; j++)
                {
                    IAPOInterface APO = (IAPOInterface)endpoint.m_APOEffects[j];
                    if (sender.Equals(APO.m_TitleBtn))
                    {
                        ShowPage(APO);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Make the endpoint the default device
        /// </summary>
        public void JackDefaultDeviceButtons_Click(object sender, RoutedEventArgs e)
        {
            IEndpointInterface endpoint = GetEndpoint(sender);
            if (endpoint != null)
            {
                // Writes 1u as DefaultDeviceControl with no arguments.
                GlobalClass.SetPropertyValue(endpoint.DevInfo, "DefaultDeviceControl", null, new object[] { 1u });
            }
        }

        /// <summary>
        /// Maps a control inside a jack button back to its endpoint. The sender must be a direct
        /// child of an m_JackButton, since only its Parent is compared; returns null when no
        /// endpoint owns it.
        /// </summary>
        private IEndpointInterface GetEndpoint(object JackButton)
        {
            for (int i = 0; i < GlobalClass.EndpointList.Count; i++)
            {
                IEndpointInterface endpoint = (IEndpointInterface)GlobalClass.EndpointList[i];
                if (endpoint.m_JackButton == ((FrameworkElement)JackButton).Parent)
                {
                    return endpoint;
                }
            }
            return null;
        }

        /// <summary>
        /// Pages are set to Hidden, not Collapsed, so they keep their layout space.
        /// CurrentSelectedPage is set before ShowDefaultFrameContent is called.
        /// </summary>
        private void ShowPage(IAPOInterface APO)
        {
            foreach (UIElement Page in ((Panel)m_UI.FindName("FrameContent")).Children)
            {
                Page.Visibility = Visibility.Hidden;
            }
            GlobalClass.CurrentSelectedPage = APO;
            GlobalClass.ShowDefaultFrameContent();
        }
        #endregion

        #region Launch menu, master volume, profile panel
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)     //Drag effect
        {
            // Dragging starts only when the press lands on the window itself or its title text, so
            // presses on buttons and pages stay with them.
            if (e.Source == m_UI || e.Source == m_UI.FindName("ml_MainWindowTitleBar_Text"))
            {
                ((Window)m_UI).DragMove();
            }
        }

        private void BtnWinMinimize_Click(object sender, RoutedEventArgs e)
        {
            ((Window)m_UI).WindowState = WindowState.Minimized;
        }

        private void BtnWinClose_Click(object sender, RoutedEventArgs e)
        {
            ((Window)m_UI).Close();     // MainWindow_Closing hides it to the tray, or quits
        }

        private void BtnLaunchMenu_Click(object sender, RoutedEventArgs e)
        {
            m_LaunchMenu.IsOpen = true;
        }

        private void MenuInformation_Click(object sender, RoutedEventArgs e)
        {
            ShowDialog(GlobalClass.DialogWindow);
        }

        private void MenuAppSetting_Click(object sender, RoutedEventArgs e)
        {
            ShowDialog(GlobalClass.DialogAppSetting);
        }

        private void MenuQuit_Click(object sender, RoutedEventArgs e)
        {
            Quit();
        }

        /// <summary>
        /// The dialog is refreshed with GetUIValue before it opens. The main window leaves the
        /// taskbar while the modal dialog runs and comes back when ShowDialog returns.
        /// </summary>
        private void ShowDialog(ISkinUIElement Dialog)
        {
            m_LaunchMenu.IsOpen = false;
            Dialog.GetUIValue(null, null);
            ((Window)m_UI).ShowInTaskbar = false;
            ((Window)Dialog.m_UI).ShowDialog();
            ((Window)m_UI).ShowInTaskbar = true;
        }

        /// <summary>
        /// Refreshes the jacks and the master volume before the popup opens, so it shows current
        /// driver values.
        /// </summary>
        private void BtnMasterVol_Click(object sender, RoutedEventArgs e)
        {
            GetUIValue(null, null);
            m_PWindowMasterVol.IsOpen = true;
        }

        private void MasterVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Turns the 0..100 slider back into the scalar: 35 becomes 0.35, written to
            // VolumeScalarControl with argument -1.
            DEVICEINFO DevInfo = (DEVICEINFO)GlobalClass.DevInfoList[GlobalClass.DefaultRenderDevIndex];
            GlobalClass.SetPropertyValue(DevInfo, "VolumeScalarControl", Convert.ToSingle(m_MasterVolume.Value / 100, GlobalClass.NumberFormatBy_enUS.NumberFormat), -1);
        }

        private void MasterMute_Click(object sender, RoutedEventArgs e)
        {
            DEVICEINFO DevInfo = (DEVICEINFO)GlobalClass.DevInfoList[GlobalClass.DefaultRenderDevIndex];
            // Convert.ToInt32 gives 1 for a checked box and 0 for unchecked.
            GlobalClass.SetPropertyValue(DevInfo, "MuteControl", Convert.ToInt32(m_MasterMute.IsChecked, GlobalClass.NumberFormatBy_enUS.NumberFormat), (object[])null);
        }

        private void PanelSwitchButton_Click(object sender, RoutedEventArgs e)
        {
            // The profile panel is refreshed before it is shown, so it opens with current values.
            PanelProfile ProfilePanel = (PanelProfile)GlobalClass.ProfilePanel;
            if (m_PanelSwitchButton.IsChecked == true)
            {
                ProfilePanel.GetUIValue(null, null);
                ProfilePanel.ShowProfilePanel();
            }
            else
            {
                ProfilePanel.HideProfilePanel();
            }
        }
        #endregion

        #region System tray and quit
        /// <summary>
        /// Keeps the stored setting in step with the icon. MainWindow_Closing checks the icon's
        /// Visible to choose between hiding and quitting.
        /// </summary>
        public void ShowSystemTray(bool IsShow)
        {
            m_IsSystemTrayShow = IsShow;
            m_SystemTray.Visible = IsShow;
        }

        /// <summary>
        /// A click with any mouse button shows, restores and activates the window.
        /// </summary>
        private void SystemTray_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            ((Window)m_UI).Show();
            ((Window)m_UI).WindowState = WindowState.Normal;
            ((Window)m_UI).Activate();
        }

        /// <summary>
        /// Closing the window hides it while the tray icon is on, and quits otherwise
        /// </summary>
        public void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing goes through once Quit has set IsShutdown or m_CanClose is true. Otherwise
            // it is cancelled, and the hide or quit is queued on the dispatcher, so it runs after
            // this Closing handler returns.
            if (GlobalClass.IsShutdown == false && m_CanClose == false)
            {
                e.Cancel = true;
                if (m_SystemTray.Visible)
                {
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new pDispatchThread(((Window)m_UI).Hide));
                }
                else
                {
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new pDispatchThread(Quit));
                }
            }
        }

        /// <summary>
        /// Save the settings, release the GPIO buttons and end the program
        /// </summary>
        private void Quit()
        {
            // IsShutdown is set first, so the Closing raised by Application.Shutdown is not
            // cancelled by MainWindow_Closing.
            GlobalClass.IsShutdown = true;
            GlobalClass.ProfileBackup();
            GlobalClass.GPIOClose();
            // The NotifyIcon is disposed so its icon does not linger in the notification area
            // after the process ends.
            m_SystemTray.Dispose();
            Application.Current.Shutdown();
        }
        #endregion

        /// <summary>
        /// Each -= builds a new delegate for the same method and target, which removes the one
        /// added in EventHandlerMapping.
        /// </summary>
        public override void UnloadUI(object sender, RoutedEventArgs e)
        {
            m_PanelSwitchButton.Click -= new RoutedEventHandler(PanelSwitchButton_Click);
            m_BtnLaunchMenu.Click -= new RoutedEventHandler(BtnLaunchMenu_Click);
            m_MenuInformation.Click -= new RoutedEventHandler(MenuInformation_Click);
            m_MenuAppSetting.Click -= new RoutedEventHandler(MenuAppSetting_Click);
            m_MenuQuit.Click -= new RoutedEventHandler(MenuQuit_Click);
            m_BtnMasterVol.Click -= new RoutedEventHandler(BtnMasterVol_Click);
            m_MasterVolume.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(MasterVolume_ValueChanged);
            m_MasterMute.Click -= new RoutedEventHandler(MasterMute_Click);
            m_BtnWinMinimize.Click -= new RoutedEventHandler(BtnWinMinimize_Click);
            m_BtnWinClose.Click -= new RoutedEventHandler(BtnWinClose_Click);
            ((Window)m_UI).MouseLeftButtonDown -= new MouseButtonEventHandler(Window_MouseLeftButtonDown);
            ((Window)m_UI).Closing -= new System.ComponentModel.CancelEventHandler(MainWindow_Closing);

            m_UI.Unloaded -= new RoutedEventHandler(UnloadUI);
            // m_UI is cleared here, and Rebuild makes it again through MakeUp before Show uses it.
            m_UI = null;

            // Background is below Normal priority, so Rebuild runs after the Normal-priority
            // dispatcher work queued before it.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new pDispatchThread(Rebuild));
        }

        /// <summary>
        /// After a skin reload, once the panels and pages are made again (at Normal priority): make the window with its
        /// panels, reload jacks, menus, pages, tray and transparency, and show the window again if it was shown
        /// </summary>
        private void Rebuild()
        {
            MakeUp();
            GlobalClass.UIReload();
            if (m_IsWindowShow)
            {
                ((Window)m_UI).Show();
            }
        }

        /// <summary>
        /// Place a status, peak meter or profile panel in its place, once the panel is made
        /// </summary>
        private void PlacePanel(Panel Place, object PanelObject)
        {
            // PanelObject must be an ISkinUIElement. If its m_UI is still null, Place is left
            // empty.
            UIElement PanelUI = ((ISkinUIElement)PanelObject).m_UI;
            if (PanelUI != null)
            {
                Place.Children.Add(PanelUI);
            }
        }

        /// <summary>
        /// The main window keeps no XML properties or UI functions; these members return an empty
        /// string or 0.
        /// </summary>
        public override String GenerateXMLPropertyString()
        {
            return "";
        }

        public override String GenerateXMLUIFunctionString()
        {
            return "";
        }

        public override int SetPropertyValue(String propertyValue)
        {
            return 0;
        }

        public override int ReloadUI()
        {
            return 0;
        }
    }
}

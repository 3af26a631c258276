/*
 * Acts as the WPF application object of an audio control panel. Startup parses switches, signals
 * or stops other running copies, reads settings, merges skin and language resources, turns the
 * device list into endpoint objects, builds the windows and picks the first effect page. Its
 * methods are published as GlobalClass delegates next to shared lists and flags, so other classes
 * call back in through those fields. Library callbacks and messages on its HwndSource window
 * mostly become event bit masks that NotifyRoutine queues to the dispatcher, where UIUpdate syncs
 * effects and GPIO LEDs or queues UIReload. Every rebuild runs LoadDevice, then
 * UpdateEndpointInterface, then the button, menu and page builders.
 */
namespace APO_CPL
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Interop;
    using System.Collections;
    using System.IO;
    using System.Windows.Controls;
    using System.Collections.Generic;
    using System.Text;
    using System.Threading;
    using System.Windows.Threading;
    using System.Xml;
    using System.Diagnostics;	


   /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class  App : Application
    {
        #region Private Variable
        /// <summary>
        /// Main Window
        /// </summary>
        private MainWindow            m_MainWindow;
        /// <summary>
        /// Device info
        /// </summary>
        private ISkinUIElement        m_DlgWnd;
        /// <summary>
        /// Setting Dialog
        /// </summary>
        private ISkinUIElement        m_DlgAppSetting;
         /// <summary>
        /// Sound graphs
        /// </summary>
        private ISkinUIElement        m_PanelPeakMeter;
        /// <summary>
        /// Status panel
        /// </summary>
        private ISkinUIElement        m_PanelStatus;
        /// <summary>
        /// Profile panel
        /// </summary>
        private ISkinUIElement        m_PanelProfile;
        /// <summary>
        /// Welcome Msg
        /// </summary>
        private ISkinUIElement        m_DlgWlCMsg;
        /// <summary>
        /// Prompt Msg
        /// </summary>
        private ISkinUIElement        m_DlgENCMsg;

        /// <summary>
        /// Holds the NotifyRoutine delegate that RegisterWinProc passes to
        /// GlobalClass.ConfLib.RegisterCallbackFunction. Because it lives in a field, the delegate
        /// stays referenced for as long as this App object does, not just for the length of the
        /// registering call.
        /// </summary>
        private pRegCallbackRoutine  pRegCallback;

        #region GPIO
        /// <summary>
        /// Delegate for GPIOCallBack, handed to ConfLib.StartDevice in each GPIORegister call.
        /// Keeping it in a field keeps it referenced after GPIORegister returns and across repeated
        /// registrations.
        /// </summary>
        private pGPIOCallBack pRegGPIOCallBack;

        /// <summary>
        /// Built in GPIORegister from the function pointer that GetCallBack returns. GPIONotify,
        /// pGPIOButtonIntPtr_Syn and GPIObuttonLEDUIUpdate call it to push a button structure's
        /// MODE_STATUS out. It is only reassigned when that pointer is non-zero, so a failed lookup
        /// leaves the earlier delegate, or null, in place.
        /// </summary>
        private pGPIOCallBack pRegSetLED;
        #endregion

        /// <summary>
        /// Parse the argument /h to decide this program need to show in front or not 
        /// </summary>
        private bool      m_FlagShowWindow;
        /// <summary>
        /// Parse the argument /i to decide if this program need to restore factory default setting.
        /// </summary>
        private bool      m_FlagRestoreFactoryDefault;
        /// <summary>
        /// Mutex for reloading UI
        /// </summary>
        private System.Threading.Mutex  m_Mutex_ReloadUI;

        private object              m_CriticalSection_Reload;
        /// <summary>
        /// UI Name for endpoint jack
        /// </summary>        
        private Dictionary<string,string>           m_JackItemName; 
        /// <summary>
        /// Key:   Name of AppSetting node.
        /// value: Value of appsetting node
        /// </summary>
        private Dictionary<string, string>          m_AppSettingProperty;
        /// <summary>
        /// Sorting rule for render device.
        /// </summary>
        private FormFactor[]                        m_RenderDeviceOrder;
        /// <summary>
        /// Sorting rule for capture device.
        /// </summary>
        private FormFactor[]                        m_CaptureDeviceOrder;
        /// <summary>
        /// Tag to load the saved profile only the first time the default page is shown
        /// </summary>        
        private bool                m_FirstLoadProfile;

        /// <summary>
        /// Id of device change window message for user mode 
        /// </summary>
        // WM_WINMM_DEVICECHANGE ('winmm_devicechange')
        private uint                m_WIMM_DEVICECHANGE;
        /// <summary>
        /// Tag to force this application quit 
        /// </summary>
        private bool                m_IsQuit;
        /// <summary>
        /// Tag to force all application profile to be clear
        /// </summary>
        private bool                m_IsClearProfile;
        /// <summary>
        /// Tag to decide startup process will validate device exist or not
        /// </summary>
        private bool                m_IsStartupDetectDeviceExist;
        /// <summary>
        /// How many FaceLift instance is exist
        /// </summary>
        private int                 m_AppInstanceCount;

        /// <summary>
        /// Interface class GUID used twice: once as a notification filter in RegisterWinProc, and
        /// again in WndProc to tell what a WM_DEVICECHANGE broadcast is about. A match on this one
        /// raises device events through NotifyRoutine.
        /// </summary>
        private System.Guid         m_KSAudioGUID;
        /// <summary>
        /// Second notification filter GUID. In WndProc a match on it only sets or clears
        /// GlobalClass.GPIOHIDGUIDIsOn, which decides whether a failed GPIO registration arms the
        /// retry timer.
        /// </summary>
        private System.Guid         m_KSHidGUID;

        #region Timer
        /// <summary>
        /// Timer driving CycleGCCollect every five seconds while it is enabled.
        /// </summary>
        private DispatcherTimer      m_CycleGC;

        /// <summary>
        /// One-shot use of a timer. WndProc enables it after a display change or a resume power
        /// code, and RefreshUI disables it on its first tick. The device and skin reload therefore
        /// runs once, about three seconds later, outside the message handler.
        /// </summary>
        private DispatcherTimer      m_RefreshUI;

        /// <summary>
        /// Retry timer for GPIO registration. GPIORegister enables it after a failed attempt while
        /// GlobalClass.GPIOHIDGUIDIsOn is set, and WndProc enables it on resume.
        /// RefreshGPIORegister queues one more attempt and disables it. The result is a
        /// three-second retry loop that ends when registration succeeds or the flag is cleared.
        /// </summary>
        private DispatcherTimer      m_GPIORegister;
        #endregion

        #region WinProc
        /// <summary>
        /// For winproc use 
        /// </summary>
        private HwndSource           m_HandleForWinProc;
        #endregion
        #endregion

        /// <summary>
        /// Rows of vendor id (column 0) and product id (column 1), as lowercase hex text matched
        /// against device id strings. LoadDevice accepts a device when any row matches, and an
        /// empty cell matches anything. GPIORegister opens the device of row 1. WndProc treats a
        /// removal whose name contains both parts of row 0 as the GPIO device leaving.
        /// </summary>
        private string[,] m_VendorAndProductID;


        /// <summary>
        /// Only prepares state. Apart from registering the winmm message id and creating the
        /// HwndSource window, nothing touches devices or windows until Application_Startup.
        /// </summary>
        public  App()
        {
            //Shutdown only on explicit request
            ShutdownMode = ShutdownMode.OnExplicitShutdown;

            GlobalClass.IsShutdown = false;

            // GPIO flags shared through GlobalClass start cleared. GPIOHIDGUIDIsOn starts true so
            // that the first failed registration arms the retry timer. The empty pointer array
            // makes the LED loops run zero times until the array is filled with button structures.
            GlobalClass.GPIOIsRegistered = false;
            GlobalClass.GPIORegisterEnter = false;
            GlobalClass.GPIOCanDoUpdateLED = false;
            GlobalClass.GPIOHIDGUIDIsOn = true;
            GlobalClass.pGPIOButtonIntPtr = new IntPtr[0];

            // Keys are the decimal data-flow number followed by the decimal jack-type number, the
            // way LoadEndpointButton builds them; values name button templates in the main window
            // resources. For example, data flow 1 and jack type 2 give "12", which selects
            // ItemMicIn.
            m_JackItemName = new  Dictionary<string,string>();
            m_JackItemName.Add("01", "ItemSpeakers");
            m_JackItemName.Add("04", "ItemSPDIFOut");
            m_JackItemName.Add("07", "ItemHP");
            m_JackItemName.Add("09", "ItemHDMI");
            m_JackItemName.Add("12", "ItemMicIn");
            m_JackItemName.Add("13", "ItemLineIn");
            m_JackItemName.Add("14", "ItemSPDIFIn");
            m_JackItemName.Add("18", "ItemStereoMix");
            m_JackItemName.Add("15", "ItemAuxIn");

            // USB Audio device
            m_VendorAndProductID = new string[2, 2];
            m_VendorAndProductID[1, 0] = "0b05";
            m_VendorAndProductID[1, 1] = "17b1";
            m_VendorAndProductID[0, 0] = "0d8c";
            m_VendorAndProductID[0, 1] = "0302";

            m_CriticalSection_Reload = new object();

            //Rednerdevice Order
            m_RenderDeviceOrder = new FormFactor[4];
            // Sorting order used by UpdateEndpointInterface. Render endpoints are listed in this
            // jack-type order, and a render endpoint whose jack type is not in this table is left
            // out of GlobalClass.EndpointList.
            m_RenderDeviceOrder[0] = FormFactor.Speakers;
            m_RenderDeviceOrder[1] = FormFactor.Headphone;
            m_RenderDeviceOrder[2] = FormFactor.SPDIF;
            m_RenderDeviceOrder[3] = FormFactor.HDMI;

            //CaptureDevice Order
            m_CaptureDeviceOrder = new FormFactor[5];
            // Same rule for capture endpoints. They follow all render endpoints, in this order,
            // and capture jack types missing from the table are dropped from the list.
            m_CaptureDeviceOrder[0] = FormFactor.Mic;
            m_CaptureDeviceOrder[1] = FormFactor.Line;
            m_CaptureDeviceOrder[2] = FormFactor.SPDIF;
            m_CaptureDeviceOrder[3] = FormFactor.StereoMix;
            m_CaptureDeviceOrder[4] = FormFactor.Aux;

            // Defaults before the switches are parsed: the window is shown, there is no factory
            // reset and no quit, and this process counts as the first instance.
            m_FlagShowWindow = true;
            m_FlagRestoreFactoryDefault = false;
            m_IsQuit = false;
            m_IsClearProfile = false;
            m_AppInstanceCount = 1;
            m_AppSettingProperty = new Dictionary<string, string>();
            // Registered message id. WndProc compares every incoming message with it and raises
            // event 0x40 through NotifyRoutine when it matches.
            m_WIMM_DEVICECHANGE = ConfLibary.RegisterWindowMessage("winmm_devicechange");
            m_FirstLoadProfile = true;
            m_IsStartupDetectDeviceExist = true;
            m_KSAudioGUID = new System.Guid("{6994ad04-93ef-11d0-a3cc-00a0c9223196}");
            m_KSHidGUID = new System.Guid("{4D1E55B2-F16F-11CF-88CB-001111000030}");

            #region Timer
            m_CycleGC = new System.Windows.Threading.DispatcherTimer();
            m_CycleGC.Tick += new EventHandler(CycleGCCollect);
            m_CycleGC.Interval = new TimeSpan(0, 0, 0, 5, 0);

            m_RefreshUI = new DispatcherTimer();
            m_RefreshUI.Tick += new EventHandler(RefreshUI);
            m_RefreshUI.IsEnabled = false;

            m_GPIORegister = new DispatcherTimer();
            m_GPIORegister.Tick += new EventHandler(RefreshGPIORegister);
            m_GPIORegister.IsEnabled = false;

            // Both timers fire three seconds after being enabled, and their handlers switch them
            // off on the first tick.
            m_RefreshUI.Interval = new TimeSpan(0, 0, 0, 3, 0);
            m_GPIORegister.Interval = new TimeSpan(0, 0, 0, 3, 0);
            #endregion

            #region WinProc
            // Creates a window handle from zeroed default parameters. Here it serves only as the
            // target for the WndProc hook, the device notifications and the library callback, all
            // set up in RegisterWinProc.
            m_HandleForWinProc  = new HwndSource(new HwndSourceParameters());
            #endregion

        }

        /// <summary>
        /// Reloads devices and endpoints, then queues the settings dialog's SkinReloading unless an
        /// earlier skin reload is still pending. Repeated ticks therefore never stack two skin
        /// reloads in the dispatcher queue.
        /// </summary>
        private void  RefreshUI(object sender, EventArgs e)
        {
            // Reload device
            GlobalClass.LoadDevice();
            // Update Endpoinclass;
            GlobalClass.UpdateEndpointInterface();

            if (GlobalClass.ReloadSkinOperation != null)
            {
                // A pending operation has not started yet; queueing another would run the skin
                // reload twice.
                if (GlobalClass.ReloadSkinOperation.Status.Equals(DispatcherOperationStatus.Pending))
                {
                    // skip
                }
                else
                {
                    GlobalClass.ReloadSkinOperation = this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(((DialogAppSetting)m_DlgAppSetting).SkinReloading));
                }

            }
            else
            {
                GlobalClass.ReloadSkinOperation = this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(((DialogAppSetting)m_DlgAppSetting).SkinReloading));
            }

            //Avoid someone call first, is hear fail .so
            if (GlobalClass.ReloadSkinOperation.Status.Equals(DispatcherOperationStatus.Pending)
                &&
                GlobalClass.ReloadUIOperation != null)
            {
                // While the skin reload is pending, any queued UIReload is aborted, so only one of
                // the two rebuilds runs. Abort has no effect on an operation that has already run.
                GlobalClass.ReloadUIOperation.Abort();
            }

            // Switching the timer off here makes each enable produce exactly one tick.
            m_RefreshUI.IsEnabled = false;
        }


        /// <summary>
        /// Queues GlobalClass.GPIORegister, which startup points at this class's GPIORegister, and
        /// stops the timer. A failed attempt re-enables the timer from inside GPIORegister.
        /// </summary>
        private void RefreshGPIORegister(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, GlobalClass.GPIORegister);
            m_GPIORegister.IsEnabled = false;
        }

        private void CycleGCCollect(object sender, EventArgs e)
        {
            // Collects, waits for pending finalizers, then collects again, so objects released by
            // those finalizers are reclaimed in the same tick.
            System.GC.Collect(2, System.GCCollectionMode.Forced);
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect(2, System.GCCollectionMode.Forced);
        }


        /// <summary>
        /// EnumThreadWindows callback, called for each window of the first thread of another
        /// running copy. On a quit or uninstall request, or once at least two other copies have
        /// been counted, it sends WM_EXIT_CPL; otherwise it sends WM_SHOW_CPL. Example: the count
        /// starts at 1, so the first other copy makes it 2 and is told to show; a second makes it 3
        /// and is told to exit.
        /// </summary>
        public bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam)
        {
            if (m_IsQuit||m_AppInstanceCount > 2)
            {
                //have parameter about try clear profile or not
                ConfLibary.SendMessage(hWnd, ConfLibary.WM_EXIT_CPL, (IntPtr)Convert.ToInt32(m_IsClearProfile), (IntPtr)0);
            }
            else
            {
                ConfLibary.SendMessage(hWnd, ConfLibary.WM_SHOW_CPL, IntPtr.Zero, IntPtr.Zero);
            }
            // Returning true keeps enumerating the remaining windows of that thread.
            return true;
        }


        /// <summary>
        /// Order matters here. Switches are parsed before other copies are signalled. The working
        /// directory is set before any relative skin, language or profile path is resolved.
        /// GlobalClass delegates and locks are filled before any loader or callback can use them.
        /// LoadUIStyle merges resources before LoadMainPanel builds the windows.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            Process[]      ProcessList = Process.GetProcesses();
            Process        CurrentProcess = Process.GetCurrentProcess();
            ProcessModule  PM;

            // Each switch is matched whole, in either letter case; unknown arguments are ignored.
            // Switches only set flags and never reset one, so "/h /q" both hides and quits.
            if (e.Args.Length != 0)
            {
                for (int i = 0; i < e.Args.Length; i++)
                {
                    switch (e.Args[i])
                    {
                        case "/h":
                        case "/H":
                            m_FlagShowWindow = false;
                            break;
                        case "/q":
                        case "/Q":
                            m_IsQuit = true;
                            break;
                        case "/u":
                        case "/U":
                            m_IsQuit = true;
                            m_IsClearProfile = true;
                            // /u deletes the whole application folder under ALLUSERSPROFILE, with
                            // AppSetting.xml and saved profiles, before other copies are told to
                            // exit with profile clearing. Those copies then skip their backup,
                            // which would otherwise recreate the folder.
                            string TempPath = System.Environment.GetEnvironmentVariable("ALLUSERSPROFILE") + "\\FaceLift";

                            DirectoryInfo profilepath = new DirectoryInfo(TempPath);

                            if (profilepath.Exists)
                            {
                                profilepath.Delete(true);
                            }		
                            break;
                        case "/d":
                        case "/D":
                            m_IsStartupDetectDeviceExist = false;
                            break;
                        case "/i":
                        case "/I":
                            m_FlagRestoreFactoryDefault = true;
                            break;
                    }
                }
            }

            // Counts other processes whose main module's original filename equals the literal
            // below, and signals each one's windows. Reading MainModule throws for processes that
            // can't be opened; the catch skips them, so they are never counted.
            for (int i = 0; i < ProcessList.Length; i++)
            {
                try
                {
                    PM = ProcessList[i].MainModule;
                    if (PM.FileVersionInfo.OriginalFilename.Equals("ELVAVEL ThunderFX.exe")
                        &&
                        ProcessList[i].Id != CurrentProcess.Id)
                    {
                        m_AppInstanceCount++;
                        // Only windows of the process's first thread are enumerated, so
                        // EnumWindowsProc reaches windows created on that thread alone.
                        ConfLibary.EnumThreadWindows((uint)ProcessList[i].Threads[0].Id, new ConfLibary.EnumWindowsProc(EnumWindowsProc), (IntPtr)0);
                    }
                }
                catch (Exception)
                {
                    // faile access module ,skip 
                }
               
            }


            //the target is multi thread for audio dispatch, so only one instance may exist
            if (m_IsQuit || m_AppInstanceCount > 1)
            {
                // ShutdownMode is OnExplicitShutdown, so this call is what ends the application;
                // the return stops the rest of startup.
                System.Windows.Application.Current.Shutdown();
                return;
            }

            //Force to change work path to program path
            string FilePath;   
            // The assembly location is cut at its last backslash to give its folder, e.g.
            // C:\app\panel.exe becomes C:\app. FilePath is reused below for FactoryDefault.xml.
            FilePath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            int index = FilePath.LastIndexOf('\\');
            FilePath = FilePath.Remove(index);
            System.IO.Directory.SetCurrentDirectory(FilePath);

            // An en-US number format is used wherever settings and tags are parsed, so "0.85"
            // reads the same on systems whose decimal separator is a comma.
            GlobalClass.NumberFormatBy_enUS = System.Globalization.CultureInfo.GetCultureInfo("en-US");

            GlobalClass.ConfLib = new ConfLibary();

            // The library reports through m_isInit whether it could start. If it couldn't, startup
            // ends with a message before any list, delegate or window exists.
            if (!((ConfLibary)GlobalClass.ConfLib).m_isInit)
            {
                MessageBox.Show("This OS version isn't supported.");
                this.Shutdown();
                return;
            }

            // The shared lists start empty; LoadDevice and UpdateEndpointInterface refill them on
            // every reload.
            GlobalClass.EndpointList = new ArrayList();
            GlobalClass.DevInfoList = new ArrayList();
            GlobalClass.ValidDeviceList = new ArrayList();

            // Publishes this class's methods as GlobalClass delegates, so dialogs and panels can
            // trigger reloads, profile saves and loads and endpoint updates without a reference to
            // App. They must be set before LoadMainPanel, the timers or any notification can call
            // through them.
            GlobalClass.UIReload = this.UIReload;
            GlobalClass.ProfileBackup = this.ProfileBackup;
            GlobalClass.SaveCurrentSettingToProfile = this.SaveCurrentSettingToProfile;
            GlobalClass.LoadProfileValue = this.LoadProfileValue;
            GlobalClass.UIUpdate = this.UIUpdate;
            GlobalClass.ShowDefaultFrameContent = this.ShowDefaultFrameContent;
            GlobalClass.UpdateEndpointInterface = this.UpdateEndpointInterface;
            GlobalClass.ModifyProfileImagePath = this.ModifyProfileImagePath;

            // Relative folder, resolved against the working directory, that ReLoadProfileImagePath
            // and ModifyProfileImagePath rewrite.
            GlobalClass.ProfileBasePath = "profile";

            GlobalClass.GlobalMutex = new System.Threading.Mutex();

            // WndProc is wrapped once, so RegisterWinProc can remove and re-add the same delegate
            // instance.
            GlobalClass.WinProc = new HwndSourceHook(this.WndProc);
            GlobalClass.PropertyCriticalSection = new object();
            GlobalClass.UILoadCriticalSection = new object();
            GlobalClass.LoadUIStyle = this.LoadUIStyle;
            GlobalClass.LoadDevice = this.LoadDevice;
            GlobalClass.LoadMainPanel = this.LoadMainPanel;
            GlobalClass.RemoveAllUIComponentFromVistualTree = this.RemoveAllUIComponentFromVistualTree;
            GlobalClass.LoadMainMenu = this.LoadMainMenu;
            GlobalClass.LoadPopMenu = this.LoadPopMenu;
            GlobalClass.LoadPageContent = this.LoadPageContent;
            GlobalClass.LoadEndpointButton = this.LoadEndpointButton;
            GlobalClass.ChangeSelectDevice = this.ChangeSelectDevice;
            GlobalClass.GPIORegister = this.GPIORegister;
            GlobalClass.GPIOClose = this.GPIOClose;
            #region Load App Setting
            // Fills m_AppSettingProperty. A missing or unreadable file leaves it empty, and every
            // lookup below then takes its default.
            LoadAppSetting();


            // Skin Name
            GlobalClass.SkinBasePath = "skin";
            // The default skin name is used when the setting is missing or blank. When the setting
            // names a folder that SkinFolderExistYesOrNot can't find, that name is first saved as
            // PreviousSkinName, which ModifyProfileImagePath uses as its source path. Example:
            // Skin="Blue" with no skin\Blue folder leaves PreviousSkinName "Blue" and selects the
            // default skin.
            if (m_AppSettingProperty.ContainsKey("Skin"))
            {
                if (!m_AppSettingProperty["Skin"].Trim().Equals(""))
                {
                    GlobalClass.SkinName = m_AppSettingProperty["Skin"];
                    
                    if (!SkinFolderExistYesOrNot(GlobalClass.SkinName))
                    {
                        GlobalClass.PreviousSkinName = GlobalClass.SkinName;
                        GlobalClass.SkinName = "FaceLift";
                    }
                }
                else
                    GlobalClass.SkinName = "FaceLift";
            }
            else
                GlobalClass.SkinName = "FaceLift";

            // Builds a relative path such as skin\Blue\. If that folder is missing under the
            // working directory, the default skin is used without touching PreviousSkinName.
            GlobalClass.SkinPath = GlobalClass.SkinBasePath + "\\" + GlobalClass.SkinName + "\\";

            DirectoryInfo skinpath = null;
            skinpath = new DirectoryInfo(System.IO.Directory.GetCurrentDirectory() + "\\" + GlobalClass.SkinPath);
            if (!skinpath.Exists)
            {
                GlobalClass.SkinName = "FaceLift";
                GlobalClass.SkinPath = GlobalClass.SkinBasePath + "\\" + GlobalClass.SkinName + "\\";
            }


            // Language
            GlobalClass.LanguageBasePath = "lang";
            // A blank MultiLanguage value means en-US, and a missing key means the current culture
            // name, e.g. de-DE. When lang\<name>\ doesn't exist, en-US is used. LoadUIStyle has
            // one more fallback for the strings file itself.
            if (m_AppSettingProperty.ContainsKey("MultiLanguage"))
            {
                if (!m_AppSettingProperty["MultiLanguage"].Trim().Equals(""))
                {
                    GlobalClass.Language = m_AppSettingProperty["MultiLanguage"];
                }
                else
                    GlobalClass.Language = "en-US";
            }
            else
            {
                GlobalClass.Language = System.Globalization.CultureInfo.CurrentCulture.Name;
            }

            GlobalClass.LanguagePath = GlobalClass.LanguageBasePath + "\\" + GlobalClass.Language + "\\";

            DirectoryInfo languagepath = null;
            languagepath = new DirectoryInfo(System.IO.Directory.GetCurrentDirectory() + "\\" + GlobalClass.LanguagePath);
            if (!languagepath.Exists)
            {
                GlobalClass.Language = "en-US";
                GlobalClass.LanguagePath = GlobalClass.LanguageBasePath + "\\" + GlobalClass.Language + "\\";
            }


            // Restores the last chosen device id. UpdateEndpointInterface replaces it with the
            // first valid id when that device is no longer present.
            if (m_AppSettingProperty.ContainsKey("AudioDevice"))
            {
                GlobalClass.CurrentDeviceId = m_AppSettingProperty["AudioDevice"];
            }
            #endregion

            m_Mutex_ReloadUI = new System.Threading.Mutex();
            
            // The callback is stored in its field before RegisterWinProc passes it on.
            pRegCallback = NotifyRoutine;
            RegisterWinProc();


            // Initial build order: resources, device list, endpoints, then windows and panels,
            // whose jack buttons need the endpoints. The info dialog's data gathering is queued,
            // so it runs only after this handler returns.
            LoadUIStyle();
            LoadDevice();
            UpdateEndpointInterface();
            LoadMainPanel();
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(((DialogInfo)m_DlgWnd).GetInformationData));

            bool needToShowMainWindow = false;
            // Check if system tray is enable
            if (m_AppSettingProperty.ContainsKey("SystemTray"))
            {
                // A value of "1" shows the tray icon. The flag is applied to the tray only when a
                // valid device exists, here or later in UIReload.
                m_MainWindow.m_IsSystemTrayShow = m_AppSettingProperty["SystemTray"].Equals("1");
            }


            //have valid device , display window
            if (GlobalClass.ValidDeviceList.Count != 0 &&
                GlobalClass.EndpointList.Count != 0 &&
                ((IEndpointInterface)GlobalClass.EndpointList[0]).m_IsValidDriver)
            {
                //show window
                needToShowMainWindow = m_FlagShowWindow;

                //Have parameter to force to restore factory default 
                if (m_FlagRestoreFactoryDefault)
                {
                     // /i applies FactoryDefault.xml from the program folder through the same
                     // loader used for saved profiles, and only when a valid device and driver are
                     // present.
                     LoadProfileValue(FilePath + "\\FactoryDefault.xml",null);
                }

                // have valid device so enable system tray function 
                m_MainWindow.ShowSystemTray(m_MainWindow.m_IsSystemTrayShow);
            }


            // Without a valid device, or with /h, the window is still shown once minimised with no
            // taskbar entry and then hidden. That gives it a handle and visual tree for a later
            // WM_SHOW_CPL or tray request.
            if (needToShowMainWindow)
            {
                //Show main window and then the welcome dialog
                
                ((System.Windows.Window)m_MainWindow.m_UI).WindowState = System.Windows.WindowState.Normal;
                ((System.Windows.Window)m_MainWindow.m_UI).Show();
                ((System.Windows.Window)m_MainWindow.m_UI).Activate();

                
                // The disable-welcome setting is mirrored into the check boxes of both the welcome
                // and settings dialogs. The welcome window is queued only when the setting is
                // missing or not "1", so it opens after the main window.
                if (m_AppSettingProperty.ContainsKey("BtnDisableWelcomeMsg"))
                {
                    if (m_AppSettingProperty["BtnDisableWelcomeMsg"].Equals("1"))
                    {
                        ((CheckBox)GlobalClass.DialogWelcomeMsg.m_UI.FindName("BtnDisableWelcomeMsg")).IsChecked = true;
                        ((CheckBox)GlobalClass.DialogAppSetting.m_UI.FindName("BtnDisableWelcomeMsg")).IsChecked = true;
                    }
                    else
                    {
                        ((CheckBox)GlobalClass.DialogWelcomeMsg.m_UI.FindName("BtnDisableWelcomeMsg")).IsChecked = false;
                        ((CheckBox)GlobalClass.DialogAppSetting.m_UI.FindName("BtnDisableWelcomeMsg")).IsChecked = false;

                        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                    new pShowWelcomeDialog(((DialogWelcomeMsg)GlobalClass.DialogWelcomeMsg).ShowWelcomeWindow));
                    }
                }
                else
                {
                    ((CheckBox)GlobalClass.DialogWelcomeMsg.m_UI.FindName("BtnDisableWelcomeMsg")).IsChecked = false;
                    ((CheckBox)GlobalClass.DialogAppSetting.m_UI.FindName("BtnDisableWelcomeMsg")).IsChecked = false;

                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                new pShowWelcomeDialog(((DialogWelcomeMsg)GlobalClass.DialogWelcomeMsg).ShowWelcomeWindow));
                }


            }
            else
            {
                //Load main window in memory silent.
                ((System.Windows.Window)m_MainWindow.m_UI).ShowInTaskbar = false;
                ((System.Windows.Window)m_MainWindow.m_UI).WindowState = System.Windows.WindowState.Minimized;
                ((System.Windows.Window)m_MainWindow.m_UI).Show();
                ((System.Windows.Window)m_MainWindow.m_UI).Hide();
                ((System.Windows.Window)m_MainWindow.m_UI).ShowInTaskbar = true;
            }

            // The prompt-message setting is mirrored into its two check boxes the same way,
            // whether or not the main window is shown, and without opening that dialog.
            if (m_AppSettingProperty.ContainsKey("BtnDisableENCPromptMsg"))
            {
                if (m_AppSettingProperty["BtnDisableENCPromptMsg"].Equals("1"))
                {
                    ((CheckBox)GlobalClass.DialogENCPromptMsg.m_UI.FindName("BtnDisableENCPromptMsg")).IsChecked = true;
                    ((CheckBox)GlobalClass.DialogAppSetting.m_UI.FindName("BtnDisableENCPromptMsg")).IsChecked = true;
                }
                else
                {
                    ((CheckBox)GlobalClass.DialogENCPromptMsg.m_UI.FindName("BtnDisableENCPromptMsg")).IsChecked = false;
                    ((CheckBox)GlobalClass.DialogAppSetting.m_UI.FindName("BtnDisableENCPromptMsg")).IsChecked = false;
                }
            }
            else
            {
                ((CheckBox)GlobalClass.DialogENCPromptMsg.m_UI.FindName("BtnDisableENCPromptMsg")).IsChecked = false;
                ((CheckBox)GlobalClass.DialogAppSetting.m_UI.FindName("BtnDisableENCPromptMsg")).IsChecked = false;
            }

            // These builders look up named elements in the main window's UI, so they run after the
            // window has been created and shown or preloaded.
            LoadMainMenu();
            LoadPopMenu();
            LoadPageContent();


            // With devices present, the page, peak meter and opacity are set up only when the
            // first endpoint reports a valid driver. The GPIO registration check below runs either
            // way.
            if (GlobalClass.ValidDeviceList.Count != 0 && GlobalClass.EndpointList.Count != 0)
            {
                if (((IEndpointInterface)GlobalClass.EndpointList[0]).m_IsValidDriver)
                {
                    ShowDefaultFrameContent();
                    m_PanelPeakMeter.GetUIValue(null, null);

                    if (m_AppSettingProperty.ContainsKey("UITransparent"))
                    {
                        // Opacity is stored as an en-US number, e.g. "0.85" gives 85% opacity.
                        GlobalClass.MainWindow.m_UI.Opacity = Convert.ToDouble(m_AppSettingProperty["UITransparent"], GlobalClass.NumberFormatBy_enUS.NumberFormat);
                    }
                }
                // valid device exsits but can't get GPIO button , so do regiester again
                if (GlobalClass.GPIOIsRegistered == false && GlobalClass.GPIORegisterEnter == false)
                {
                    // The enter flag is set before queueing, so a device-active event arriving
                    // before the queued call runs doesn't queue a second one; GPIORegister clears
                    // it when done.
                    GlobalClass.GPIORegisterEnter = true;
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, GlobalClass.GPIORegister);
                }
            }
            else
            {
                // /d suppresses the no-device message box.
                if (m_IsStartupDetectDeviceExist)
                {
                    DialogMessageBox dlg = ((DialogMessageBox)GlobalClass.DialogMessageBox);
                    dlg.ShowMessageBox(MessageType.OK,(string)Application.Current.Resources["ml_Main_DeviceNotExist"],GlobalClass.MainWindow.m_UI);
                }
            }
        }

        /// <summary>
        /// Picks the effect page to show and shows it. With no page selected, it takes the first
        /// effect of an active endpoint that has effects, limited to the default render device's
        /// data flow and jack type when DefaultRenderDevIndex is set. With a page selected, it
        /// finds the matching effect among the current endpoints, since a reload may have replaced
        /// the objects. The first call also loads the saved Profile.xml.
        /// </summary>
        public void ShowDefaultFrameContent()
        {
            IAPOInterface APO = null;
            Button jackbtn;
            bool pageFound = false;

            if (GlobalClass.CurrentSelectedPage == null)
            {
                if (GlobalClass.DefaultRenderDevIndex != -1)
                {
                    // DefaultRenderDevIndex indexes DevInfoList, not EndpointList, and -1 means no
                    // default was found.
                    DEVICEINFO devinfo = (DEVICEINFO)GlobalClass.DevInfoList[GlobalClass.DefaultRenderDevIndex];
                    for (int i = 0; i < GlobalClass.EndpointList.Count; i++)
                    {
                        IEndpointInterface endpoint = (IEndpointInterface)GlobalClass.EndpointList[i];
                        // Only active endpoints with at least one effect qualify. If none does,
                        // APO stays null and no page is made visible.
                        if (endpoint.DevInfo.DeviceState == DEVICESTATE.DEVICE_STATE_ACTIVE
                            && endpoint.m_APOEffects.Count != 0
                            && endpoint.DevInfo.DataFlow == devinfo.DataFlow
                            && endpoint.DevInfo.JackType == devinfo.JackType)
                        {
                            APO = (IAPOInterface)endpoint.m_APOEffects[0];
                            GlobalClass.CurrentSelectedPage = APO;
                            break;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < GlobalClass.EndpointList.Count; i++)
                    {
                        IEndpointInterface endpoint = (IEndpointInterface)GlobalClass.EndpointList[i];
                        if (endpoint.DevInfo.DeviceState == DEVICESTATE.DEVICE_STATE_ACTIVE
                            && endpoint.m_APOEffects.Count != 0)
                        {
                            APO = (IAPOInterface)endpoint.m_APOEffects[0];
                            GlobalClass.CurrentSelectedPage = APO;
                            break;
                        }
                    }
                }


            }
            else
            {
                for (int i = 0; i < GlobalClass.EndpointList.Count; i++)
                {
                    IEndpointInterface endpoint = (IEndpointInterface)GlobalClass.EndpointList[i];
                    //disable all jack , mark button
                    jackbtn = (Button)((Panel)endpoint.m_JackButton).Children[0];
                    // Every jack button is reset to MinWidth 0 here; the chosen page's button gets
                    // 1 below, which marks the selected jack.
                    jackbtn.MinWidth = 0;

                    if (!pageFound)
                    {
                        for (int j = 0; j < endpoint.m_APOEffects.Count; j++)
                        {
                            APO = (IAPOInterface)endpoint.m_APOEffects[j];
                            // The match is by device id, data flow and effect name rather than by
                            // reference, because UpdateEndpointInterface may have replaced the
                            // endpoint objects. The first match ends the search over all
                            // endpoints.
                            if (APO.EndpointObject.DevInfo.DeviceId.Equals(((IAPOInterface)GlobalClass.CurrentSelectedPage).EndpointObject.DevInfo.DeviceId)
                                &&
                                APO.EndpointObject.DevInfo.DataFlow.Equals(((IAPOInterface)GlobalClass.CurrentSelectedPage).EndpointObject.DevInfo.DataFlow)
                                && ((ISkinUIElement)APO).Name.Equals(((ISkinUIElement)((IAPOInterface)GlobalClass.CurrentSelectedPage)).Name))
                            {
                                GlobalClass.CurrentSelectedPage = APO;
                                pageFound = true;
                                break;
                            }
                        }
                    }
                }
            }


            // The chosen view is made visible, then asked to load its values through GetUIValue
            // and to sync through EffectSync.
            if (APO != null)
            {
                ((ISkinUIElement)APO).m_UI.Visibility = Visibility.Visible;

                #region equalize UI initialization
                ((ISkinUIElement)APO).GetUIValue(null,-1);
                #endregion

                #region peak meter sync
                ((ISkinUIElement)APO).EffectSync(0, -1);
                #endregion

                jackbtn = (Button)((Panel)APO.EndpointObject.m_JackButton).Children[0];
                jackbtn.MinWidth = 1;
            }

            // Profile.xml is read only on the first call, so later calls keep the live values. A
            // missing file makes LoadProfileValue return 1 and nothing changes.
            if (m_FirstLoadProfile)
            {
                LoadProfileValue(Environment.GetEnvironmentVariable("ALLUSERSPROFILE") + "\\FaceLift\\Profile.xml", null);
                m_FirstLoadProfile = false;
            }
        }
        
        #region Driver
        /// <summary>
        /// Hooks WndProc into the HwndSource window, registers that window for notifications on
        /// both interface class GUIDs, and registers the library callback. Removing the hook before
        /// adding it keeps a single hook if this runs more than once.
        /// </summary>
        private void RegisterWinProc()
        {

            GlobalClass.MHWND = m_HandleForWinProc;
            GlobalClass.MHWND.RemoveHook(GlobalClass.WinProc);
            GlobalClass.MHWND.AddHook(GlobalClass.WinProc);


            //Register device notify
            //Add KSAudio 
            DEV_BROADCAST_DEVICEINTERFACE DbcAudio;
            DbcAudio = new DEV_BROADCAST_DEVICEINTERFACE();
            // Both filters use the same size and device type values and differ only in the class
            // GUID. Broadcasts for either reach WndProc as WM_DEVICECHANGE.
            DbcAudio.dbch_size = 32;
            DbcAudio.dbch_devicetype = 5;
            DbcAudio.dbch_classguid = m_KSAudioGUID;

            //Add about GPIO monitor
            DEV_BROADCAST_DEVICEINTERFACE DbcHid;
            DbcHid = new DEV_BROADCAST_DEVICEINTERFACE();
            DbcHid.dbch_size = 32;
            DbcHid.dbch_devicetype = 5;
            DbcHid.dbch_classguid = m_KSHidGUID;
            

            ConfLibary.RegisterDeviceNotificationW(GlobalClass.MHWND.Handle, ref DbcAudio, 0x00000000);
            ConfLibary.RegisterDeviceNotificationW(GlobalClass.MHWND.Handle, ref DbcHid, 0x00000000);

            // Library events arrive through NotifyRoutine, which only queues UIUpdate, so they are
            // handled on the UI thread.
            GlobalClass.ConfLib.RegisterCallbackFunction(this.pRegCallback, GlobalClass.MHWND.Handle);

        }
        #endregion

        #region GPIO
        /// <summary>
        /// Register GPIO Callback
        /// </summary>
        private void GPIORegister()
        {
            // Opens the GPIO device of id-table row 1 and wires its button callback and LED
            // setter. The three step results are stored in GlobalClass, and success needs all
            // three to be 0. On success the LEDs are synced to the current property values and LED
            // updates are allowed. On failure the device is closed and, while the HID flag is set,
            // the retry timer is armed.
            uint  DeviceId = 0;
            // LED updates stay off until registration fully succeeds, so UIUpdate doesn't touch
            // the button structures while this runs.
            GlobalClass.GPIOCanDoUpdateLED = false;

            GlobalClass.GPIOLoadStartDevice = 0;
            GlobalClass.GPIOLoadGetCallBack = 0;
            GlobalClass.GPIOLoadGetButtonDescription = 0;

            // Closes any earlier session first, so registering again after resume or arrival
            // starts from a closed device.
            GlobalClass.GPIOClose();


            this.pRegGPIOCallBack = this.GPIOCallBack;
            

            GlobalClass.GPIOLoadStartDevice = GlobalClass.ConfLib.StartDevice(this.pRegGPIOCallBack, m_VendorAndProductID[1, 0], m_VendorAndProductID[1, 1]);
            GlobalClass.pGPIOIntPtr = IntPtr.Zero; 
            // GetCallBack fills pGPIOIntPtr; only a non-zero pointer is turned into the pRegSetLED
            // delegate.
            GlobalClass.GPIOLoadGetCallBack = GlobalClass.ConfLib.GetCallBack(ref GlobalClass.pGPIOIntPtr);
            if (GlobalClass.pGPIOIntPtr != IntPtr.Zero)
            {
                this.pRegSetLED = (pGPIOCallBack)Marshal.GetDelegateForFunctionPointer(GlobalClass.pGPIOIntPtr, typeof(pGPIOCallBack)); 
            }
            // GetButtonDescription receives the pointer even when it is zero, and its return code
            // counts toward success like the other two.
            GlobalClass.GPIOLoadGetButtonDescription = GlobalClass.ConfLib.GetButtonDescription(GlobalClass.pGPIOIntPtr, DeviceId);


            if (GlobalClass.GPIOLoadStartDevice             ==  0  && 
                GlobalClass.GPIOLoadGetCallBack             ==  0  && 
                GlobalClass.GPIOLoadGetButtonDescription    ==  0  )
            {
                GPIObuttonLEDUIUpdate(GlobalClass.pGPIOButtonIntPtr);
                GlobalClass.GPIOCanDoUpdateLED = true;
                GlobalClass.GPIOIsRegistered = true;
                
            }
            else
            {
                GlobalClass.GPIOClose();

                // Retries are armed only while the HID device is considered present; a HID removal
                // or a suspend clears the flag and ends the loop.
                if (GlobalClass.GPIOHIDGUIDIsOn)
                {
                    m_GPIORegister.IsEnabled = true;
                }
                
                GlobalClass.GPIOIsRegistered = false;
            }

            // Cleared on both paths, so the next device-active event or startup check may queue
            // registration again.
            GlobalClass.GPIORegisterEnter = false;

        }

        /// <summary>
        /// Button-press callback. GPIOClick is set first, so the next UIUpdate that reaches its LED
        /// step skips one resync and then clears the flag, leaving the LED as GPIONotify set it.
        /// </summary>
        public void GPIOCallBack(IntPtr pHidObj, uint dw)
        {
            GlobalClass.GPIOClick = true;
            GPIONotify(pHidObj);
        }

        /// <summary>
        /// Toggles the feature bound to a pressed button. The structure at pHidObj gives a data
        /// flow, jack type and function code. On the first endpoint with that flow and jack type,
        /// the property named after the function code is read, inverted, written back, copied into
        /// MODE_STATUS and sent to the LED. The matching entry of the global button array then gets
        /// the same status.
        /// </summary>
        public void GPIONotify(IntPtr pHidObj)
        {
            object value = null;
            bool GPIOLEDModeStatus = false;
           
            POBVETRA_HIDINFOR GPIOHIDInforObject = (POBVETRA_HIDINFOR)Marshal.PtrToStructure(pHidObj, typeof(POBVETRA_HIDINFOR));

            EDataFlow  CBbutton_DataFlow = GPIOHIDInforObject.DataFlow;
            FormFactor CBbutton_JackType = GPIOHIDInforObject.JackType;

            // The enum member's name becomes the property name, so the lookup works only when
            // FunctionMsg names match property names known to GetPropertyValue.
            string     CBbutton_Name = Convert.ToString((FunctionMsg)GPIOHIDInforObject.FunctionMsg);
            
            for (int i = 0; i < GlobalClass.EndpointList.Count; i++)
            {
                IEndpointInterface Endpoints = (IEndpointInterface)GlobalClass.EndpointList[i];

                if (Endpoints.DevInfo.DataFlow == CBbutton_DataFlow && Endpoints.DevInfo.JackType == CBbutton_JackType)
                {                    
                    GlobalClass.GetPropertyValue(Endpoints.DevInfo, CBbutton_Name, null, ref value, typeof(uint), (uint)0, true);
                    GPIOLEDModeStatus = Convert.ToBoolean(value);
                    // Inverts the read value. Example: a stored 1 converts to true and becomes
                    // false, and 0 is written back; any non-zero value likewise becomes 0.
                    GPIOLEDModeStatus = (GPIOLEDModeStatus == true ? false : true);
                    GlobalClass.SetPropertyValue(Endpoints.DevInfo, CBbutton_Name, Convert.ToUInt32(GPIOLEDModeStatus, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
                    GPIOHIDInforObject.MODE_STATUS = Convert.ToInt32(GPIOLEDModeStatus);
                    // The changed structure is written back into the same unmanaged memory before
                    // the LED setter reads it.
                    Marshal.StructureToPtr(GPIOHIDInforObject, pHidObj, true);

                    this.pRegSetLED(pHidObj, 0);
                    break;
                }
            }

            //Output Sync GPIO button status
            pGPIOButtonIntPtr_Syn(CBbutton_DataFlow, CBbutton_JackType, GPIOLEDModeStatus); 
        }

        /// <summary>
        /// Copies a new status into the first entry of GlobalClass.pGPIOButtonIntPtr with the same
        /// data flow and jack type, writes it back and calls the LED setter for it. Entries after
        /// that first match are left alone, and an empty array does nothing.
        /// </summary>
        private void pGPIOButtonIntPtr_Syn(EDataFlow CBbutton_DataFlow, FormFactor CBbutton_JackType, bool GPIOLEDModeStatus)
        {     
            int arrayLength = GlobalClass.pGPIOButtonIntPtr.Length;
            POBVETRA_HIDINFOR[] GPIOHIDInforObject = new POBVETRA_HIDINFOR[arrayLength];
             
            for (int i = 0; i < arrayLength; i++)
            {
                GPIOHIDInforObject[i] = (POBVETRA_HIDINFOR)Marshal.PtrToStructure(GlobalClass.pGPIOButtonIntPtr[i], typeof(POBVETRA_HIDINFOR));
                EDataFlow DataFlowSync = GPIOHIDInforObject[i].DataFlow;
                FormFactor JackTypeSync = GPIOHIDInforObject[i].JackType;

                if (DataFlowSync.Equals(CBbutton_DataFlow) && JackTypeSync.Equals(CBbutton_JackType))
                {
                    GPIOHIDInforObject[i].MODE_STATUS = Convert.ToInt32(GPIOLEDModeStatus);
                    Marshal.StructureToPtr(GPIOHIDInforObject[i], GlobalClass.pGPIOButtonIntPtr[i], true);
                    this.pRegSetLED(GlobalClass.pGPIOButtonIntPtr[i], 0);
                    break;
                }
            }
        }

        /// <summary>
        /// Brings each button LED in line with current property values. For every button structure
        /// it reads the property named by its function code on endpoints with the same data flow
        /// and jack type. Only when MODE_STATUS differs is the structure rewritten and sent to
        /// pRegSetLED. Buttons already in sync cause no LED call.
        /// </summary>
        public void GPIObuttonLEDUIUpdate(IntPtr[] pGPIOButtonIntPtr)
        {  
            object value = null;
            int arrayLength = pGPIOButtonIntPtr.Length;
            POBVETRA_HIDINFOR[] GPIOHIDInfor = new POBVETRA_HIDINFOR[arrayLength];

            for (int i = 0; i < arrayLength; i++)
            {
                GPIOHIDInfor[i] = (POBVETRA_HIDINFOR)Marshal.PtrToStructure(pGPIOButtonIntPtr[i], typeof(POBVETRA_HIDINFOR));
                EDataFlow DataFlowGetPropertyValue = GPIOHIDInfor[i].DataFlow;
                FormFactor JackTypeGetPropertyValue = GPIOHIDInfor[i].JackType;
                string NameGetPropertyValue = Convert.ToString((FunctionMsg)GPIOHIDInfor[i].FunctionMsg);
                int LEDStatus = GPIOHIDInfor[i].MODE_STATUS;

                for (int j = 0; j < GlobalClass.EndpointList.Count; j++)
                {
                    IEndpointInterface Enpoints = (IEndpointInterface)GlobalClass.EndpointList[j];

                    if (Enpoints.DevInfo.DataFlow == DataFlowGetPropertyValue && Enpoints.DevInfo.JackType == JackTypeGetPropertyValue)
                    {
                        GlobalClass.GetPropertyValue(Enpoints.DevInfo, NameGetPropertyValue, null, ref value, typeof(uint), (uint)0, true);

                        // Example: MODE_STATUS 0 with the property reading 1 sets MODE_STATUS to 1
                        // and sends it. The break then stops the search for this button, and the
                        // next button is checked.
                        if (LEDStatus.Equals(Convert.ToInt32(value)) == false)
                        {
                            GPIOHIDInfor[i].MODE_STATUS = Convert.ToInt32(value);
                            Marshal.StructureToPtr(GPIOHIDInfor[i], pGPIOButtonIntPtr[i], true);
                            this.pRegSetLED(pGPIOButtonIntPtr[i], 0);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Published as GlobalClass.GPIOClose. It runs before every registration, on session end
        /// and suspend, and when the current device is removed.
        /// </summary>
        public void GPIOClose()
        {
            GlobalClass.ConfLib.CloseGPIO();
        }
        #endregion

        /// <summary>
        /// Shows a window at zero size, without activation or a taskbar entry, then hides it. This
        /// way each window has been shown once before RemoveAllUIComponentFromVistualTree detaches
        /// and closes it.
        /// </summary>
        private void SilcentLoadWindow(System.Windows.Window Wnd)
        {
            Wnd.ShowInTaskbar = false;
            Wnd.ShowActivated = false;
            Wnd.Width = 0;
            Wnd.Height = 0;
            Wnd.Show();
            Wnd.Hide();
        }

        /// <summary>
        /// Tears down every top-level window and dialog. Each block sets m_CanClose, shows the
        /// window invisibly once, detaches it from the visual tree, closes it and clears m_CanClose
        /// again, so the flag is true only while this method closes that window. A block is skipped
        /// when its m_UI is null.
        /// </summary>
        private void RemoveAllUIComponentFromVistualTree()
        {
            m_DlgWnd.m_CanClose = true;
            if (m_DlgWnd.m_UI != null)
            {
                // GlobalClass.DialogWindow is the same object as m_DlgWnd, published in
                // LoadMainPanel. Its detail window goes through the same steps.
                SilcentLoadWindow((System.Windows.Window)GlobalClass.DialogWindow.m_UI);
                SilcentLoadWindow(((DialogInfo)m_DlgWnd).m_DetailWindow);

                ISkinUIElement.RemoveFromVisualTree((System.Windows.UIElement)(m_DlgWnd.m_UI));
                ISkinUIElement.RemoveFromVisualTree((System.Windows.UIElement)(((DialogInfo)m_DlgWnd).m_DetailWindow));

                ((System.Windows.Window)(m_DlgWnd.m_UI)).Close();
                ((DialogInfo)m_DlgWnd).m_DetailWindow.Close();
            }
            m_DlgWnd.m_CanClose = false;

            DialogMessageBox dlgMessageBox = ((DialogMessageBox)GlobalClass.DialogMessageBox);
            dlgMessageBox.m_CanClose = true;
            if (dlgMessageBox.m_UI != null)
            {
                SilcentLoadWindow((System.Windows.Window)(dlgMessageBox.m_UI));
                ISkinUIElement.RemoveFromVisualTree((System.Windows.UIElement)(dlgMessageBox.m_UI));
                ((System.Windows.Window)(dlgMessageBox.m_UI)).Close();
            }
            dlgMessageBox.m_CanClose = false;

            m_PanelProfile.m_CanClose = true;
            if (m_PanelProfile.m_UI != null)
            {
                SilcentLoadWindow(((PanelProfile)m_PanelProfile).m_NewProfileWindow);
                SilcentLoadWindow(((PanelProfile)m_PanelProfile).m_DeleteProfileWindow);

                ISkinUIElement.RemoveFromVisualTree((System.Windows.UIElement)(((PanelProfile)m_PanelProfile).m_NewProfileWindow));
                ISkinUIElement.RemoveFromVisualTree((System.Windows.UIElement)(((PanelProfile)m_PanelProfile).m_DeleteProfileWindow));
                ((PanelProfile)m_PanelProfile).m_NewProfileWindow.Close();
                ((PanelProfile)m_PanelProfile).m_DeleteProfileWindow.Close();
            }
            m_PanelProfile.m_CanClose = false;




            
            m_DlgAppSetting.m_CanClose = true;
            if (m_DlgAppSetting.m_UI != null)
            {
                SilcentLoadWindow(((System.Windows.Window)m_DlgAppSetting.m_UI));

                ISkinUIElement.RemoveFromVisualTree((System.Windows.UIElement)(m_DlgAppSetting.m_UI));
                ((System.Windows.Window)(m_DlgAppSetting.m_UI)).Close();
            }
            m_DlgAppSetting.m_CanClose = false;



            m_DlgWlCMsg.m_CanClose = true;
            if (m_DlgWlCMsg.m_UI != null)
            {
                SilcentLoadWindow(((System.Windows.Window)m_DlgWlCMsg.m_UI));

                ISkinUIElement.RemoveFromVisualTree((System.Windows.UIElement)(m_DlgWlCMsg.m_UI));
                ((System.Windows.Window)(m_DlgWlCMsg.m_UI)).Close();
            }
            m_DlgWlCMsg.m_CanClose = false;


            m_DlgENCMsg.m_CanClose = true;
            if (m_DlgENCMsg.m_UI != null)
            {
                SilcentLoadWindow(((System.Windows.Window)m_DlgENCMsg.m_UI));

                ISkinUIElement.RemoveFromVisualTree((System.Windows.UIElement)(m_DlgENCMsg.m_UI));
                ((System.Windows.Window)(m_DlgENCMsg.m_UI)).Close();
            }
            m_DlgENCMsg.m_CanClose = false;


            m_MainWindow.m_CanClose = true;
            if (m_MainWindow.m_UI != null)
            {
                if (m_MainWindow.m_SystemTray != null)
                {
                    m_MainWindow.m_SystemTray.Visible = false;
                }
                // Before closing, the main window records whether it was visible in
                // m_IsWindowShow, after the tray icon has been hidden.
                m_MainWindow.m_IsWindowShow = (m_MainWindow.m_UI.Visibility == Visibility.Visible);
                SilcentLoadWindow((System.Windows.Window)(m_MainWindow.m_UI));
                ISkinUIElement.RemoveFromVisualTree((System.Windows.UIElement)(m_MainWindow.m_UI));
                ((System.Windows.Window)(m_MainWindow.m_UI)).Close();
            }
            m_MainWindow.m_CanClose = false;
        }

        /// <summary>
        /// Load endpoint button control 
        /// it follow specific rule to decide action , so could not apply by total soft code
        /// </summary>
        public void LoadEndpointButton()
        {
            // For each endpoint whose data-flow/jack-type key is in m_JackItemName, clones the
            // matching button template from the main window resources and tags it. Endpoints with
            // other keys keep whatever m_JackButton they already had.
            string JackName        = null;
            string BtnTag          = null;
            Button jackbtn;


            for (int i = 0; i < GlobalClass.EndpointList.Count; i++)
            {
                IEndpointInterface endpoint = (IEndpointInterface)GlobalClass.EndpointList[i];

                // int plus string concatenates. Example: data flow 0 and jack type 7 give "0"+"7"
                // = "07", which selects ItemHP.
                BtnTag = Convert.ToInt32(endpoint.DevInfo.DataFlow, GlobalClass.NumberFormatBy_enUS.NumberFormat) + Convert.ToInt32(endpoint.DevInfo.JackType, GlobalClass.NumberFormatBy_enUS.NumberFormat).ToString();

                // Character 1 is the first digit of the jack type, so jack type 0 is skipped. Jack
                // types of 10 or more make keys three characters long, and no such key is in the
                // table.
                if (!BtnTag[1].Equals('0') && m_JackItemName.ContainsKey(BtnTag) == true)
                {
                    JackName = m_JackItemName[BtnTag];
                    // A new clone is made on every call, so an endpoint's button from an earlier
                    // call is replaced rather than reused.
                    endpoint.m_JackButton = (FrameworkElement)ISkinUIElement.CloneUIObject(GlobalClass.MainWindow.m_UI.Resources[JackName]);

                    // Tag is the device id, the data-flow number and the device info id joined as
                    // text, e.g. an id, then "1", then "3". LoadPopMenu copies it to the popup
                    // grid.
                    endpoint.m_JackButton.Tag = endpoint.DevInfo.DeviceId + Convert.ToInt32(endpoint.DevInfo.DataFlow, GlobalClass.NumberFormatBy_enUS.NumberFormat).ToString() + endpoint.DevInfo.id.ToString();

                    jackbtn = (Button)((Panel)endpoint.m_JackButton).Children[0];
                    // The tooltip joins the inner button's Tag from the cloned template with the
                    // endpoint's friendly name.
                    endpoint.m_JackButton.ToolTip = (string)jackbtn.Tag + " ( " + endpoint.m_FriendlyName + " )";
                }
            }


        }
        /// <summary>
        /// Creates each window and panel on the first call and publishes it in GlobalClass, then
        /// runs MakeUp on it on every call, so a later call works on the same objects. The main
        /// window's MakeUp runs after all the dialogs and panels. Jack buttons are loaded last,
        /// just before the main window's GetUIValue.
        /// </summary>
        private void LoadMainPanel()
        {
            if (m_DlgWnd == null)
            {
                m_DlgWnd = new DialogInfo();
                GlobalClass.DialogWindow = m_DlgWnd;
            }
            m_DlgWnd.MakeUp();

            if (m_MainWindow == null)
            {
                m_MainWindow = new MainWindow();
                GlobalClass.MainWindow = m_MainWindow;
            }


            if (GlobalClass.DialogMessageBox == null)
            {
                GlobalClass.DialogMessageBox = new DialogMessageBox();
            }

            DialogMessageBox dlgMessageBox = ((DialogMessageBox)GlobalClass.DialogMessageBox);
            dlgMessageBox.MakeUp();

            if (m_PanelPeakMeter == null)
            {
                m_PanelPeakMeter = new PanelPeakMeter();
                GlobalClass.PeakMeterPanel = m_PanelPeakMeter;
            }
            m_PanelPeakMeter.MakeUp();

            if (m_PanelStatus == null)
            {
                m_PanelStatus = new PanelStatus();
                GlobalClass.StatusPanel         = m_PanelStatus;
            }
            m_PanelStatus.MakeUp();
            m_PanelStatus.GetUIValue(null,-2);
            
            if (m_PanelProfile == null)
            {
                m_PanelProfile = new PanelProfile();
                GlobalClass.ProfilePanel        = m_PanelProfile;
            }
            m_PanelProfile.MakeUp();

            if (m_DlgWlCMsg == null)
            {
                m_DlgWlCMsg = new DialogWelcomeMsg();
                GlobalClass.DialogWelcomeMsg    = m_DlgWlCMsg;
            }
            m_DlgWlCMsg.MakeUp();

            if (m_DlgENCMsg == null)
            {
                m_DlgENCMsg = new DialogENCPromptMsg();
                GlobalClass.DialogENCPromptMsg = m_DlgENCMsg;
            }
            m_DlgENCMsg.MakeUp();

            if (m_DlgAppSetting == null)
            {
                m_DlgAppSetting = new DialogAppSetting();
                GlobalClass.DialogAppSetting    = m_DlgAppSetting;
            }
            m_DlgAppSetting.MakeUp();



            m_MainWindow.MakeUp();



            LoadEndpointButton();
            m_MainWindow.GetUIValue(null,-2);	// Notify
        }

        /// <summary>
        /// Reads the first AppSetting element of AppSetting.xml into m_AppSettingProperty, keyed by
        /// each child's UIName with its Value attribute as the value. A missing or unreadable file
        /// returns with the dictionary unchanged. Add throws on a repeated key, so a duplicate
        /// UIName in the file, or a call without clearing first, ends this method with an
        /// exception.
        /// </summary>
        private void LoadAppSetting()
        {
            XmlDocument doc = new XmlDocument();
            XmlNodeList  appsetting = null;

            // With no resolver, DTDs and external entities referenced by the file are not fetched.
            doc.XmlResolver = null;

            try
            {
                doc.Load(Environment.GetEnvironmentVariable("ALLUSERSPROFILE") + "\\FaceLift\\AppSetting.xml");
                appsetting = doc.GetElementsByTagName("AppSetting");

            }
            catch (Exception)
            {
                // File path exception or not exist , so skip
                return;
            }

            // A child missing either attribute makes GetNamedItem return null and the Value read
            // throw.
            for (int i = 0; i < appsetting[0].ChildNodes.Count; i++)
            {
                this.m_AppSettingProperty.Add(((XmlNode)appsetting[0].ChildNodes[i]).Attributes.GetNamedItem("UIName").Value,((XmlNode)appsetting[0].ChildNodes[i]).Attributes.GetNamedItem("Value").Value);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns>
        ///  0 mean get device list and syn gpio button
        /// -1 mean no device
        /// </returns>
        private int LoadDevice()
        {
            // Fills DevInfoList from the library, then rebuilds ValidDeviceList as the distinct
            // device ids that match a row of m_VendorAndProductID. It returns 1 when GetDeviceList
            // reports non-zero, even though the lists are still filled with what it gave, 3 when
            // anything throws, and 0 otherwise.
            int ret = 0;

            bool valid;
 
            try
            {
                GlobalClass.DevInfoList.Clear();
               ret = GlobalClass.ConfLib.GetDeviceList(ref GlobalClass.DevInfoList);

                GlobalClass.ValidDeviceList.Clear();
                for (int i = 0; i < GlobalClass.DevInfoList.Count; i++)
                {
                    DEVICEINFO devinfo = (DEVICEINFO)GlobalClass.DevInfoList[i];
                    
                    // IF not match our claim vendor and device id , abort processing
                    if (m_VendorAndProductID.GetLength(0) != 0)
                    {
                        valid = false;
                        for (int j = 0; j < m_VendorAndProductID.GetLength(0); j++)
                        {
                            // A row matches when its vendor part appears as "\vid_xxxx&" or
                            // "ven_xxxx&" and its product part as "&pid_yyyy&" or "&dev_yyyy&".
                            // For example an id containing \vid_abcd&pid_1234& matches the row
                            // (abcd, 1234). The compare is case-sensitive, so the id text must use
                            // the table's lowercase hex.
                            if ((m_VendorAndProductID[j, 0].Equals("")
                                || devinfo.DeviceId.IndexOf(@"\vid_" + m_VendorAndProductID[j, 0] + "&") != -1
                                || devinfo.DeviceId.IndexOf(@"ven_" + m_VendorAndProductID[j, 0] + "&") != -1)
                                &&
                                (m_VendorAndProductID[j, 1].Equals("")
                                || devinfo.DeviceId.IndexOf(@"&pid_" + m_VendorAndProductID[j, 1] + "&") != -1
                                || devinfo.DeviceId.IndexOf(@"&dev_" + m_VendorAndProductID[j, 1] + "&") != -1))
                            {
                                valid = true;
                            }
                        }
                        if (!valid)
                        {
                            continue;
                        }
                    }
                    

                    // Each id is added once, even when several DevInfoList entries share it.
                    if (!GlobalClass.ValidDeviceList.Contains(devinfo.DeviceId))
                    {
                        GlobalClass.ValidDeviceList.Add(devinfo.DeviceId);
                    }
                }

                if (ret != 0)
                {
                    return  1;
                }
            }

            catch (Exception)
            {
                return 3;
            }
            return 0;
        }

        /// <summary>
        /// Update endpoint interface , if driver is update completely ,this will cause some trouble
        /// </summary>
        public void UpdateEndpointInterface()
        {
            #region Local Variable declaration
            // Rebuilds GlobalClass.EndpointList for the current device. Each DevInfoList entry of
            // that device with a known jack type is recorded by jack type, checked for being a
            // default device and counted. It is then either matched to an existing endpoint, which
            // is kept with its DevInfo refreshed, or wrapped in a new one. Old endpoints left
            // unmatched lose their views. Finally the list is ordered by the render and capture
            // tables.
            IEndpointInterface endpoint;
            IAPOInterface      apoEffect;

            DEVICEINFO         tempdev;

            object             value = null;

            // clean up
            GlobalClass.CurrentJackItemCount = 0;

            // clean up
            GlobalClass.CurrentSpeakerDevInfo       = new DEVICEINFO();
            GlobalClass.CurrentSpdifOutDevInfo      = new DEVICEINFO();
            GlobalClass.CurrentHeadPhoneDevInfo     = new DEVICEINFO();
            GlobalClass.CurrentMicInDevInfo         = new DEVICEINFO();
            GlobalClass.CurrentLinInDevInfo         = new DEVICEINFO();
            GlobalClass.CurrentSpdifInDevInfo       = new DEVICEINFO();           

            // -1 means no default was found; both indexes refer to DevInfoList positions.
            GlobalClass.DefaultRenderDevIndex  = -1 ;
            GlobalClass.DefaultCaptureDevIndex = -1 ;
            #endregion
            
            // CurrentDeviceId becomes empty when no device is valid; otherwise it stays if still
            // valid, or else becomes the first valid id. Example: a saved id for an unplugged
            // device is replaced by ValidDeviceList[0].
            if (GlobalClass.ValidDeviceList.Count == 0)
            {
                GlobalClass.CurrentDeviceId = "";
            }
            else if (!GlobalClass.CurrentDeviceId.Equals(""))
            {
                if (!GlobalClass.ValidDeviceList.Contains(GlobalClass.CurrentDeviceId))
                {
                    GlobalClass.CurrentDeviceId = (string)GlobalClass.ValidDeviceList[0];
                }
            }
            else
            {
                GlobalClass.CurrentDeviceId = (string)GlobalClass.ValidDeviceList[0];
            }

            #region Move Endpoint interface to temp array .it will save trouble of remove UI element in wpf visual tree
            // Old endpoints are moved aside, and each one that matches again is moved back into
            // the new list. Whatever remains in TempEndpointList afterwards is torn down.
            ArrayList TempEndpointList = GlobalClass.EndpointList;
            GlobalClass.EndpointList = new ArrayList();
            #endregion

            bool hasmatch = false;
            int i;
            //For loop for deviceinfolist
            #region For Loop For DeviceInfoList
            for (int j = 0; j < GlobalClass.DevInfoList.Count; j++)
            {
                tempdev = ((DEVICEINFO)GlobalClass.DevInfoList[j]);
                hasmatch = false;

                //Pass 2 filter condition , first is deiceid match , second don't know jacktype .
                // for second condition , we will remove unknown jacktype , and don't need to update
                // two parameter for this 
                if (GlobalClass.ValidDeviceList.Contains(tempdev.DeviceId) && GlobalClass.CurrentDeviceId.Equals(tempdev.DeviceId) && !tempdev.JackType.Equals(FormFactor.UnknowJack))
                {
                    // Matching entries are also stored per jack type for other code. Speaker,
                    // headphone and mic are taken for either data flow, and when several entries
                    // match, the last one wins.
                    if (tempdev.JackType == FormFactor.Speakers)
                    {
                       GlobalClass.CurrentSpeakerDevInfo = tempdev;
                    }
                    if (tempdev.JackType == FormFactor.SPDIF && tempdev.DataFlow == EDataFlow.eRender)
                    {
                       GlobalClass.CurrentSpdifOutDevInfo = tempdev;
                    }
                    if (tempdev.JackType == FormFactor.Headphone)
                    {
                       GlobalClass.CurrentHeadPhoneDevInfo = tempdev;
                    }
                    if (tempdev.JackType == FormFactor.Mic)
                    {
                       GlobalClass.CurrentMicInDevInfo = tempdev;
                    }
                    if (tempdev.JackType == FormFactor.Line && tempdev.DataFlow == EDataFlow.eCapture)
                    {
                        GlobalClass.CurrentLinInDevInfo = tempdev;
                    }
                    if (tempdev.JackType == FormFactor.SPDIF && tempdev.DataFlow == EDataFlow.eCapture)
                    {
                        GlobalClass.CurrentSpdifInDevInfo = tempdev;
                    }

                    // DefaultDeviceControl is read as an int; 1 marks the entry as the default for
                    // its data flow. The index stored is j, its position in DevInfoList, and the
                    // last such entry wins.
                    GlobalClass.GetPropertyValue(tempdev, "DefaultDeviceControl", new object[]{(int)1 }, ref value, typeof(int), (int)0, false);
                    if (((int)value) == 1)
                    {
                        if (tempdev.DataFlow == EDataFlow.eRender)
                        {
                            GlobalClass.DefaultRenderDevIndex = j;
                        }
                        else
                        {
                            GlobalClass.DefaultCaptureDevIndex = j;
                        }

                    }   

                    //Get CurrentJackItemCount
                     GlobalClass.CurrentJackItemCount++;


                    #region 1.Check whether tempdev is matched in tempEndpointlist or not.
                    //1.Check whether tempdev is matched in tempEndpointlist or not.
                    for (i = TempEndpointList.Count - 1; i > -1; i--)
                    {
                        endpoint = (IEndpointInterface)TempEndpointList[i];

                        //if the property of DeviceId is equal .
                        if (tempdev.DeviceId.Equals(endpoint.DevInfo.DeviceId) && tempdev.JackType.Equals(endpoint.DevInfo.JackType))
                        {
                            //but the extrainfo is not match .move to next item
                            if (tempdev.ExtraInfo != null)
                            {

                                // With ExtraInfo set, only an endpoint whose ExtraInfo is equal
                                // matches; with it null, only an endpoint whose ExtraInfo is also
                                // null matches. The search runs from the end, and after break, i
                                // still holds the matched index.
                                if (!tempdev.ExtraInfo.Equals(endpoint.DevInfo.ExtraInfo))
                                    continue;

                                //Update DevInfo...
                                endpoint.DevInfo = tempdev;
                                hasmatch = true;
                                break;
                            }
                            else if (endpoint.DevInfo.ExtraInfo == null)
                            {
                                //Update DevInfo...
                                endpoint.DevInfo = tempdev;
                                hasmatch = true;
                                break;
                            }
                        }
                    }
                    #endregion
                    // 2. If has match=true, then remove it from tempEndpointList and then 
                    // move it to Endpointlist,
                    if (hasmatch)
                    {
                        // i is the index the search left. Removing the entry keeps it from being
                        // matched twice or torn down below, and the endpoint keeps its existing
                        // views.
                        GlobalClass.EndpointList.Add(TempEndpointList[i]);
                        TempEndpointList.RemoveAt(i);
                    }
                    // 3. If it doesn't match , create new Endpoint object, then add it to EndpointList
                    else
                    {
                        // New endpoints are built from the device info alone; LoadEndpointButton
                        // gives them a jack button later.
                        endpoint = new IEndpointInterface(tempdev);
                        GlobalClass.EndpointList.Add(endpoint);
                    }

                }
            }
            #endregion

            // clean up endpoint interface that cache value but don't using anymore , because of system configure change 
            #region Clear Useless Endpoint
            for (i = TempEndpointList.Count - 1; i > -1; i--)
            {
                // An old endpoint no longer reported. The handlers LoadMainMenu added to its
                // buttons are removed with -=, then the jack button, every effect view and each
                // view's TitleBtn resource are removed from the visual tree, and the effects list
                // is emptied.
                endpoint = (IEndpointInterface)TempEndpointList[i];

                #region  Remove Jack Button from Visual Tree
                if (endpoint.m_JackButton != null)
                {
                    if (((Panel)endpoint.m_JackButton).Children.Count != 0)
                    {
                        Button jackbtn = (Button)((Panel)endpoint.m_JackButton).Children[0];
                        // Child 0 must be a Button and child 1 a RadioButton, the same layout
                        // LoadMainMenu relies on.
                        RadioButton jackbtn2 = (RadioButton)((Panel)endpoint.m_JackButton).Children[1];
                        jackbtn.Click -= new RoutedEventHandler(m_MainWindow.JackButton_Click);
                        jackbtn.MouseRightButtonUp -= new System.Windows.Input.MouseButtonEventHandler(this.m_MainWindow.JackButton_RightClick);
                        jackbtn2.Click -= new RoutedEventHandler(m_MainWindow.JackDefaultDeviceButtons_Click);
                    }

                    ISkinUIElement.RemoveFromVisualTree(endpoint.m_JackButton);

                }
                #endregion
                #region Remove all Asuio feature from Visuial Tree
                for (int j = endpoint.m_APOEffects.Count - 1; j > -1; j--)
                {
                    apoEffect = (IAPOInterface)endpoint.m_APOEffects[j];
                    ISkinUIElement.RemoveFromVisualTree(apoEffect.m_UI);
                    ISkinUIElement.RemoveFromVisualTree((FrameworkElement)apoEffect.m_UI.Resources["TitleBtn"]);
                    endpoint.m_APOEffects.RemoveAt(j);
                    apoEffect = null;
                }
                #endregion


                //remove endpoint from temp list
                TempEndpointList.RemoveAt(i);
            }
            #endregion
            #region Sorting DevinfoList by Properity DataFlow and JackType
            // Builds the final list: render endpoints in m_RenderDeviceOrder order, then capture
            // endpoints in m_CaptureDeviceOrder order, keeping the existing order within one jack
            // type. Example: render Headphone then Speakers become Speakers then Headphone.
            // Endpoints whose jack type is in neither table are left out.
            ArrayList  temp = new ArrayList();
            //Sort Render device information in  endpoint.
            int j_r = 0,j_c=0;
            for (int i_r = 0; i_r < m_RenderDeviceOrder.Length; i_r++)
            {
                for (j_r = 0; j_r < GlobalClass.EndpointList.Count; j_r++)
                {
                    endpoint = (IEndpointInterface)GlobalClass.EndpointList[j_r];
                   
                    if (endpoint.DevInfo.DataFlow.Equals(EDataFlow.eRender)
                        &&
                        endpoint.DevInfo.JackType.Equals(m_RenderDeviceOrder[i_r]))
                    {
                        // Feature support is refreshed only for endpoints that go into the final
                        // list.
                        endpoint.UpdateFeatureSupport();
                        endpoint.FreshAPOSupportFeature();
                        temp.Add(endpoint);
                    }
                }  
            }
            //Sort Capture device information in GlobalClass.EndpointList.
            for (int i_c = 0; i_c < m_CaptureDeviceOrder.Length; i_c++)
            {
                for (j_c = 0; j_c < GlobalClass.EndpointList.Count; j_c++)
                {
                    endpoint = (IEndpointInterface)GlobalClass.EndpointList[j_c];
                    
                    if (endpoint.DevInfo.DataFlow.Equals(EDataFlow.eCapture)
                        &&
                        endpoint.DevInfo.JackType.Equals(m_CaptureDeviceOrder[i_c]))
                    {
                        endpoint.UpdateFeatureSupport();
                        endpoint.FreshAPOSupportFeature();
                        temp.Add(endpoint);
                    }
                }
            }
            //Replace original Endpoint Interface .
            GlobalClass.EndpointList = temp;
            #endregion



        }


        /// <summary>
        /// Replaces all application resources with the current skin's dictionaries and the language
        /// strings. Res_Shared.xaml is merged first, then the other Res_*.xaml files in the order
        /// GetFiles returns them, then common.xaml for the language. Returns 2, with the resources
        /// already cleared, when the skin has no Res_Shared.xaml, and 0 otherwise.
        /// </summary>
        private int LoadUIStyle()
        {
            DirectoryInfo skinpath;
            FileInfo[]    dictionaryfiles = null;

            // Clearing first keeps keys of a previous skin from surviving a skin switch.
            Resources.MergedDictionaries.Clear();
            Resources.Clear();

            ResourceDictionary resource;

            skinpath = new DirectoryInfo(System.IO.Directory.GetCurrentDirectory() + "\\" + GlobalClass.SkinBasePath+ "\\" + GlobalClass.SkinName);

            if (skinpath == null)
                return  1;


            //Load Share Resource Dictionary
            dictionaryfiles = skinpath.GetFiles("Res_Shared.xaml");
            if (dictionaryfiles == null || dictionaryfiles.Length == 0)
            {
                return 2;
            }
            else
            {
                resource = (ResourceDictionary)ISkinUIElement.LoadUIFromXAML(dictionaryfiles[0].FullName);
                if (resource != null)
                {
                    Resources.MergedDictionaries.Add(resource);
                    resource = null;
                }    
            }
           
            dictionaryfiles = null;



            //Load Private Resource Dictionary
            dictionaryfiles = skinpath.GetFiles("Res_*.xaml");
            
            for (int i = 0; i < dictionaryfiles.Length; i++)
            {
                // The shared file also matches Res_*.xaml and is skipped so it isn't merged twice.
                if ((dictionaryfiles[i].Name == "Res_Shared.xaml"))
                {
                    continue;
                }
                resource = (ResourceDictionary)ISkinUIElement.LoadUIFromXAML(dictionaryfiles[i].FullName);
                if (resource != null)
                {
                    Resources.MergedDictionaries.Add(resource);
                    resource = null;
                }
            }


            // Language Setting        
            resource = (ResourceDictionary)ISkinUIElement.LoadUIFromXAML(GlobalClass.LanguagePath + "common.xaml");
            // When the language file fails to load, lang\en\common.xaml is tried; if that also
            // fails, no strings are merged. Both paths are relative to the working directory.
            if (resource == null)
            {
                resource = (ResourceDictionary)ISkinUIElement.LoadUIFromXAML(GlobalClass.LanguageBasePath + "\\en\\common.xaml");
            }
            if (resource != null)
            {
                System.Windows.Application.Current.Resources.MergedDictionaries.Add(resource);
            }
            resource = null;

            return 0;
        }

        /// <summary>
        /// Fills the JackMenu grid with one row per endpoint and places each jack button in it.
        /// Handlers for click, right-click and default-device selection are added with += and
        /// removed with -= in UpdateEndpointInterface. Buttons of inactive endpoints are disabled.
        /// The grid is CurrentJackItemCount rows high, e.g. 4 jacks with a Tag of 30 give 120.
        /// </summary>
        private void LoadMainMenu()
        {
            //get JackMenu object from MainWindow
            Grid JackMenu = (Grid)GlobalClass.MainWindow.m_UI.FindName("JackMenu");
            RowDefinition menurow = null;

            // The row height comes from the grid's Tag, parsed as an en-US number.
            double btnheight = Convert.ToDouble(JackMenu.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);

            // Clearing children and rows first detaches buttons from the previous build before
            // they are added again.
            JackMenu.Children.Clear();
            JackMenu.RowDefinitions.Clear();

            int j = 0;
            for (int i = 0; i < GlobalClass.EndpointList.Count; i++)
            {
                IEndpointInterface endpoint = (IEndpointInterface)GlobalClass.EndpointList[i];

                #region Bind Event
                //Bind
                Button jackbtn = (Button)((Panel)endpoint.m_JackButton).Children[0];
                RadioButton jackbtn2 = (RadioButton)((Panel)endpoint.m_JackButton).Children[1];
                jackbtn.Click += new RoutedEventHandler(this.m_MainWindow.JackButton_Click);
                jackbtn.MouseRightButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.m_MainWindow.JackButton_RightClick);
                jackbtn2.Click += new RoutedEventHandler(this.m_MainWindow.JackDefaultDeviceButtons_Click);
                #endregion

                #region insert endpoint list to main menu panel
                menurow = new RowDefinition();
                menurow.Height = new GridLength(btnheight);
                JackMenu.RowDefinitions.Add(menurow);
                JackMenu.Children.Add(endpoint.m_JackButton);
                Grid.SetRow(endpoint.m_JackButton, j++);
                #endregion

                #region Initialize endpoint js active state
                if (endpoint.DevInfo.DeviceState != DEVICESTATE.DEVICE_STATE_ACTIVE)
                {
                    endpoint.m_JackButton.IsEnabled = false;
                }
                else
                {
                    endpoint.m_JackButton.IsEnabled = true;
                }
                #endregion
            }

            JackMenu.Height = GlobalClass.CurrentJackItemCount * btnheight;
        }

        /// <summary>
        /// Builds one sub-grid per endpoint in PJackPopupMenuContent with the title buttons of its
        /// supported effects, filled column by column. Each button's click handler is removed
        /// before being added, so repeated builds keep one handler. Each sub-grid carries its
        /// endpoint's jack button Tag and is as high as its rows.
        /// </summary>
        private void LoadPopMenu()
        {
            //Clear PJackPopupMenuContent
            Grid PJackPopupMenuContent    = (Grid)GlobalClass.MainWindow.m_UI.FindName("PJackPopupMenuContent");
            // The resource must hold a boxed double, since it is unboxed directly; the modulo and
            // division below therefore work in floating point.
            double JackPopupMenuMaximumRows = (double)GlobalClass.MainWindow.m_UI.Resources["JackPopupMenuMaximumRows"];

            RowDefinition row= null;
            ColumnDefinition col = null;

            PJackPopupMenuContent.Children.Clear();

            for (int i = 0; i < GlobalClass.EndpointList.Count; i++)
            {
                IEndpointInterface endpoint = (IEndpointInterface)GlobalClass.EndpointList[i];

                row= new RowDefinition();
                Grid g = new Grid();

                int count = 0;
                for (int j = 0; j < endpoint.m_APOEffects.Count; j++)
                {
                    IAPOInterface apoEffect = (IAPOInterface)endpoint.m_APOEffects[j];

                    if (apoEffect.m_IsSupported)
                    {
                        apoEffect.m_TitleBtn.Click -= new RoutedEventHandler(m_MainWindow.JackPopupMenu_Click);
                        apoEffect.m_TitleBtn.Click += new RoutedEventHandler(m_MainWindow.JackPopupMenu_Click);

                        // Example with a maximum of 3 rows: items 0 to 4 land at (row, column)
                        // (0,0), (1,0), (2,0), (0,1), (1,1). A column is added at counts 0 and 3,
                        // and rows are added only until three exist.
                        if ((count % JackPopupMenuMaximumRows) == 0)
                        {
                            col = new ColumnDefinition();
                            g.ColumnDefinitions.Add(col);
                        }

                        if (((count % JackPopupMenuMaximumRows) >= g.RowDefinitions.Count))
                        {
                            row = new RowDefinition();
                            // Row height is the content grid's Tag plus its MinHeight, e.g. Tag 24
                            // and MinHeight 4 give 28.
                            row.Height = new GridLength(Convert.ToDouble(PJackPopupMenuContent.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat) + PJackPopupMenuContent.MinHeight);
                            g.RowDefinitions.Add(row);
                        }

                        // A WPF element can have only one parent, so the title button is removed
                        // from its previous grid before being added here.
                        Grid TitleParent = (Grid)apoEffect.m_TitleBtn.Parent;

                        if ((TitleParent != null))
                        {
                            if (TitleParent.Children.Contains(apoEffect.m_TitleBtn))
                            {
                                TitleParent.Children.Remove(apoEffect.m_TitleBtn);
                            }
                            TitleParent = null;
                        }

                        g.Children.Add(apoEffect.m_TitleBtn);
                        Grid.SetRow(apoEffect.m_TitleBtn, count % (int)JackPopupMenuMaximumRows);
                        Grid.SetColumn(apoEffect.m_TitleBtn, (int)Math.Floor((double)(count / JackPopupMenuMaximumRows)));
                        count++;
                    }
                }
                g.Tag = endpoint.m_JackButton.Tag;
                if (g.RowDefinitions.Count != 0)
                {
                    // Height is the row count times the first row's height, since all rows share
                    // one height.
                    g.Height = g.RowDefinitions.Count * g.RowDefinitions[0].Height.Value;
                }
                PJackPopupMenuContent.Children.Add(g);
            }
        }

        /// <summary>
        /// Moves every effect view of every endpoint into the FrameContent grid, hidden;
        /// ShowDefaultFrameContent then makes one visible. A view still attached to another Grid is
        /// removed from it first.
        /// </summary>
        private void LoadPageContent()
        {
            // Remove all ASIO effect from PanelContent
            Grid FrameContent = (Grid)GlobalClass.MainWindow.m_UI.FindName("FrameContent");
            FrameContent.Children.Clear();

            // insert 
            for (int i = 0; i < GlobalClass.EndpointList.Count; i++)
            {
                IEndpointInterface endpoint = (IEndpointInterface)GlobalClass.EndpointList[i];
                for (int j = 0; j < endpoint.m_APOEffects.Count; j++)
                {
                    IAPOInterface apoEffect = (IAPOInterface)endpoint.m_APOEffects[j];
                    apoEffect.m_UI.SetValue(System.Windows.Controls.UserControl.VisibilityProperty, Visibility.Hidden);

                    Grid AsfeParent = (Grid)apoEffect.m_UI.Parent;
                    if ((AsfeParent != null) && AsfeParent.Children.Contains(apoEffect.m_UI))
                    {
                        AsfeParent.Children.Remove(apoEffect.m_UI);
                    }
                    FrameContent.Children.Add(apoEffect.m_UI);
                }
            }
        }

        /// <summary>
        /// Entry point for library and window-message events. It only queues GlobalClass.UIUpdate
        /// at normal priority with the component type and event bits, so the work runs on the UI
        /// thread whatever thread called in. Type and Id are not forwarded.
        /// </summary>
        public void NotifyRoutine(int Type, int Id, int ComponentType, uint EventId)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, 
                                         GlobalClass.UIUpdate, 
                                         (object)ComponentType, 
                                         (object)EventId);
            
        }

        /// <summary>
        /// Handles one event, and the bits of EventId select the work. Matching sections run in
        /// this order: effect sync, GPIO registration, then a full reload that ends the method.
        /// Otherwise it goes on to format refresh, page, LED and panel refresh, and recomputing the
        /// default indexes when EventId equals the default-device value exactly.
        /// </summary>
        public void UIUpdate(int ComponentType, uint EventId)
        {
            #region Update Equalier & ASIO Board
            // Every effect of every endpoint is synced when any bit of this mask is set. Example:
            // 0x40, which WndProc sends for the winmm message, is 64 and matches.
            if ((EventId & (1 | 2 | 4 | 8 | 64 | 256 | 512)) != 0)
            {
                for (int j = 0; j < GlobalClass.EndpointList.Count; j++)
                {
                    IEndpointInterface endpoint = (IEndpointInterface)GlobalClass.EndpointList[j];
                    for (int k = 0; k < endpoint.m_APOEffects.Count; k++)
                    {
                        IAPOInterface apoEffect = (IAPOInterface)endpoint.m_APOEffects[k];
                        apoEffect.EffectSync(ComponentType, (int)EventId);
                    }
                }
            }
            #endregion 

            #region GPIO register
            if ((EventId & GlobalClass.CB_EVENT_DEVICE_ACTIVE) != 0)
            {
                if (GlobalClass.GPIOIsRegistered == false && GlobalClass.GPIORegisterEnter == false)
                {
                    GlobalClass.GPIORegisterEnter = true;
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, GlobalClass.GPIORegister);
                }
            }
            #endregion



            #region Device Notify
            // Any device state change queues a full UIReload unless a UI or skin reload is still
            // pending, so a burst of events queues at most one. The return skips the rest of this
            // method for that event.
            if ((EventId & (GlobalClass.CB_EVENT_DEVICE_ACTIVE | GlobalClass.CB_EVENT_DEVICE_DISABLED | GlobalClass.CB_EVENT_DEVICE_NOTPRESENT | GlobalClass.CB_EVENT_DEVICE_UNPLUGGED)) != 0)
            {
                bool need2Reload = true;
                if ((GlobalClass.ReloadUIOperation != null)
                    &&
                    GlobalClass.ReloadUIOperation.Status.Equals(DispatcherOperationStatus.Pending))
                {
                    need2Reload = false;
                }
                if ((GlobalClass.ReloadSkinOperation != null)
                    &&
                    GlobalClass.ReloadSkinOperation.Status.Equals(DispatcherOperationStatus.Pending))
                {
                    need2Reload = false;
                }
                if (need2Reload)
                {
                    GlobalClass.ReloadUIOperation = this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, GlobalClass.UIReload);
                }
                return;
            }
            #endregion



            #region Audio Configuration Change
            if ((EventId & GlobalClass.CB_EVENT_DEVICE_FORMAT) != 0)
            {
                for (int i = 0; i < GlobalClass.EndpointList.Count; i++)
                {
                    IEndpointInterface endpoint = (IEndpointInterface)GlobalClass.EndpointList[i];
                    // Each endpoint refreshes its own format data when the format bit is set.
                    endpoint.UpdateDeviceFormat();
                }
            }
            #endregion



            #region Update UI
            if ((GlobalClass.CurrentSelectedPage != null))
            {
                IAPOInterface Asfe = (IAPOInterface)GlobalClass.CurrentSelectedPage;
                if (Asfe.m_UI != null)
                {
                    Asfe.GetUIValue(ComponentType, EventId);
                    
                    #region GPIO buttons' LED update  
                    // LED resync runs only when the event didn't come from a button press,
                    // registration succeeded and LED updates are allowed. Exceptions from the
                    // button structures are swallowed. GPIOClick is cleared after this check, so
                    // one press suppresses one resync.
                    if (!GlobalClass.GPIOClick
                        &&
                        GlobalClass.GPIOIsRegistered
                        &&
                        !GlobalClass.pGPIOButtonIntPtr.Equals(null)
                        &&
                        GlobalClass.GPIOCanDoUpdateLED)
                    {
                        try
                        {
                            GPIObuttonLEDUIUpdate(GlobalClass.pGPIOButtonIntPtr);
                        }
                        catch(Exception)
                        {
                            //like a U disk set.
                        }
                    }
                    GlobalClass.GPIOClick = false;
                    #endregion

                }
            }

            // Recomputes both default indexes over DevInfoList entries of the current device. The
            // render pass takes any non-capture entry and the capture pass any non-render entry.
            // In each pass the last entry reading 1 wins, and -1 stays when none does.
            if (EventId == GlobalClass.CB_EVENT_DEFAULT_DEVICE)
            {
                GlobalClass.DefaultRenderDevIndex  = -1;
                GlobalClass.DefaultCaptureDevIndex  = -1;

                #region local variable
                object value = null;
                int i;
                DEVICEINFO tempdev;
                #endregion

                for (i = 0; i < GlobalClass.DevInfoList.Count; i++)
                {
                    tempdev = (DEVICEINFO)GlobalClass.DevInfoList[i];
                    if (tempdev.DataFlow != EDataFlow.eCapture && tempdev.DeviceId.Equals(GlobalClass.CurrentDeviceId))
                    {
                        GlobalClass.GetPropertyValue(tempdev, "DefaultDeviceControl", new object[] { (int)1 }, ref value, typeof(int), (int)0, false);
                        if (((int)value) == 1)
                        {
                            GlobalClass.DefaultRenderDevIndex = i;
                        }
                    }
                }
                for (i = 0; i < GlobalClass.DevInfoList.Count; i++)
                {
                    tempdev = (DEVICEINFO)GlobalClass.DevInfoList[i];
                    if (tempdev.DataFlow != EDataFlow.eRender && tempdev.DeviceId.Equals(GlobalClass.CurrentDeviceId))
                    {
                        GlobalClass.GetPropertyValue(tempdev, "DefaultDeviceControl", new object[] { (int)1 }, ref value, typeof(int), (int)0, false);
                        if (((int)value) == 1)
                        {
                            GlobalClass.DefaultCaptureDevIndex = i;
                        }
                    }
                }
            }


            // For skin and language change status
            if ((this.m_MainWindow.m_UI != null))
            {
                this.m_MainWindow.GetUIValue(ComponentType, EventId);
                if (m_MainWindow.m_PanelSwitchButton.IsChecked == true)  // MainWindow and IAudioProperty has same IEndpointInterface object so one of them need to update
                {
                    if(m_PanelProfile.m_UI != null)
                        ((PanelProfile)m_PanelProfile).GetUIValue(ComponentType, EventId);
                }
            }

            // The status panel refreshes on every event that gets this far.
            if ((m_PanelStatus.m_UI != null))
            {
                //apply
                ((PanelStatus)m_PanelStatus).GetUIValue(ComponentType, EventId);
             }

            
            #endregion
        }

        /// <summary>
        /// Full rebuild queued by UIUpdate. It reloads devices, endpoints and jack buttons. With a
        /// valid driver on the first endpoint, it refreshes windows and panels, rebuilds the menus
        /// and page grid, reselects the page, resyncs every effect, re-reads settings for opacity
        /// and queues the info dialog's data gathering. With no devices it hides the tray icon, the
        /// windows and the popups, and the process keeps running.
        /// </summary>
        public void UIReload()
        {
            IEndpointInterface endpoint;
            IAPOInterface      apoEffect;

            LoadDevice();
            UpdateEndpointInterface();
            LoadEndpointButton();

            // When devices exist but the first endpoint's driver is not valid, nothing is
            // refreshed or hidden.
            if (GlobalClass.ValidDeviceList.Count != 0 && GlobalClass.EndpointList.Count != 0)
            {
                if (((IEndpointInterface)GlobalClass.EndpointList[0]).m_IsValidDriver)
                {
                    GlobalClass.MainWindow.GetUIValue(null, null);


                    this.m_MainWindow.ShowSystemTray(this.m_MainWindow.m_IsSystemTrayShow);

                    
                    m_PanelStatus.GetUIValue(null, null);
                    m_PanelPeakMeter.GetUIValue(null, null);
                    // Menu, popup and page are built before ShowDefaultFrameContent, so the page
                    // it picks is already in FrameContent and its jack button is in the menu.
                    LoadMainMenu();
                    LoadPopMenu();
                    LoadPageContent();
                    ShowDefaultFrameContent();

                     #region Sync UI status
                    for (int i = 0; i < GlobalClass.EndpointList.Count; i++)
                    {
                        endpoint = (IEndpointInterface)GlobalClass.EndpointList[i];
                        for (int j = 0; j < endpoint.m_APOEffects.Count; j++)
                        {
                            apoEffect = (IAPOInterface)endpoint.m_APOEffects[j];
                            apoEffect.EffectSync(0, -2);
                        }
                    }
                    #endregion           
                    
                    // Loading UI Transparency
                    m_AppSettingProperty.Clear();
                    // The dictionary is cleared just before this call, because LoadAppSetting uses
                    // Add, which throws on keys already present.
                    LoadAppSetting();
                    if (m_AppSettingProperty.ContainsKey("UITransparent"))
                    {
                        GlobalClass.MainWindow.m_UI.Opacity = Convert.ToDouble(m_AppSettingProperty["UITransparent"], GlobalClass.NumberFormatBy_enUS.NumberFormat);
                    }

                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(((DialogInfo)m_DlgWnd).GetInformationData));

                }
            }

            else
            {
                if (m_MainWindow.m_SystemTray != null)
                {
                    m_MainWindow.m_SystemTray.Visible = false;
                }

                ((System.Windows.Window)m_MainWindow.m_UI).Hide();
                ((System.Windows.Window)m_DlgAppSetting.m_UI).Hide();
                ((System.Windows.Window)m_DlgWnd.m_UI).Hide();
                ((DialogInfo)m_DlgWnd).m_DetailWindow.Hide();
                ((System.Windows.Window)m_DlgWlCMsg.m_UI).Hide();
                ((System.Windows.Window)m_DlgENCMsg.m_UI).Hide();
                m_MainWindow.m_LaunchMenu.IsOpen = false;
                m_MainWindow.m_PWindowMasterVol.IsOpen = false;

            }
        }

       

        /// <summary>
        /// 
        /// </summary>
        public void ChangeSelectDevice()
        {
            //ReLoadEndpointList
            UpdateEndpointInterface();
            // After another device is chosen, endpoints are rebuilt for the new CurrentDeviceId
            // and the main window and status panel refreshed. The selected page is cleared so the
            // next ShowDefaultFrameContent picks one on the new device.
            m_MainWindow.GetUIValue(null, null);
            ((PanelStatus)m_PanelStatus).GetUIValue(null, null);
            GlobalClass.CurrentSelectedPage = null;
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(((DialogInfo)m_DlgWnd).GetInformationData));
        }

        /// <summary>
        /// Writes the backup Profile.xml that ShowDefaultFrameContent loads on first display, as a
        /// Profile named Backup. It holds one Endpoint element per endpoint, e.g. Name="Speakers"
        /// DataFlow="Out", containing each effect's GenerateXMLUIFunctionString output. Folder
        /// creation and write errors are swallowed, so a failed backup is silent.
        /// </summary>
        public void SaveUIFunctionToProfile()
        {
            IEndpointInterface endpoint;
            IAPOInterface apoEffect;

            string content = "<Profile Name=\"Backup\">\r\n";

            //Loop
            string DF;
            for (int i = 0; i < GlobalClass.EndpointList.Count; i++)
            {
                endpoint = (IEndpointInterface)GlobalClass.EndpointList[i];
                DF = endpoint.DevInfo.DataFlow == EDataFlow.eRender ? "Out" : "In";
                content += "\t<Endpoint Name=\"" + endpoint.DevInfo.JackType.ToString() + "\" DataFlow=\"" + DF + "\">\r\n";
                for (int j = 0; j < endpoint.m_APOEffects.Count; j++)
                {
                    apoEffect = (IAPOInterface)endpoint.m_APOEffects[j];

                    content += ((ISkinUIElement)apoEffect).GenerateXMLUIFunctionString();
                }
                content += "\t</Endpoint>\r\n\r\n";
            }
            content += "</Profile>\r\n";


            try
            {
                string FilePath = Environment.GetEnvironmentVariable("ALLUSERSPROFILE") + "\\FaceLift";

                DirectoryInfo profilepath = new DirectoryInfo(FilePath);
                if (!profilepath.Exists)
                {
                    profilepath.Create();
                }

                using (StreamWriter sw = new StreamWriter(FilePath + "\\Profile.xml"))
                {
                    sw.Write(content);
                    sw.Flush();
                    sw.Close();
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Writes a named profile file in the shared Profile subfolder using each effect's
        /// GenerateXMLPropertyString, in the same Endpoint layout that LoadProfileValue reads.
        /// FileName is joined to the folder as given. Errors propagate to the caller.
        /// </summary>
        public void SaveCurrentSettingToProfile(string FileName, string ProfileName)
        {
            IEndpointInterface endpoint;
            IAPOInterface apoEffect;

            string content = "<Profile Name=\"" + ProfileName + "\">\r\n";

            //Loop
            string DF;
            for (int i = 0; i < GlobalClass.EndpointList.Count; i++)
            {
                endpoint = (IEndpointInterface)GlobalClass.EndpointList[i];
                DF = endpoint.DevInfo.DataFlow == EDataFlow.eRender ? "Out" : "In";
                content += "\t<Endpoint Name=\"" + endpoint.DevInfo.JackType.ToString() + "\" DataFlow=\"" + DF + "\">\r\n";
                for (int j = 0; j < endpoint.m_APOEffects.Count; j++)
                {
                    apoEffect = (IAPOInterface)endpoint.m_APOEffects[j];

                    content += apoEffect.GenerateXMLPropertyString();
                }
                content += "\t</Endpoint>\r\n\r\n";
            }
            content += "</Profile>\r\n";

            string FilePath = Environment.GetEnvironmentVariable("ALLUSERSPROFILE") + "\\FaceLift\\Profile";

            DirectoryInfo profilepath = new DirectoryInfo(FilePath);
            if (!profilepath.Exists)
            {
                profilepath.Create();
            }

            using (StreamWriter sw = new StreamWriter(FilePath + "\\" + FileName))
            {
                sw.Write(content);
                sw.Flush();
                sw.Close();
            }
        }


        /// <summary>
        /// Load profile by a specific path
        /// </summary>
        /// <param name="ProfilePath"></param>
        public int LoadProfileValue(string ProfilePath, XmlNodeList ProfileRoot)
        {
            // Applies a profile to the live effects. The root comes from ProfileRoot, or else from
            // loading ProfilePath, and a null path or a load failure returns 1. Each Endpoint
            // child is matched to the first endpoint with the same jack type name and Out/In flow,
            // and each of its children to the effect with the same Name, which receives the
            // child's outer XML. Unmatched entries are skipped, every effect is resynced, and 0 is
            // returned.
            if (ProfileRoot == null)
            {
                if (ProfilePath == null)
                {
                    return 1;
                }

                else
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    try { doc.Load(ProfilePath); }
                    catch (Exception) { return 1; }

                    ProfileRoot = doc.GetElementsByTagName("Profile");
                }
            }
            


            XmlNode node = null;
            IEndpointInterface endpoint = null;
            IAPOInterface apoEffect = null;
            XmlAttribute jackname = null;
            XmlAttribute dataflow = null;
            string DF = "";
            for (int i = 0; i < ProfileRoot[0].ChildNodes.Count; i++)
            {
                node = ProfileRoot[0].ChildNodes[i];
                jackname = (XmlAttribute)node.Attributes.GetNamedItem("Name");
                dataflow = (XmlAttribute)node.Attributes.GetNamedItem("DataFlow");

                for (int j = 0; j < GlobalClass.EndpointList.Count; j++)
                {
                    endpoint = (IEndpointInterface)GlobalClass.EndpointList[j];
                    DF = endpoint.DevInfo.DataFlow == EDataFlow.eRender ? "Out" : "In";

                    // Example: Name="Headphone" DataFlow="Out" matches a render endpoint whose
                    // jack type prints as Headphone; the inner break stops after the first
                    // matching endpoint.
                    if (jackname.Value.Equals(endpoint.DevInfo.JackType.ToString()) && dataflow.Value.Equals(DF))
                    {
                        for (int k = 0; k < node.ChildNodes.Count; k++)
                        {
                            for (int l = 0; l < endpoint.m_APOEffects.Count; l++)
                            {
                                apoEffect = (IAPOInterface)endpoint.m_APOEffects[l];
                                if (node.ChildNodes[k].Attributes.GetNamedItem("Name").Value.Equals(((ISkinUIElement)apoEffect).Name))
                                {
                                    ((ISkinUIElement)apoEffect).SetPropertyValue(node.ChildNodes[k].OuterXml);
                                    break;
                                }
                            }
                        }
                        break;
                    }
                }
            }

            #region Sync UI status
            for (int j = 0; j < GlobalClass.EndpointList.Count; j++)
            {
                endpoint = (IEndpointInterface)GlobalClass.EndpointList[j];
                for (int k = 0; k < endpoint.m_APOEffects.Count; k++)
                {
                    apoEffect = (IAPOInterface)endpoint.m_APOEffects[k];
                    apoEffect.EffectSync( 0, -2);
                }
            }
            #endregion  
            return 0;
        }

        /// <summary>
        /// Published as GlobalClass.ProfileBackup. WndProc calls it on session end, display change,
        /// suspend, a plain exit request and removal of the current device.
        /// </summary>
        public void ProfileBackup()
        {
            SaveUIFunctionToProfile();
        }

        /// <summary>
        /// Hook on the HwndSource window. handled is never set, so every message also reaches
        /// default handling, and the hook always returns zero. Most device and mixer messages
        /// become events through NotifyRoutine; session, display and power messages act directly.
        /// </summary>
        public IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref Boolean handled)
        {
            int Event = 0;
            DialogMessageBox dlgMessageBox;
            DEV_BROADCAST_DEVICEINTERFACE DbcDevice;

            switch (msg)
            {
                case 0x0011:	// WM_QUERYENDSESSION
                    {
                        ProfileBackup();
                        GlobalClass.GPIOClose();
                    }
                    break;

                case 0x007E:	// WM_DISPLAYCHANGE
                    {
                        ProfileBackup();
                        m_RefreshUI.IsEnabled = true;
                    }
                    break;

                case ConfLibary.WM_EXIT_CPL:
                    //quit request from another instance, wParam tells whether the profile is cleared
                    {
                        // wParam is 0 for a plain quit and 1 when the sender is clearing profiles.
                        // In that case the backup is skipped, since it would recreate the deleted
                        // folder.
                        if (wParam.ToInt32() == 0)
                        {
                            ProfileBackup();
                        }

                        if (m_MainWindow.m_SystemTray != null)
                        {
                            m_MainWindow.m_SystemTray.Dispose();
                        }
                        // Shutdown is queued rather than run inside the hook, followed by a
                        // dispatcher shutdown request at the same priority.
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(System.Windows.Application.Current.Shutdown));
                        this.Dispatcher.BeginInvokeShutdown(DispatcherPriority.Normal);
                    }
                    break;

                case ConfLibary.WM_SHOW_CPL:
                    //bring window to front when receiving 0x0400 + 2 from another instance 
                    {

                        // The window is shown only with a valid device and driver. With no
                        // devices, the not-exist message is shown; with an invalid driver, the
                        // request is ignored.
                        if (GlobalClass.ValidDeviceList.Count != 0 && GlobalClass.EndpointList.Count != 0)
                        {
                            if (!((IEndpointInterface)GlobalClass.EndpointList[0]).m_IsValidDriver)
                            {
                                break;
                            }
                        }
                        else
                        {
                            dlgMessageBox = ((DialogMessageBox)GlobalClass.DialogMessageBox);
                            dlgMessageBox.ShowMessageBox(MessageType.OK, (string)System.Windows.Application.Current.Resources["ml_Main_DeviceNotExist"], GlobalClass.MainWindow.m_UI);
                            break;
                        }

                        ((System.Windows.Window)GlobalClass.MainWindow.m_UI).Activate();
                        ((System.Windows.Window)GlobalClass.MainWindow.m_UI).Show();
                        ((System.Windows.Window)GlobalClass.MainWindow.m_UI).WindowState = System.Windows.WindowState.Normal;

                        //Otherwise of windows in bring-to-front Mechanism, System will doesn't give focus/activate
                        ConfLibary.SetWindowPos( HwndSource.FromHwnd(new WindowInteropHelper((System.Windows.Window)GlobalClass.MainWindow.m_UI).Handle).Handle, (System.IntPtr)(-1), 0, 0, 0, 0, (uint)(0x0003));
                        ConfLibary.SetWindowPos( HwndSource.FromHwnd(new WindowInteropHelper((System.Windows.Window)GlobalClass.MainWindow.m_UI).Handle).Handle, (System.IntPtr)(-2), 0, 0, 0, 0, (uint)(0x0003));
                    }
                    break;

                case 0x0219:	// WM_DEVICECHANGE
                    // wParam holds the device-change code, and lParam points at the broadcast
                    // structure, read here in its device interface form.
                    Event = wParam.ToInt32();
                    switch (Event)
                    {
                        case 0x8000:	// DBT_DEVICEARRIVAL
                            DbcDevice = (DEV_BROADCAST_DEVICEINTERFACE)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_DEVICEINTERFACE));
                            if (DbcDevice.dbch_classguid.Equals(m_KSAudioGUID))
                            {
                                // Arrival of an interface of the first GUID raises event 1, which
                                // is part of UIUpdate's effect-sync mask.
                                NotifyRoutine(0, 0, 0, 0x00000001);
                            }
                            else if (DbcDevice.dbch_classguid.Equals(m_KSHidGUID))
                            {
                                // A HID arrival only allows GPIO retries again. Registration waits
                                // for a device-active event or a timer that is already running.
                                GlobalClass.GPIOHIDGUIDIsOn = true;
                            }
                            break;

                        case 0x8004:	// DBT_DEVICEREMOVECOMPLETE
                            DbcDevice = (DEV_BROADCAST_DEVICEINTERFACE)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_DEVICEINTERFACE));
                            // The selected page is dropped on every removal, so the next
                            // ShowDefaultFrameContent picks again.
                            GlobalClass.CurrentSelectedPage = null;
                            if (DbcDevice.dbch_classguid.Equals(m_KSAudioGUID))
                            {
                                // Lowercasing and turning # into \ gives the form CurrentDeviceId
                                // uses, e.g. "usb#vid_..." becomes "usb\vid_...". Only removal of
                                // the current device raises event 2, backs up, closes GPIO and
                                // closes the matching dialog, and errors in those steps are
                                // swallowed.
                                DbcDevice.dbch_name = DbcDevice.dbch_name.ToLowerInvariant().Replace('#', '\\');
                                if (DbcDevice.dbch_name.Contains(GlobalClass.CurrentDeviceId))
                                {
                                    NotifyRoutine(0, 0, 0, 0x00000002);
                                    try
                                    {
                                        GlobalClass.ProfileBackup();
                                        GlobalClass.GPIOClose();
                                        CloseASIOPanel();
                                    }
                                    catch (Exception)
                                    { }
                                }
                            }
                            else if (DbcDevice.dbch_classguid.Equals(m_KSHidGUID))
                            {
                                DbcDevice.dbch_name = DbcDevice.dbch_name.ToLowerInvariant().Replace('#', '\\');
                                // Only a removal whose name contains both parts of id-table row 0
                                // clears the HID flag and stops GPIO retries.
                                if (DbcDevice.dbch_name.Contains(m_VendorAndProductID[0, 0]) && DbcDevice.dbch_name.Contains(m_VendorAndProductID[0, 1]))
                                {
                                    GlobalClass.GPIOHIDGUIDIsOn = false;
                                }
                            }
                            break;
                    }
                    break;

                case 0x0218:	// WM_POWERBROADCAST
                    // Two power codes are handled. Code 4 backs up, closes GPIO and blocks
                    // retries. Code 7 allows retries again and arms both timers, so the UI and
                    // GPIO reloads run about three seconds later.
                    if (Convert.ToUInt32(wParam.ToInt32()) == 0x0004)
                    {
                        ProfileBackup();
                        GlobalClass.GPIOClose();
                        GlobalClass.GPIOHIDGUIDIsOn = false;
                    }
                    if (Convert.ToUInt32(wParam.ToInt32()) == 0x0007)
                    {
                        m_RefreshUI.IsEnabled = true;
                        GlobalClass.GPIOHIDGUIDIsOn = true;
                        m_GPIORegister.IsEnabled = true;
                    }
                    break;

                case 0x03D0:	// MM_MIXM_LINE_CHANGE
                    // Event 0 fails every bit test in UIUpdate, so only its refresh steps run.
                    NotifyRoutine(0, 0, 0, 0);
                    break;

                case 0x03D1:	// MM_MIXM_CONTROL_CHANGE
                    NotifyRoutine(0, 0, 0, 0);
                    break;

                // This private message is passed to the library's notify procedure.
                case 0x0400 + 3:
                    ((ConfLibary)GlobalClass.ConfLib).m_osDirectShowNotifyProc();
                    break;

                default:
                    break;
            }

            //To use the Windows-defined "winmm_devicechange"
            if (m_WIMM_DEVICECHANGE == msg)
            {
                NotifyRoutine(0, 0, 0, 0x00000040);
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// when Doing Upgrade , reload profile and  reassign path , that mean path are start ed with "Skin\FaceLift"
        /// </summary>
        private void ReLoadProfileImagePath()
        {
            // Rewrites every file in the relative profile folder and its direct subfolders,
            // replacing the previous skin's pack URI prefix with the current one, e.g.
            // .../skin/Blue/ becomes .../skin/<current>/. The replace is case-sensitive. An error
            // in a subfolder is swallowed and skips the rest of that subfolder; errors on
            // top-level files propagate.
            DirectoryInfo profilepath = null;
            DirectoryInfo[] subprofilepath = null;
            DirectoryInfo defaultpath = null;
            FileInfo[] profilelist = null;
            FileInfo[] subprofilelist = null;

            string DesPath = "Pack://siteoforigin:,,,/skin/" + GlobalClass.SkinName + "/";
            string SourcePath = "Pack://siteoforigin:,,,/skin/" + GlobalClass.PreviousSkinName + "/";
            string file = null;

            profilepath = new DirectoryInfo(System.IO.Directory.GetCurrentDirectory() + "\\" + GlobalClass.ProfileBasePath);
            subprofilepath = profilepath.GetDirectories();
            profilelist = profilepath.GetFiles();

            for (int i = 0; i < subprofilepath.Length; i++)
            {
                defaultpath = new DirectoryInfo(System.IO.Directory.GetCurrentDirectory() + "\\" + GlobalClass.ProfileBasePath + "\\" + subprofilepath[i].Name);
                try
                {
                    subprofilelist = defaultpath.GetFiles();
                    if (subprofilelist.Length != 0)
                    {
                        for (int l = 0; l < subprofilelist.Length; l++)
                        {
                            file = System.IO.Directory.GetCurrentDirectory() + "\\" + GlobalClass.ProfileBasePath + "\\" + subprofilepath[i].Name + "\\" + subprofilelist[l].Name;

                            StreamReader sw = System.IO.File.OpenText(file);
                            string body = sw.ReadToEnd();
                            sw.Close();

                            StreamWriter wt = System.IO.File.CreateText(file);
                            wt.Write(body.Replace(SourcePath, DesPath));
                            wt.Close();
                        }
                    }
                }
                catch (Exception)
                {
                    // some order error from skin designer.
                }
            }


            // Search profile information from base path
            for (int i = 0; i < profilelist.Length; i++)
            {
                file = System.IO.Directory.GetCurrentDirectory() + "\\" + GlobalClass.ProfileBasePath + "\\" + profilelist[i].Name;
                StreamReader s = System.IO.File.OpenText(file);
                string content = s.ReadToEnd();
                s.Close();

                StreamWriter st = System.IO.File.CreateText(file);
                st.Write(content.Replace(SourcePath, DesPath));
                st.Close();
            }
        }

        /// <summary>
        /// True mean exist  
        /// False mean not exist
        /// </summary>
        /// <returns></returns>
        public bool SkinFolderExistYesOrNot(string SkinName)
        {
            // Compares SkinName exactly and case-sensitively with the names of the skin folder's
            // subfolders, without looking inside them. GetDirectories throws when the skin folder
            // itself is missing.
            DirectoryInfo skinpath = null;
            DirectoryInfo[] skinpathlist = null;
            bool ret = false;

            skinpath = new DirectoryInfo(System.IO.Directory.GetCurrentDirectory() + "\\" + GlobalClass.SkinBasePath);
            skinpathlist = skinpath.GetDirectories();
            for (int i = skinpathlist.Length,  j = 0; j < i; j++)
            {
                if ( SkinName.Equals(skinpathlist[j].Name) )
                {
                    ret = true;
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Replace the previous skin path by the current one in all profiles
        /// </summary>
        private void ModifyProfileImagePath()
        {
            // Performs the same prefix rewrite as ReLoadProfileImagePath for the program's profile
            // folder and its subfolders. It then also rewrites every file in the shared Profile
            // folder under ALLUSERSPROFILE, where SaveCurrentSettingToProfile writes, treating a
            // missing shared folder as empty. Published as GlobalClass.ModifyProfileImagePath.
            DirectoryInfo profilepath   = null;
            DirectoryInfo[] subprofilepath = null; 
            DirectoryInfo defaultpath   = null;
            FileInfo[] profilelist = null;
            FileInfo[] subprofilelist = null;   

            string DesPath = "Pack://siteoforigin:,,,/skin/" + GlobalClass.SkinName + "/";    
            string SourcePath = "Pack://siteoforigin:,,,/skin/" + GlobalClass.PreviousSkinName + "/";
            string file = null;

            profilepath = new DirectoryInfo(System.IO.Directory.GetCurrentDirectory() + "\\" + GlobalClass.ProfileBasePath);
            subprofilepath = profilepath.GetDirectories();
            profilelist = profilepath.GetFiles();

            for (int i = 0; i < subprofilepath.Length; i++)
            {
                defaultpath = new DirectoryInfo(System.IO.Directory.GetCurrentDirectory() + "\\" + GlobalClass.ProfileBasePath + "\\" + subprofilepath[i].Name);
                try
                {
                    subprofilelist = defaultpath.GetFiles();
                    if (subprofilelist.Length != 0)
                    {
                        for (int l = 0; l < subprofilelist.Length; l++)
                        {
                            file = System.IO.Directory.GetCurrentDirectory() + "\\" + GlobalClass.ProfileBasePath + "\\" + subprofilepath[i].Name + "\\" + subprofilelist[l].Name;

                            StreamReader sw = System.IO.File.OpenText(file);
                            string body = sw.ReadToEnd();
                            sw.Close();

                            StreamWriter wt = System.IO.File.CreateText(file);
                            wt.Write(body.Replace(SourcePath, DesPath));
                            wt.Close();
                        }
                    }
                }
                catch (Exception)
                {
                    // some error from skin designer.
                }
            }


            // Search profile information from base path
            for (int i = 0; i < profilelist.Length; i++)
            {
                file = System.IO.Directory.GetCurrentDirectory() + "\\" + GlobalClass.ProfileBasePath + "\\" + profilelist[i].Name;
                StreamReader s = System.IO.File.OpenText(file);
                string content = s.ReadToEnd();
                s.Close();

                StreamWriter st = System.IO.File.CreateText(file);
                st.Write(content.Replace(SourcePath, DesPath));
                st.Close();
            }

            // Also update the profiles saved under the common application data folder

            DirectoryInfo INDEXFILE_PATH_TARGET     = null;
            FileInfo[]    FACELIFT_PROFILE_LIST     = null;
            string        PATH_TARGET               = Environment.GetEnvironmentVariable("ALLUSERSPROFILE") + "\\FaceLift\\Profile";

            INDEXFILE_PATH_TARGET = new DirectoryInfo(PATH_TARGET);
            FACELIFT_PROFILE_LIST = INDEXFILE_PATH_TARGET.Exists ? INDEXFILE_PATH_TARGET.GetFiles() : new FileInfo[0];

            for (int k = 0; k < FACELIFT_PROFILE_LIST.Length; k++)
            {
                PATH_TARGET            = Environment.GetEnvironmentVariable("ALLUSERSPROFILE") + "\\FaceLift\\Profile\\" + FACELIFT_PROFILE_LIST[k].Name;   
                StreamReader PATH_STR  = System.IO.File.OpenText(PATH_TARGET);
                string content         = PATH_STR.ReadToEnd();
                PATH_STR.Close();

                StreamWriter PATH_WT   = System.IO.File.CreateText(PATH_TARGET);
                PATH_WT.Write(content.Replace(SourcePath, DesPath));
                PATH_WT.Close();
            }
        }

        /// <summary>
        /// Walks every top-level window with EnumProc, which closes the first matching dialog and
        /// stops the walk.
        /// </summary>
        private void CloseASIOPanel()
        {
            ConfLibary.EnumWindows(new ConfLibary.EnumWindowsProc(EnumProc), 0);
        }

        
        /// <summary>
        /// A window matches when its parent's title equals the main window's title, its class name
        /// equals the literal below, and its own title contains the literal substring. WM_CLOSE is
        /// then sent to it and false returned to stop enumeration. Titles are read into buffers of
        /// 1024 characters, so longer titles are cut.
        /// </summary>
        private static bool EnumProc(IntPtr hWnd, IntPtr lParam)
        {
            #region Local Variable Declaration
            StringBuilder TitleName = new StringBuilder(1024);
            StringBuilder ClassName = new StringBuilder(1024);
            #endregion

            #region Get parent handle and then asseccit it's title
            IntPtr ParentHd = ConfLibary.GetParent(hWnd);
            ConfLibary.GetWindowText(ParentHd,TitleName,TitleName.Capacity);
            #endregion

            #region if title match , try to close asio panel
            if (TitleName.ToString().Equals(((System.Windows.Window)GlobalClass.MainWindow.m_UI).Title))
            {
                ConfLibary.GetClassName(hWnd,ClassName,ClassName.Capacity);
                if (ClassName.ToString().Equals("#32770"))
                {
                    TitleName = new StringBuilder(1024);
                    ConfLibary.GetWindowText(hWnd, TitleName, TitleName.Capacity);
                    if (TitleName.ToString().Contains("ASIO"))
                    {
                        ConfLibary.SendMessage(hWnd, (uint)0x0010, (IntPtr)0, (IntPtr)0);    // WM_CLOSE
                        return false;                                                   // for quick quit enum loop.
                    }
                }
            }
            #endregion
            return true;
        }
    }
}

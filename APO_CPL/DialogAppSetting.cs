/*
 * Two classes work together here. IEndpointInterface caches one audio endpoint's format, feature
 * word and friendly name, all read through GlobalClass.GetPropertyValue. It also loads effect
 * pages from the DLLs in an EffectPlugins folder. DialogAppSetting runs the settings window:
 * EventHandlerMapping finds the named controls and attaches handlers, GetUIValue fills them from
 * global state, and OK or Apply call SaveSetting, which compares the choices with global state,
 * writes AppSetting.xml when anything differs and queues a device switch, a language reload or a
 * UI reload on the dispatcher. The transparency slider changes opacity live, and m_Transparency
 * keeps the committed value that Cancel and closing restore.
 */
using global::System;
using global::System.Collections;
using global::System.Collections.Generic;
using global::System.ComponentModel;
using global::System.IO;
using global::System.Security;
using global::System.Windows;
using global::System.Windows.Controls;
using global::System.Windows.Input;
using global::System.Windows.Threading;

namespace APO_CPL
{
    /// <summary>
    /// Per-endpoint state: the audio format read from the device, the feature words and the effect
    /// pages that accepted this endpoint.
    /// </summary>
    public class IEndpointInterface
    {
        /// <summary>
        /// m_APOEffects is created before DevInfo is assigned because the DevInfo setter walks that
        /// list. Format and features are read before the plugins are loaded.
        /// </summary>
        public IEndpointInterface(DEVICEINFO DevInfo)
        {
            this.m_APOEffects = new ArrayList();
            this.DevInfo = DevInfo;
            this.m_CurrentSelected = 0;
            this.m_FriendlyName = "";
            this.UpdateDeviceFormat();
            this.UpdateFeatureSupport();
            this.GetAPOList();
        }

        public void UpdateFeatureSupport()
        {
            object obj = null;
            // The comma-separated default is passed as the fallback value. Only the first field is
            // parsed, so a result of "5,0,0,0,0,0,0,0" gives m_FeatureSupportDSP0 = 5. A
            // non-numeric first field makes Convert.ToUInt32 throw.
            GlobalClass.GetPropertyValue(this.DevInfo, "GetSupportFeature", null, ref obj, typeof(string), "0,0,0,0,0,0,0,0", false);
            this.m_IsValidDriver = true;
            this.m_FeatureSupportDSP0 = Convert.ToUInt32(((string)obj).Split(',')[0], GlobalClass.NumberFormatBy_enUS.NumberFormat);
            this.m_FeatureSupportDSP1 = 0U;
            this.m_FeatureSupportDSP2 = 0U;
            this.m_FeatureSupportDSP3 = 0U;
            this.m_FeatureThirdPartyDSP0 = 0U;
            this.m_FeatureThirdPartyDSP1 = 0U;
            this.m_FeatureExtraStreamFunc = 0U;
            // The same obj variable is reused; the friendly name falls back to the jack type's
            // enum name.
            GlobalClass.GetPropertyValue(this.DevInfo, "GetDeviceFriendlyName", null, ref obj, typeof(string), this.DevInfo.JackType.ToString(), false);
            this.m_FriendlyName = (string)obj;
        }

        /// <summary>
        /// Caches the bit depth, sample rate and channel count. When a property gives nothing, the
        /// fallbacks are 16 bits, 48000 Hz and 2 channels. The two direct casts need the boxed
        /// value to have exactly the requested type, while the channel count goes through Convert
        /// and accepts any convertible value.
        /// </summary>
        public void UpdateDeviceFormat()
        {
            object obj = null;
            GlobalClass.GetPropertyValue(this.DevInfo, "DevBitDepthControl", null, ref obj, typeof(ushort), (ushort)16, false);
            this.m_BitDepth = (ushort)obj;
            GlobalClass.GetPropertyValue(this.DevInfo, "DevSampleRateControl", null, ref obj, typeof(uint), 48000U, false);
            this.m_SampleRate = (uint)obj;
            GlobalClass.GetPropertyValue(this.DevInfo, "DevChannelNumControl", null, ref obj, typeof(ushort), (ushort)2, false);
            this.m_ChannelNumber = Convert.ToUInt16(obj, GlobalClass.NumberFormatBy_enUS.NumberFormat);
        }

        /// <summary>
        /// Reads the same three properties again but leaves the cache alone, so this keeps
        /// returning true until UpdateDeviceFormat runs. For example, cached 48000 Hz against a
        /// device now at 44100 Hz gives true.
        /// </summary>
        public bool IsFormatChanged()
        {
            uint sampleRate;
            ushort bitDepth;
            ushort channelNumber;
            object obj = null;
            GlobalClass.GetPropertyValue(this.DevInfo, "DevBitDepthControl", null, ref obj, typeof(ushort), (ushort)16, false);
            bitDepth = (ushort)obj;
            GlobalClass.GetPropertyValue(this.DevInfo, "DevSampleRateControl", null, ref obj, typeof(uint), 48000U, false);
            sampleRate = (uint)obj;
            GlobalClass.GetPropertyValue(this.DevInfo, "DevChannelNumControl", null, ref obj, typeof(ushort), (ushort)2, false);
            channelNumber = Convert.ToUInt16(obj, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            return bitDepth != this.m_BitDepth || sampleRate != this.m_SampleRate || channelNumber != this.m_ChannelNumber;
        }

        public void ReloadAPOUI()
        {
            for (int i = 0; i < this.m_APOEffects.Count; i++)
            {
                IAPOInterface apoEffect = (IAPOInterface)this.m_APOEffects[i];
            }
        }

        /// <summary>
        /// Refreshes each page's controls only while the device is active and the page still
        /// reports support for this DevInfo.
        /// </summary>
        public void FreshAPOList()
        {
            for (int i = 0; i < this.m_APOEffects.Count; i++)
            {
                if (((IAPOInterface)this.m_APOEffects[i]).IsSupported(this.DevInfo) && this.DevInfo.DeviceState == DEVICESTATE.DEVICE_STATE_ACTIVE)
                {
                    ((IAPOInterface)this.m_APOEffects[i]).GetUIValue(null, null);
                }
            }
        }

        /// <summary>
        /// Stores each page's current IsSupported result in its m_IsSupported field, whatever the
        /// device state.
        /// </summary>
        public void FreshAPOSupportFeature()
        {
            for (int i = 0; i < this.m_APOEffects.Count; i++)
            {
                IAPOInterface apoEffect = (IAPOInterface)this.m_APOEffects[i];
                apoEffect.m_IsSupported = apoEffect.IsSupported(this.DevInfo);
            }
        }

        /// <summary>
        /// The plugin folder is resolved against the process's current directory. It returns 1 when
        /// the folder is missing, 2 when GetFiles gives null, and otherwise 0, even when no plugin
        /// was added.
        /// </summary>
        public int GetAPOList()
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(Directory.GetCurrentDirectory() + "\\EffectPlugins");
            if (!directoryInfo.Exists)
            {
                return 1;
            }
            FileInfo[] files = directoryInfo.GetFiles("*.dll");
            if (files == null)
            {
                return 2;
            }
            for (int i = 0; i < files.Length; i++)
            {
                System.Reflection.Assembly assembly = null;
                IAPOInterface apoEffect = null;
                // Each DLL is handled inside its own try, so a load failure, a missing product
                // attribute, a failed cast or a null instance is swallowed and the loop moves on
                // to the next file.
                try
                {
                    assembly = System.Reflection.Assembly.LoadFrom(files[i].FullName);
                    assembly.GetName();
                    // The class to create is named from the first AssemblyProductAttribute. A
                    // product value "Foo" creates "APO_CPL.Foo", and an assembly without the
                    // attribute throws on the [0] index.
                    System.Reflection.AssemblyProductAttribute[] productAttributes = (System.Reflection.AssemblyProductAttribute[])assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyProductAttribute), true);
                    apoEffect = (IAPOInterface)assembly.CreateInstance("APO_CPL." + productAttributes[0].Product);
                    if (apoEffect.IsDesignForThisEndpoint(this.DevInfo))
                    {
                        // The endpoint back-reference and DevInfo are set before IsSupported and
                        // MakeUp run, so the page can reach this endpoint while it builds. Pages
                        // failing either check are dropped.
                        apoEffect.EndpointObject = this;
                        apoEffect.DevInfo = this.DevInfo;
                        if (apoEffect.IsSupported(this.DevInfo))
                        {
                            apoEffect.MakeUp();
                            this.m_APOEffects.Add(apoEffect);
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    assembly = null;
                    apoEffect = null;
                }
            }
            return 0;
        }

        /// <summary>
        /// DEVICEINFO of this endpoint; a new value is also given to each of its pages
        /// </summary>
        public DEVICEINFO DevInfo
        {
            get
            {
                return this.m_DevInfo;
            }
            set
            {
                this.m_DevInfo = value;
                for (int i = 0; i < this.m_APOEffects.Count; i++)
                {
                    ((IAPOInterface)this.m_APOEffects[i]).DevInfo = value;
                }
            }
        }

        private DEVICEINFO m_DevInfo;

        /// <summary>
        /// Holds IAPOInterface instances; every reader casts the elements to that type.
        /// </summary>
        public ArrayList m_APOEffects;

        public int m_DefaultDevice;

        public int m_CurrentSelected;

        /// <summary>
        /// Filled from the first field of the GetSupportFeature string; UpdateFeatureSupport resets
        /// the other feature words below to zero.
        /// </summary>
        public uint m_FeatureSupportDSP0;

        public uint m_FeatureSupportDSP1;

        public uint m_FeatureSupportDSP2;

        public uint m_FeatureSupportDSP3;

        public uint m_FeatureThirdPartyDSP0;

        public uint m_FeatureThirdPartyDSP1;

        public uint m_FeatureExtraStreamFunc;

        public string m_FriendlyName;

        public System.Windows.FrameworkElement m_JackButton;

        public bool m_IsValidDriver;

        /// <summary>
        /// These initial values match the fallbacks used by UpdateDeviceFormat.
        /// </summary>
        public uint m_SampleRate = 48000U;

        public ushort m_BitDepth = 16;

        public ushort m_ChannelNumber = 2;
    }

    /// <summary>
    /// Settings window for the audio device, the language, the tray icon, the message checkboxes
    /// and the main window's transparency.
    /// </summary>
    public class DialogAppSetting : ISkinUIElement
    {
        /// <summary>
        /// GenerateXMLPropertyString looks entries up by the indices 0 to Count-1, so the keys must
        /// stay contiguous from 0. Each UIName must match a named element in the XAML. With
        /// m_CanClose false, closing the window hides it instead.
        /// </summary>
        public DialogAppSetting()
        {
            this.m_UIFileName = "Dialog_AppSetting.xaml";
            this.Name = "Application Setting Dialog";
            this.m_PropertySet = new Dictionary<int, ISkinUIElement.ProfilePropertySet>();
            this.m_PropertySet.Add(0, new ISkinUIElement.ProfilePropertySet("", "AudioDevice", typeof(int), 0, "", null));
            this.m_PropertySet.Add(1, new ISkinUIElement.ProfilePropertySet("", "AsioDriver", typeof(int), 0, "", null));
            this.m_PropertySet.Add(2, new ISkinUIElement.ProfilePropertySet("", "MultiLanguage", typeof(int), 0, "", null));
            this.m_PropertySet.Add(3, new ISkinUIElement.ProfilePropertySet("", "Skin", typeof(int), 0, "", null));
            this.m_PropertySet.Add(4, new ISkinUIElement.ProfilePropertySet("", "UITransparent", typeof(double), 1.0, "", null));
            this.m_PropertySet.Add(5, new ISkinUIElement.ProfilePropertySet("", "SystemTray", typeof(bool), true, "", null));
            this.m_PropertySet.Add(6, new ISkinUIElement.ProfilePropertySet("", "BtnDisableWelcomeMsg", typeof(bool), true, "", null));
            this.m_PropertySet.Add(7, new ISkinUIElement.ProfilePropertySet("", "BtnDisableENCPromptMsg", typeof(bool), true, "", null));
            this.m_CanClose = false;
        }

        public override bool IsSupported(DEVICEINFO DevInfo)
        {
            return true;
        }

        public override void EffectSync(int ComponentType, int EventId)
        {
        }

        /// <summary>
        /// Dragging starts only when the click lands on the window background, the title-bar image
        /// or the title text; clicks on other controls are left alone.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            System.Windows.FrameworkElement frameworkElement = (System.Windows.FrameworkElement)e.Source;
            if (frameworkElement is Window && frameworkElement.Name == "DialogAppSetting" || (frameworkElement is System.Windows.Controls.Image && frameworkElement.Name == "AppSettingTitleBar" || frameworkElement is TextBlock && frameworkElement.Name == "ml_AppSettingTitleBar_Text"))
            {
                Window window = (Window)this.m_UI;
                window.DragMove();
            }
        }

        public override void GetUIValue(object arg1, object arg2)
        {
            // m_Transparency records the committed opacity. The slider is the inverse of opacity =
            // value / 10 + 0.1, so an opacity of 0.6 puts the slider at 5.
            this.m_Transparency = ((MainWindow)GlobalClass.MainWindow).m_UI.Opacity;
            this.m_UITransparent.Value = (((MainWindow)GlobalClass.MainWindow).m_UI.Opacity - 0.1) * 10.0;
            this.m_AudioDevice.Items.Clear();
            for (int i = 0; i < GlobalClass.ValidDeviceList.Count; i++)
            {
                ComboBoxItem comboBoxItem = new ComboBoxItem();
                comboBoxItem.Content = GlobalClass.ValidDeviceList[i];
                comboBoxItem.Tag = GlobalClass.ValidDeviceList[i];
                this.m_AudioDevice.Items.Add(comboBoxItem);
                // The device entry matching GlobalClass.CurrentDeviceId is preselected.
                if (GlobalClass.CurrentDeviceId.Equals(comboBoxItem.Content))
                {
                    comboBoxItem.IsSelected = true;
                }
            }
            // With fewer than two valid devices there is nothing to switch to, so the combo box is
            // disabled.
            this.m_AudioDevice.IsEnabled = (GlobalClass.ValidDeviceList.Count >= 2);
            MainWindow mainWindow = (MainWindow)GlobalClass.MainWindow;
            this.m_SystemTray.IsChecked = mainWindow.m_SystemTray.Visible;
            DialogWelcomeMsg dialogWelcomeMsg = (DialogWelcomeMsg)GlobalClass.DialogWelcomeMsg;
            this.m_BtnDisableWelcomeMsg.IsChecked = dialogWelcomeMsg.m_BtnDisableWelcomeMsg.IsChecked;
            ((System.Windows.Controls.CheckBox)this.m_UI.FindName("BtnDisableENCPromptMsg")).IsChecked = ((DialogENCPromptMsg)GlobalClass.DialogENCPromptMsg).m_BtnDisableENCPromptMsg.IsChecked;
            // Relies on EventHandlerMapping having filled the language items. The first item whose
            // Tag equals GlobalClass.Language is selected, and the return ends the method there.
            for (int j = 0; j < this.m_MultiLanguage.Items.Count; j++)
            {
                ComboBoxItem languageItem = (ComboBoxItem)this.m_MultiLanguage.Items[j];
                if (languageItem.Tag.Equals(GlobalClass.Language))
                {
                    languageItem.IsSelected = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Builds the settings XML by finding each property's control by UIName and converting its
        /// state into a value, then writes the file and returns an empty string.
        /// </summary>
        public override string GenerateXMLPropertyString()
        {
            System.Windows.FrameworkElement frameworkElement = null;
            string settingXml = "<AppSetting>\r\n";
            object obj = null;
            for (int i = 0; i < this.m_PropertySet.Count; i++)
            {
                settingXml = settingXml + "\t<Property UIName=\"" + this.m_PropertySet[i].UIName + "\" ";
                frameworkElement = (System.Windows.FrameworkElement)this.m_UI.FindName(this.m_PropertySet[i].UIName);
                if (frameworkElement != null)
                {
                    switch (frameworkElement.GetType().Name)
                    {
                        case "Slider":
                            // Stores opacity rather than the slider position: slider 5 is written
                            // as 0.6.
                            obj = ((Slider)frameworkElement).Value / 10.0 + 0.1;
                            break;
                        case "TextBox":
                            obj = ((System.Windows.Controls.TextBox)frameworkElement).Text;
                            break;
                        case "CheckBox":
                            // A checked box is written as 1. An unchecked or indeterminate box is
                            // written as 0, since Convert.ToInt32 of a null object gives 0.
                            obj = Convert.ToInt32(((System.Windows.Controls.CheckBox)frameworkElement).IsChecked);
                            break;
                        case "RadioButton":
                            obj = Convert.ToInt32(((System.Windows.Controls.RadioButton)frameworkElement).IsChecked);
                            break;
                        case "ComboBox":
                            frameworkElement = (System.Windows.FrameworkElement)((System.Windows.Controls.ComboBox)frameworkElement).SelectedItem;
                            if (frameworkElement != null)
                            {
                                // Writes the selected item's Tag, not its displayed text,
                                // XML-escaped.
                                obj = SecurityElement.Escape(Convert.ToString(frameworkElement.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat));
                            }
                            else
                            {
                                obj = "";
                            }
                            break;
                    }
                }
                // Uses en-US formatting so decimals are always written with a '.' separator.
                settingXml = settingXml + "Value=\"" + Convert.ToString(obj, GlobalClass.NumberFormatBy_enUS.NumberFormat) + "\">\r\n";
                settingXml += "\t</Property>\r\n";
            }
            settingXml += "</AppSetting>\r\n";
            // The folder under ALLUSERSPROFILE is created when missing; StreamWriter overwrites
            // any existing AppSetting.xml.
            string settingFolder = Environment.GetEnvironmentVariable("ALLUSERSPROFILE") + "\\FaceLift";
            DirectoryInfo directoryInfo = new DirectoryInfo(settingFolder);
            if (!directoryInfo.Exists)
            {
                directoryInfo.Create();
            }
            StreamWriter streamWriter = new StreamWriter(settingFolder + "\\AppSetting.xml");
            streamWriter.Write(settingXml);
            streamWriter.Flush();
            streamWriter.Close();
            return "";
        }

        public override string GenerateXMLUIFunctionString()
        {
            return "";
        }

        /// <summary>
        /// Detaches the handlers that EventHandlerMapping attached and drops the control
        /// references. base.MakeUp is queued on the dispatcher so the UI is rebuilt after the
        /// unload finishes.
        /// </summary>
        public override void UnloadUI(object sender, RoutedEventArgs e)
        {
            this.m_UI.MouseLeftButtonDown -= this.Window_MouseLeftButtonDown;
            ((Window)this.m_UI).Closing -= this.AppSetting_Closing;
            this.m_OK.Click -= this.OK_Click;
            this.m_Cancel.Click -= this.Cancel_Click;
            this.m_BtnWinClose.Click -= this.Cancel_Click;
            this.m_Apply.Click -= this.Apply_Click;
            this.m_UITransparent.ValueChanged -= this.UITransparent_ValueChanged;
            this.m_AudioDevice = null;
            this.m_AsioDriver = null;
            this.m_MultiLanguage = null;
            this.m_Skin = null;
            this.m_UITransparent = null;
            this.m_SystemTray = null;
            this.m_OK = null;
            this.m_Cancel = null;
            this.m_Apply = null;
            this.m_BtnWinClose = null;
            this.m_UI.Unloaded -= this.UnloadUI;
            this.m_UI = null;
            System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new pBuildUI(base.MakeUp));
        }

        public override int SetPropertyValue(string propertyValue)
        {
            return 0;
        }

        /// <summary>
        /// Closing is cancelled unless the application is shutting down or m_CanClose is set. The
        /// window is hidden through a queued call, and any previewed opacity is reverted.
        /// </summary>
        public void AppSetting_Closing(object sender, CancelEventArgs e)
        {
            if (!GlobalClass.IsShutdown && !this.m_CanClose)
            {
                e.Cancel = true;
                System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new pDispatchThread(this.AppSetting_Hide));
                this.RestoreSetting();
            }
        }

        public void AppSetting_Hide()
        {
            ((Window)this.m_UI).Hide();
        }

        /// <summary>
        /// The named elements must exist in the loaded XAML, since a null from FindName makes the
        /// handler attachments below throw. The language list is loaded here, before GetUIValue
        /// tries to select an item in it.
        /// </summary>
        public override int EventHandlerMapping()
        {
            this.m_AudioDevice = (System.Windows.Controls.ComboBox)this.m_UI.FindName("AudioDevice");
            this.m_AsioDriver = (System.Windows.Controls.ComboBox)this.m_UI.FindName("AsioDriver");
            this.m_MultiLanguage = (System.Windows.Controls.ComboBox)this.m_UI.FindName("MultiLanguage");
            this.m_Skin = (System.Windows.Controls.ComboBox)this.m_UI.FindName("Skin");
            this.m_UITransparent = (Slider)this.m_UI.FindName("UITransparent");
            this.m_SystemTray = (System.Windows.Controls.CheckBox)this.m_UI.FindName("SystemTray");
            this.m_BtnDisableWelcomeMsg = (System.Windows.Controls.CheckBox)this.m_UI.FindName("BtnDisableWelcomeMsg");
            this.m_OK = (System.Windows.Controls.Button)this.m_UI.FindName("OK");
            this.m_Cancel = (System.Windows.Controls.Button)this.m_UI.FindName("Cancel");
            this.m_Apply = (System.Windows.Controls.Button)this.m_UI.FindName("Apply");
            this.m_BtnWinClose = (System.Windows.Controls.Button)this.m_UI.FindName("BtnWinClose");
            this.m_UI.MouseLeftButtonDown += this.Window_MouseLeftButtonDown;
            ((Window)this.m_UI).Closing += this.AppSetting_Closing;
            this.m_OK.Click += this.OK_Click;
            this.m_Cancel.Click += this.Cancel_Click;
            this.m_BtnDisableWelcomeMsg.Click += this.BtnDisableWelcomeMsg_Click;
            this.m_BtnWinClose.Click += this.Cancel_Click;
            this.m_Apply.Click += this.Apply_Click;
            this.m_UITransparent.ValueChanged += this.UITransparent_ValueChanged;
            this.LoadLanguageItem();
            this.m_UI.Unloaded += this.UnloadUI;
            return 0;
        }

        /// <summary>
        /// Every subfolder of the language base path that holds a common.xaml becomes one item, and
        /// folders without that file are skipped. The Tag (LanguageName) is the value compared with
        /// GlobalClass.Language and saved; the Content is the shown description.
        /// </summary>
        private void LoadLanguageItem()
        {
            this.m_MultiLanguage.Items.Clear();
            DirectoryInfo directoryInfo = new DirectoryInfo(Directory.GetCurrentDirectory() + "\\" + GlobalClass.LanguageBasePath);
            DirectoryInfo[] directories = directoryInfo.GetDirectories();
            foreach (DirectoryInfo languageDirectory in directories)
            {
                FileInfo[] files = languageDirectory.GetFiles("common.xaml");
                if (files.Length != 0)
                {
                    ResourceDictionary resourceDictionary = (ResourceDictionary)ISkinUIElement.LoadUIFromXAML(files[0].FullName);
                    ComboBoxItem item = new ComboBoxItem
                    {
                        Tag = (string)resourceDictionary["LanguageName"],
                        Content = (string)resourceDictionary["LanguageDescription"]
                    };
                    this.m_MultiLanguage.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Compares the window's choices with global state, commits the new device and language,
        /// writes the settings file when anything changed, and then queues the follow-up work.
        /// </summary>
        private void SaveSetting()
        {
            bool languageChanged = false;
            bool deviceChanged = false;
            bool skinChanged = false;
            bool transparencyChanged = false;
            bool systemTrayChanged = false;
            this.m_MultiLanguageSelectedItemTag = ((System.Windows.FrameworkElement)this.m_MultiLanguage.SelectedItem).Tag;
            ComboBoxItem comboBoxItem = (ComboBoxItem)this.m_AudioDevice.SelectedItem;
            MainWindow mainWindow = (MainWindow)GlobalClass.MainWindow;
            // The device counts as changed when the selected item's Tag differs from
            // CurrentDeviceId, and the new id is stored at once.
            if (!comboBoxItem.Tag.Equals(GlobalClass.CurrentDeviceId))
            {
                deviceChanged = true;
                GlobalClass.CurrentDeviceId = (string)comboBoxItem.Tag;
            }
            if (!GlobalClass.Language.Equals(this.m_MultiLanguageSelectedItemTag))
            {
                languageChanged = true;
                GlobalClass.Language = (string)this.m_MultiLanguageSelectedItemTag;
            }
            bool visible = mainWindow.m_SystemTray.Visible;
            bool? isChecked = this.m_SystemTray.IsChecked;
            // A tray change is recorded when the checkbox differs from the icon's current
            // visibility or is indeterminate.
            if (visible != isChecked.GetValueOrDefault() || isChecked == null)
            {
                systemTrayChanged = true;
            }
            // The slider already changed opacity live, so any difference from the committed
            // m_Transparency means the slider was moved since the last commit.
            if (mainWindow.m_UI.Opacity != this.m_Transparency)
            {
                transparencyChanged = true;
            }
            // The file is written for any change, including a toggle of the welcome-message
            // checkbox, and that flag is cleared after writing.
            this.m_IsChanaged = (languageChanged || deviceChanged || skinChanged || transparencyChanged || systemTrayChanged || this.FlagWlCMsg);
            if (this.m_IsChanaged)
            {
                this.GenerateXMLPropertyString();
                this.FlagWlCMsg = false;
            }
            if (systemTrayChanged)
            {
                mainWindow.ShowSystemTray(this.m_SystemTray.IsChecked.Value);
            }
            if (deviceChanged)
            {
                // The device switch runs later on the dispatcher rather than inside this click
                // handler.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, GlobalClass.ChangeSelectDevice);
            }
            if (skinChanged)
            {
                this.SkinReloading();
            }
            if (languageChanged || skinChanged)
            {
                this.LangReloading();
            }
            // A UI reload is queued only when no earlier reload operation is still pending, so
            // repeated saves do not pile up reloads.
            if ((languageChanged || deviceChanged) && !skinChanged)
            {
                if (GlobalClass.ReloadUIOperation != null)
                {
                    if (!GlobalClass.ReloadUIOperation.Status.Equals(DispatcherOperationStatus.Pending))
                    {
                        GlobalClass.ReloadUIOperation = System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, GlobalClass.UIReload);
                        return;
                    }
                }
                else
                {
                    GlobalClass.ReloadUIOperation = System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, GlobalClass.UIReload);
                }
            }
        }

        /// <summary>
        /// Walks backwards so removals do not shift the indices still to visit. Every merged
        /// dictionary without a "StyleResource" key is dropped, which keeps the style dictionaries
        /// and removes the old language strings.
        /// </summary>
        private void LangReloading()
        {
            for (int i = System.Windows.Application.Current.Resources.MergedDictionaries.Count - 1; i > -1; i--)
            {
                System.Windows.ResourceDictionary mergedDictionary = System.Windows.Application.Current.Resources.MergedDictionaries[i];
                if (mergedDictionary["StyleResource"] == null)
                {
                    System.Windows.Application.Current.Resources.MergedDictionaries.Remove(mergedDictionary);
                }
            }
            GlobalClass.LanguagePath = GlobalClass.LanguageBasePath + "\\" + GlobalClass.Language + "\\";
            System.Windows.ResourceDictionary resourceDictionary = (System.Windows.ResourceDictionary)ISkinUIElement.LoadUIFromXAML(GlobalClass.LanguagePath + "common.xaml");
            // If the chosen language has no loadable common.xaml, the "en" one is used. If that
            // also fails, no strings dictionary is added.
            if (resourceDictionary == null)
            {
                resourceDictionary = (System.Windows.ResourceDictionary)ISkinUIElement.LoadUIFromXAML(GlobalClass.LanguageBasePath + "\\en\\common.xaml");
            }
            if (resourceDictionary != null)
            {
                System.Windows.Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);
            }
            // Every effect page of every endpoint, and each of the main panels below, remaps its
            // text from the new dictionary.
            for (int j = 0; j < GlobalClass.EndpointList.Count; j++)
            {
                IEndpointInterface endpointInterface = (IEndpointInterface)GlobalClass.EndpointList[j];
                for (int k = 0; k < endpointInterface.m_APOEffects.Count; k++)
                {
                    IAPOInterface apoEffect = (IAPOInterface)endpointInterface.m_APOEffects[k];
                    apoEffect.LangStringMapping();
                }
            }
            ((ISkinUIElement)GlobalClass.DialogAppSetting).LangStringMapping();
            ((ISkinUIElement)GlobalClass.DialogWindow).LangStringMapping();
            ((ISkinUIElement)GlobalClass.StatusPanel).LangStringMapping();
            ((ISkinUIElement)GlobalClass.PeakMeterPanel).LangStringMapping();
            ((ISkinUIElement)GlobalClass.DialogMessageBox).LangStringMapping();
            ((ISkinUIElement)GlobalClass.MainWindow).LangStringMapping();
            ((ISkinUIElement)GlobalClass.ProfilePanel).LangStringMapping();
        }

        /// <summary>
        /// Empties the application resources and every merged dictionary, then loads the style
        /// again. Keys are copied first because removing entries while enumerating Keys would
        /// throw. UIElement resources are detached from the visual tree before removal.
        /// </summary>
        public void SkinReloading()
        {
            GlobalClass.RemoveAllUIComponentFromVistualTree();
            ArrayList keys = new ArrayList(System.Windows.Application.Current.Resources.Keys);
            for (int i = keys.Count - 1; i > -1; i--)
            {
                if (System.Windows.Application.Current.Resources[keys[i]] is UIElement)
                {
                    ISkinUIElement.RemoveFromVisualTree((UIElement)System.Windows.Application.Current.Resources[keys[i]]);
                }
                if (System.Windows.Application.Current.Resources[keys[i]] != null)
                {
                    System.Windows.Application.Current.Resources.Remove(keys[i]);
                }
            }
            foreach (System.Windows.ResourceDictionary resourceDictionary in System.Windows.Application.Current.Resources.MergedDictionaries)
            {
                keys = new ArrayList(resourceDictionary.Keys);
                for (int i = keys.Count - 1; i > -1; i--)
                {
                    if (resourceDictionary[keys[i]] is UIElement)
                    {
                        ISkinUIElement.RemoveFromVisualTree((UIElement)resourceDictionary[keys[i]]);
                    }
                    if (resourceDictionary[keys[i]] != null)
                    {
                        resourceDictionary.Remove(keys[i]);
                    }
                }
            }
            GlobalClass.LoadUIStyle();
        }

        /// <summary>
        /// Reverts the main window to the committed opacity. It checks for null because the main
        /// window's UI may already be gone.
        /// </summary>
        private void RestoreSetting()
        {
            if (((MainWindow)GlobalClass.MainWindow).m_UI != null)
            {
                ((MainWindow)GlobalClass.MainWindow).m_UI.Opacity = this.m_Transparency;
            }
        }

        /// <summary>
        /// Mirrors the checkbox into the welcome dialog at once, and sets FlagWlCMsg so the next
        /// save writes the file even if nothing else changed.
        /// </summary>
        private void BtnDisableWelcomeMsg_Click(object sender, RoutedEventArgs e)
        {
            DialogWelcomeMsg dialogWelcomeMsg = (DialogWelcomeMsg)GlobalClass.DialogWelcomeMsg;
            dialogWelcomeMsg.m_BtnDisableWelcomeMsg.IsChecked = this.m_BtnDisableWelcomeMsg.IsChecked;
            this.FlagWlCMsg = true;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.SaveSetting();
            ((Window)this.m_UI).Hide();
        }

        /// <summary>
        /// Drops any previewed opacity before hiding.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.RestoreSetting();
            ((Window)this.m_UI).Hide();
        }

        public override int ReloadUI()
        {
            return 0;
        }

        /// <summary>
        /// After saving, the current opacity becomes the committed value, so a later Cancel keeps
        /// it.
        /// </summary>
        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            this.SaveSetting();
            this.m_Transparency = ((MainWindow)GlobalClass.MainWindow).m_UI.Opacity;
        }

        /// <summary>
        /// Live preview: slider 0 gives opacity 0.1 and slider 9 gives 1.0.
        /// </summary>
        private void UITransparent_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ((MainWindow)GlobalClass.MainWindow).m_UI.Opacity = e.NewValue / 10.0 + 0.1;
        }

        private System.Windows.Controls.ComboBox m_AudioDevice;

        private System.Windows.Controls.ComboBox m_AsioDriver;

        private System.Windows.Controls.ComboBox m_MultiLanguage;

        private System.Windows.Controls.ComboBox m_Skin;

        private Slider m_UITransparent;

        public System.Windows.Controls.CheckBox m_SystemTray;

        public System.Windows.Controls.CheckBox m_BtnDisableWelcomeMsg;

        private System.Windows.Controls.Button m_OK;

        private System.Windows.Controls.Button m_Cancel;

        private System.Windows.Controls.Button m_Apply;

        private System.Windows.Controls.Button m_BtnWinClose;

        /// <summary>
        /// Committed main-window opacity, set by GetUIValue and Apply and restored by
        /// RestoreSetting.
        /// </summary>
        private double m_Transparency;

        /// <summary>
        /// True when the last SaveSetting found at least one change and wrote the file.
        /// </summary>
        public bool m_IsChanaged;

        public object m_MultiLanguageSelectedItemTag;

        /// <summary>
        /// Set by the welcome-message checkbox click and cleared once SaveSetting has written the
        /// file.
        /// </summary>
        public bool FlagWlCMsg;
    }
}

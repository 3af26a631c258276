/*
 * Shows a horizontally scrolling row of profile shortcut buttons, built from *.profile files with
 * matching .xaml button markup in a built-in folder under the working directory and in a folder
 * under ALLUSERSPROFILE, and lets the user apply, add or delete profiles. GetProfileList reads
 * both folders into m_AllProfilesData, and CreateUIProfileShortcutList lays the loaded buttons
 * into grid columns with the manual button last. GetUIValue compares every profile with live
 * endpoint state through IsSupportProfile and CanMatchProfile to enable and check the buttons.
 * Clicking a shortcut turns off effects through DisableAllEffect and queues
 * GlobalClass.LoadProfileValue with that profile's XML. EventHandlerMapping wires every control
 * once m_UI exists, and UnloadUI undoes that wiring.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.IO;
using System.Xml;
using System.Collections;

namespace APO_CPL
{
    /// <summary>
    /// The add and delete dialogs are windows kept in m_UI's resources and reused for every
    /// ShowDialog; their Closing handlers hide them instead of closing while m_CanClose is false.
    /// </summary>
    public class PanelProfile:ISkinUIElement
    {

        /// <summary>
        /// One loaded profile: the .profile file it came from, whether it came from the user
        /// folder, the RadioButton built from its paired .xaml file, and the Profile elements
        /// parsed from the .profile XML.
        /// </summary>
        public struct ProfileData
        {
            /// <summary>
            /// The .profile file; its FullName is what the delete dialog stores in each item's Tag
            /// and passes to File.Delete.
            /// </summary>
            public FileInfo FileName;
            /// <summary>
            /// False for files from profile\default under the working directory, true for files
            /// from the ALLUSERSPROFILE folder; only true entries are offered for deletion or
            /// counted in m_UserDefileProfileCount.
            /// </summary>
            public Boolean IsUserDefine;
            /// <summary>
            /// The RadioButton's Tag is set to this entry's index in m_AllProfilesData, which
            /// ProfileButton_Click uses to find the entry again.
            /// </summary>
            public RadioButton UIButton;
            /// <summary>
            /// Result of GetElementsByTagName("Profile"); the matching code reads only element [0],
            /// whose children are DeviceState nodes.
            /// </summary>
            public XmlNodeList ProfileSourceData;
        }


        AnimationClock m_ShowOpacityAnimationClock;
        AnimationClock m_HideOpacityAnimationClock;
        DoubleAnimation m_ShowOpacityAnimation;
        DoubleAnimation m_HideOpacityAnimation;
        RepeatButton m_ScrolLeft;
        RepeatButton m_ScrolRight;
        ScrollViewer m_ProfileView;
        /// <summary>
        /// Built-in profiles come first, then user ones, each in GetFiles order; cleared and
        /// refilled on every GetProfileList call, so indexes and buttons are replaced each time.
        /// </summary>
        ArrayList m_AllProfilesData;                      //儲存所有Profile的記憶體表
        Grid m_ProfileList;
        Button m_ProfileManualButton;
        Button m_AddProfile;
        Button m_DeleteProfile;
        /// <summary>
        /// Taken from m_UI.Resources, not from the visual tree, and shown modally by
        /// AddProfile_Click.
        /// </summary>
        public Window m_NewProfileWindow;
        TextBox m_NewProfileName;
        TextBox m_NewProfileDescription;
        TextBlock m_DeleteProfileDescription;
        Button m_NewProfileWindowOK;
        Button m_NewProfileWindowCancel;
        /// <summary>
        /// Taken from m_UI.Resources and shown modally by DeleteProfile_Click.
        /// </summary>
        public Window m_DeleteProfileWindow;
        ComboBox m_DeleteProfileName;
        Button m_DeleteProfileWindowDelete;
        Button m_DeleteProfileWindowCancel;
        /// <summary>
        /// Recounted from zero by GetProfileList; AddProfile_Click refuses once it passes 4, and
        /// DeleteProfile_Click does nothing at 0.
        /// </summary>
        Int32 m_UserDefileProfileCount;                   //目前使用者自訂了多少Profile
        /// <summary>
        /// Set by GetUIValue to the index of the last profile that matched the live settings, or -1
        /// when none matched; ProfileButton_Click skips reapplying that index.
        /// </summary>
        Int32 m_CurrentProfileMode;                       //目前Profile的模式


        /// <summary>
        /// Only sets plain state; no controls exist yet, so EventHandlerMapping must run before any
        /// handler or list method here is used.
        /// </summary>
        public PanelProfile()
        {
            Name = "Profile Setting";
            m_UIFileName = "PanelProfile.xaml";
            m_AllProfilesData = new ArrayList();
            // -1 means no profile index is current, so the first shortcut click always applies its
            // profile.
            m_CurrentProfileMode = -1;
            // With m_CanClose false both dialog Closing handlers cancel the close and hide the
            // window instead.
            m_CanClose = false;
        }

        #region override
        /// <summary>
        /// Shown on every device; the result does not depend on DevInfo.
        /// </summary>
        public override bool IsSupported(DEVICEINFO DevInfo) { return true; }
        /// <summary>
        /// No effect change needs a response here; profile state is refreshed through GetUIValue.
        /// </summary>
        public override void EffectSync(Int32 ComponentType, Int32 EventId) {}
        #endregion

        #region EventHandlerMapping
        /// <summary>
        /// Looks up the controls by name in m_UI, takes the two dialogs and the manual button from
        /// m_UI.Resources, subscribes every handler that UnloadUI later removes, prepares the user
        /// profile folder and the fade animations, and builds the shortcut row. Returns 0.
        /// </summary>
        public override int EventHandlerMapping()
        {
            // These casts fail at once if the markup lacks an element of that name and type, so
            // element names here must stay in step with the XAML.
            m_ScrolLeft = (RepeatButton)m_UI.FindName("ScrollLeft");
            m_ScrolRight = (RepeatButton)m_UI.FindName("ScrollRight");
            m_ProfileView = (ScrollViewer)m_UI.FindName("ProfileView");
            m_ProfileManualButton = (Button)m_UI.Resources["ProfileManualButton"];
            m_AddProfile = (Button)m_UI.FindName("AddProfile");
            m_DeleteProfile = (Button)m_UI.FindName("DeleteProfile");
            m_NewProfileWindow = (Window)m_UI.Resources["NewProfileWindow"];
            m_NewProfileName = (TextBox)m_UI.FindName("ProfileName");
            m_NewProfileDescription = (TextBox)m_UI.FindName("ProfileDescription");
            m_NewProfileWindowOK = (Button)m_UI.FindName("NewProfileWindowOK");
            m_NewProfileWindowCancel = (Button)m_UI.FindName("NewProfileWindowCancel");
            m_ProfileList = (Grid)m_UI.FindName("ProfileList");
            m_DeleteProfileWindow = (Window)m_UI.Resources["DeleteProfileWindow"];
            m_DeleteProfileName = (ComboBox)m_UI.FindName("DeleteProfileName");
            m_DeleteProfileWindowDelete = (Button)m_UI.FindName("DeleteProfileWindowDelete");
            m_DeleteProfileWindowCancel = (Button)m_UI.FindName("DeleteProfileWindowCancel");
            m_DeleteProfileDescription = (TextBlock)m_UI.FindName("DeleteProfileDescription");
            m_ScrolLeft.Click += new System.Windows.RoutedEventHandler(ScrolLeft_Click);
            m_ScrolRight.Click += new System.Windows.RoutedEventHandler(ScrolRight_Click);
            m_AddProfile.Click += new System.Windows.RoutedEventHandler(AddProfile_Click);
            m_DeleteProfile.Click += new System.Windows.RoutedEventHandler(DeleteProfile_Click);
            m_NewProfileWindowOK.Click += new System.Windows.RoutedEventHandler(NewProfileWindowOK_Click);
            m_NewProfileWindowCancel.Click += new System.Windows.RoutedEventHandler(NewProfileWindowCancel_Click);
            m_DeleteProfileWindowDelete.Click += new System.Windows.RoutedEventHandler(DeleteProfileWindowDelete_Click);
            m_DeleteProfileWindowCancel.Click += new System.Windows.RoutedEventHandler(DeleteProfileWindowCancel_Click);
            m_NewProfileWindow.MouseLeftButtonDown += new MouseButtonEventHandler(NewProfileWindow_MouseLeftButtonDown);
            m_NewProfileWindow.Closing += new System.ComponentModel.CancelEventHandler(NewProfileWindow_Closing);
            m_DeleteProfileWindow.MouseLeftButtonDown += new MouseButtonEventHandler(DeleteProfileWindow_MouseLeftButtonDown);
            m_DeleteProfileWindow.Closing += new System.ComponentModel.CancelEventHandler(DeleteProfileWindow_Closing);
            m_ProfileView.ScrollChanged += new ScrollChangedEventHandler(ProfileView_ScrollChanged);
            m_DeleteProfileName.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(DeleteProfileName_SelectionChanged);

            //建立使用者自訂Profile的目錄
            DirectoryInfo ProfileDir = null;
            // The same folder path is used by GetProfileList and by NewProfileWindowOK_Click when
            // saving the new button markup. The name limit below subtracts the text after the
            // first colon plus one from 200: if that text is 30 characters long, MaxLength becomes
            // 200 - 31 = 169.
            String ProfileDataPath = System.Environment.GetEnvironmentVariable("ALLUSERSPROFILE") + "\\FaceLift\\Profile\\";
            ProfileDir = new DirectoryInfo(ProfileDataPath);
            // Created here so that saving a new profile later does not fail on a missing folder.
            if (!ProfileDir.Exists)
            {
                ProfileDir.Create();
            }
            //限制Profile名稱長度,讓完整路徑不超過限制
            m_NewProfileName.MaxLength = 200 - (ProfileDataPath.Split(new Char[] { ':' })[1].Length + 1);

            // No From value is set, so each fade runs from the panel's current opacity to 1 or 0
            // over 500 ms rather than jumping to a fixed start.
            m_ShowOpacityAnimation = new DoubleAnimation();
            m_HideOpacityAnimation = new DoubleAnimation();
            m_ShowOpacityAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(500));
            m_ShowOpacityAnimation.AutoReverse = false;
            m_ShowOpacityAnimation.To = 1;
            m_HideOpacityAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(500));
            m_HideOpacityAnimation.AutoReverse = false;
            m_HideOpacityAnimation.To = 0;
            // Each clock is created once and reused; ShowProfilePanel and HideProfilePanel apply
            // it again and restart it through its controller.
            m_ShowOpacityAnimationClock = m_ShowOpacityAnimation.CreateClock();
            m_ShowOpacityAnimationClock.Completed += new EventHandler(ShowProfilePanelCompleted);
            m_HideOpacityAnimationClock = m_HideOpacityAnimation.CreateClock();
            m_HideOpacityAnimationClock.Completed += new EventHandler(HideProfilePanelCompleted);
            // Reads the profile folders and fills the grid; the buttons are not enabled or checked
            // until GetUIValue runs.
            CreateUIProfileShortcutList();
            // When m_UI unloads, UnloadUI removes everything subscribed above.
            m_UI.Unloaded += new RoutedEventHandler(UnloadUI);
            return 0;
        }
        #endregion

        #region ComboBoxChanged
        /// <summary>
        /// Shows the chosen profile's description, which LoadUserDefineProfileToDeleteComboBox
        /// copied into each item's ToolTip.
        /// </summary>
        public void DeleteProfileName_SelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null while the list is cleared and refilled, so the description is
            // left alone then.
            if (m_DeleteProfileName.SelectedItem != null)
            {
                m_DeleteProfileDescription.Text = Convert.ToString(((ComboBoxItem)(m_DeleteProfileName.SelectedItem)).ToolTip);
            }
        }
        #endregion

        #region MouseWheelChanged
        /// <summary>
        /// Keeps each scroll button enabled only while there is room to scroll that way, whether
        /// the view moved by the buttons or by the mouse wheel.
        /// </summary>
        public void ProfileView_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Offset 0 means the view is at the far left, so the left button is disabled.
            if (e.HorizontalOffset == 0)
            {
                m_ScrolLeft.IsEnabled = false;
            }
            else
            {
                m_ScrolLeft.IsEnabled = true;
            }

            // Compares the right edge of the view with the total content width: with offset 300,
            // Width 400 and ExtentWidth 700, 300 + 400 >= 700 disables the right button.
            if ((e.HorizontalOffset + m_ProfileView.Width) >= m_ProfileView.ExtentWidth)
            {
                m_ScrolRight.IsEnabled = false;
            }
            else
            {
                m_ScrolRight.IsEnabled = true;
            }
        }
        #endregion

        #region ClosedWindow
        /// <summary>
        /// A closed WPF window cannot be shown again, so while m_CanClose is false the close is
        /// cancelled and the window is hidden instead, keeping it usable for the next ShowDialog.
        /// </summary>
        public void DeleteProfileWindow_Closing(Object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!m_CanClose)
            {
                e.Cancel = true;
                // The hide is queued on the dispatcher so it runs after this Closing handler has
                // returned.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new pDispatchThread(DeleteProfileWindow_Hide));
            }
        }
        /// <summary>
        /// Dispatcher target queued by DeleteProfileWindow_Closing.
        /// </summary>
        public void DeleteProfileWindow_Hide()
        {
            m_DeleteProfileWindow.Hide();
        }
        #endregion

        #region ClosedWindow
        /// <summary>
        /// Same cancel-and-hide rule as DeleteProfileWindow_Closing, for the new-profile dialog.
        /// </summary>
        public void NewProfileWindow_Closing(Object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!m_CanClose)
            {
                e.Cancel = true;
                System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new pDispatchThread(NewProfileWindow_Hide));
            }
        }
        /// <summary>
        /// Dispatcher target queued by NewProfileWindow_Closing.
        /// </summary>
        public void NewProfileWindow_Hide()
        {
            m_NewProfileWindow.Hide();
        }
        #endregion

        #region MouseDragWindow
        /// <summary>
        /// Lets the user drag the delete dialog only by its background, title bar image or title
        /// text, so presses on the combo box and buttons are not turned into a drag.
        /// </summary>
        private void DeleteProfileWindow_MouseLeftButtonDown(Object sender, MouseButtonEventArgs e)
        {
            // The cast assumes the press originates from a FrameworkElement.
            FrameworkElement element = (FrameworkElement)e.Source;
            if ((
                    (
                        (element is Window) &&
                        (element.Name == "DeleteProfileWindow")
                    ) ||
                    (
                        (element is Image) &&
                        (element.Name == "DeleteProfileWindowTitleBar")
                    ) ||
                    (
                        (element is TextBlock) &&
                        (element.Name == "ml_DeleteProfileWindowTitleBar_Text")
                    )
                )
            )
            {
                // DragMove only works while the left mouse button is down, which this handler
                // guarantees.
                m_DeleteProfileWindow.DragMove();
            }
        }
        #endregion

        #region MouseDragWindow
        /// <summary>
        /// Same drag rule as DeleteProfileWindow_MouseLeftButtonDown, matched against the
        /// new-profile dialog's element names.
        /// </summary>
        private void NewProfileWindow_MouseLeftButtonDown(Object sender, MouseButtonEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)e.Source;
            if ((
                    (
                        (element is Window) &&
                        (element.Name == "NewProfileWindow")
                    ) ||
                    (
                        (element is Image) &&
                        (element.Name == "NewProfileWindowTitleBar")
                    ) ||
                    (
                        (element is TextBlock) &&
                        (element.Name == "ml_NewProfileWindowTitleBar_Text")
                    )
                )
            )
            {
                m_NewProfileWindow.DragMove();
            }
        }
        #endregion

        #region MenuListButtoon
        /// <summary>
        /// Asks for confirmation, then deletes the chosen .profile file and its paired .xaml button
        /// file, reloads and re-evaluates the shortcuts, and refreshes the combo box; the dialog
        /// hides once no user profile is left.
        /// </summary>
        private void DeleteProfileWindowDelete_Click(Object sender, System.Windows.RoutedEventArgs e)
        {
            DialogMessageBox dialogmessagebox = (DialogMessageBox)GlobalClass.DialogMessageBox;
            dialogmessagebox.ShowMessageBox(MessageType.Confirm, (String)System.Windows.Application.Current.Resources["ml_PanelProfile_ProfileName_DeleteConfirm"], m_DeleteProfileWindow);
            // The answer is read right after ShowMessageBox, so it must be set by the time that
            // call returns.
            if (dialogmessagebox.m_ConfirmResult)
            {
                // Tag holds the full .profile path stored by
                // LoadUserDefineProfileToDeleteComboBox.
                String file = Convert.ToString(((ComboBoxItem)(m_DeleteProfileName.SelectedItem)).Tag);
                try
                {
                    // Any failure from either delete is ignored and the list is rebuilt from
                    // whatever files remain on disk.
                    File.Delete(file);
                    // Drops the last 7 characters, "profile", keeping the dot: "Mine.profile"
                    // becomes "Mine." and then "Mine.xaml".
                    File.Delete(file.Substring(0, file.Length - 7) + "xaml");
                }
                catch (Exception) { }
                // CreateUIProfileShortcutList reads the folders again itself; GetUIValue must
                // follow so buttons, m_CurrentProfileMode and the manual button's Tag match the
                // new list.
                GetProfileList();
                CreateUIProfileShortcutList();
                GetUIValue(null, null);
            }
            // Refilled after both a confirmed and a declined delete, which also resets the
            // selection to the first item.
            LoadUserDefineProfileToDeleteComboBox();
            if (m_DeleteProfileName.Items.Count == 0)
            {
                m_DeleteProfileWindow.Hide();
            }
        }
        /// <summary>
        /// Hides rather than closes so the window stays reusable.
        /// </summary>
        private void DeleteProfileWindowCancel_Click(Object sender, System.Windows.RoutedEventArgs e)
        {
            m_DeleteProfileWindow.Hide();
        }
        #endregion

        //將現在的設定存入使用者自訂的Profile
        #region MenuListButtoon
        private void NewProfileWindowOK_Click(Object sender, System.Windows.RoutedEventArgs e)
        {
            // A name of only spaces is refused with a prompt and the dialog stays open.
            if (m_NewProfileName.Text.Trim() == "")
            {
                DialogMessageBox dialogmessagebox = (DialogMessageBox)GlobalClass.DialogMessageBox;
                dialogmessagebox.ShowMessageBox(MessageType.Prompt, (String)System.Windows.Application.Current.Resources["ml_PanelProfile_ProfileName_Prompt"], m_NewProfileWindow);
                return;
            }
            // Refuses names holding any of / \ : * ? " < > |, which Windows does not allow in file
            // names, because the name becomes the file names of both saved files.
            if (m_NewProfileName.Text.Contains("/") || m_NewProfileName.Text.Contains("\\") || m_NewProfileName.Text.Contains(":") || m_NewProfileName.Text.Contains("*") || m_NewProfileName.Text.Contains("?") || m_NewProfileName.Text.Contains("\"") || m_NewProfileName.Text.Contains("<") || m_NewProfileName.Text.Contains(">") || m_NewProfileName.Text.Contains("|"))
            {
                DialogMessageBox dialogmessagebox = (DialogMessageBox)GlobalClass.DialogMessageBox;
                dialogmessagebox.ShowMessageBox(MessageType.Prompt, (String)System.Windows.Application.Current.Resources["ml_PanelProfile_ProfileName_Invalid"], m_NewProfileWindow);
                return;
            }
            try
            {
                // Builds the new button from the template profile\UserDefine.xaml under the
                // working directory; its first RadioButton gets the description as ToolTip, or the
                // name when the description is empty.
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.Load(@"profile\UserDefine.xaml");
                XmlNodeList xmlnodelist = xmldoc.GetElementsByTagName("RadioButton");
                XmlAttribute xmlattribute_ToolTip = (XmlAttribute)(xmlnodelist[0].Attributes.GetNamedItem("ToolTip"));
                xmlattribute_ToolTip.Value = (m_NewProfileDescription.Text == "" ? m_NewProfileName.Text : m_NewProfileDescription.Text);
                // Writes the live settings as a .profile under the given name; the paired .xaml is
                // then saved into the ALLUSERSPROFILE folder, where GetProfileList finds it by
                // stripping "profile" from the .profile name and adding "xaml".
                GlobalClass.SaveCurrentSettingToProfile(m_NewProfileName.Text + ".profile", "UserDefine");
                xmldoc.Save(System.Environment.GetEnvironmentVariable("ALLUSERSPROFILE") + "\\FaceLift\\Profile\\" + m_NewProfileName.Text + ".xaml");
            }
            catch (Exception msg)
            {
                // Any failure in loading, saving or editing shows its message and leaves the
                // dialog open, and the list is not reloaded.
                DialogMessageBox dialogmessagebox = (DialogMessageBox)GlobalClass.DialogMessageBox;
                dialogmessagebox.ShowMessageBox(MessageType.Error, msg.Message, m_NewProfileWindow);
                return;
            }
            // Reload, rebuild and re-evaluate so the new profile appears and, matching the current
            // settings, is shown checked.
            GetProfileList();
            CreateUIProfileShortcutList();
            GetUIValue(null, null);
            m_NewProfileWindow.Hide();
        }

        /// <summary>
        /// Hides rather than closes so the window stays reusable.
        /// </summary>
        private void NewProfileWindowCancel_Click(Object sender, System.Windows.RoutedEventArgs e)
        {
            m_NewProfileWindow.Hide();
        }
        #endregion

        #region MenuListButtoon
        /// <summary>
        /// Opens the new-profile dialog after two checks: at most five user profiles, and the
        /// current settings must not already match a listed profile.
        /// </summary>
        private void AddProfile_Click(Object sender, System.Windows.RoutedEventArgs e)
        {
            // m_UserDefileProfileCount from 0 to 4 passes; at 5 or more the limit message is
            // shown.
            if (m_UserDefileProfileCount > 4)
            {//UserDefine有五個
                DialogMessageBox dialogmessagebox = (DialogMessageBox)GlobalClass.DialogMessageBox;
                dialogmessagebox.ShowMessageBox(MessageType.Information, (String)System.Windows.Application.Current.Resources["ml_PanelProfile_ProfileNumberLimit"], ((MainWindow)GlobalClass.MainWindow).m_UI);
                return;
            }
            // GetUIValue sets this Tag to null when some profile matched the live settings, so
            // that case refuses to save a duplicate.
            if (m_ProfileManualButton.Tag == null)
            {
                DialogMessageBox dialogmessagebox = (DialogMessageBox)GlobalClass.DialogMessageBox;
                dialogmessagebox.ShowMessageBox(MessageType.Information, (String)System.Windows.Application.Current.Resources["ml_PanelProfile_HasTheSameSettingInProfileList"], ((MainWindow)GlobalClass.MainWindow).m_UI);
                return;
            }
            // Both fields are cleared because the same dialog window is reused for every add.
            m_NewProfileName.Text = "";
            m_NewProfileDescription.Text = "";
            ((Window)GlobalClass.MainWindow.m_UI).ShowInTaskbar = false;
            // Modal, so the main window's taskbar entry is turned off only for as long as the
            // dialog is open.
            m_NewProfileWindow.ShowDialog();
            ((Window)GlobalClass.MainWindow.m_UI).ShowInTaskbar = true;
        }
        #endregion

        #region ProfileDelete
        /// <summary>
        /// Lists only entries with IsUserDefine true: Content shows the file name with its
        /// extension, Tag keeps the full path for deletion, and ToolTip carries the button's
        /// description.
        /// </summary>
        private void LoadUserDefineProfileToDeleteComboBox()
        {
            // Clearing fires SelectionChanged with no selection, which
            // DeleteProfileName_SelectionChanged ignores.
            m_DeleteProfileName.Items.Clear();
            for (Int32 i = 0; i < m_AllProfilesData.Count; ++i)
            {
                ProfileData profiledata = (ProfileData)m_AllProfilesData[i];
                if (profiledata.IsUserDefine)
                {
                    ComboBoxItem deleteprofilename = new ComboBoxItem();
                    deleteprofilename.ToolTip = profiledata.UIButton.ToolTip;
                    deleteprofilename.Content = profiledata.FileName.Name;
                    deleteprofilename.Tag = profiledata.FileName.FullName;
                    m_DeleteProfileName.Items.Add(deleteprofilename);
                }
            }
            // With no user profiles the description is emptied and nothing is selected.
            if (m_DeleteProfileName.Items.Count == 0)
            {
                m_DeleteProfileDescription.Text = "";
                return;
            }
            // Selects the first item; its description is also set directly below.
            m_DeleteProfileName.SelectedIndex = 0;
            m_DeleteProfileDescription.Text = Convert.ToString(((ComboBoxItem)(m_DeleteProfileName.SelectedItem)).ToolTip);
        }
        #endregion

        #region MenuListButtoon
        /// <summary>
        /// Returns at once when no user profile was found; otherwise it fills the combo box before
        /// opening the dialog modally.
        /// </summary>
        private void DeleteProfile_Click(Object sender, System.Windows.RoutedEventArgs e)
        {
            if (m_UserDefileProfileCount == 0)
            {
                return;
            }
            LoadUserDefineProfileToDeleteComboBox();
            ((Window)GlobalClass.MainWindow.m_UI).ShowInTaskbar = false;
            m_DeleteProfileWindow.ShowDialog();
            ((Window)GlobalClass.MainWindow.m_UI).ShowInTaskbar = true;
        }
        #endregion

        #region ButtonLeft
        /// <summary>
        /// Scrolls left by the step stored as text in the view's Tag, parsed with en-US number
        /// format so a value such as "80.5" reads the same under any user locale.
        /// </summary>
        private void ScrolLeft_Click(Object sender, System.Windows.RoutedEventArgs e)
        {
            m_ProfileView.ScrollToHorizontalOffset(m_ProfileView.HorizontalOffset - Convert.ToDouble(m_ProfileView.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat));
        }
        #endregion

        #region ButtonRight
        /// <summary>
        /// Scrolls right by the same Tag step as ScrolLeft_Click.
        /// </summary>
        private void ScrolRight_Click(Object sender, System.Windows.RoutedEventArgs e)
        {
            m_ProfileView.ScrollToHorizontalOffset(m_ProfileView.HorizontalOffset + Convert.ToDouble(m_ProfileView.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat));
        }
        #endregion

        /// <summary>
        /// Decides if a profile can run on the present hardware: every DeviceState under Profile[0]
        /// needs an active endpoint whose JackType text equals its Name and whose flow equals its
        /// DataFlow ("Out" for render, else "In"), and every effect named under it must be on that
        /// endpoint. A profile with no DeviceState passes.
        /// </summary>
        private Boolean IsSupportProfile(XmlNodeList Profile)
        {
            XmlNode DeviceState;
            IEndpointInterface Endpoint = null;
            IAPOInterface APOEffect= null;
            XmlAttribute Name = null;
            XmlAttribute DataFlow = null;
            String sDataFlow = "";
            // Example: a DeviceState named X with DataFlow "Out" and effects A and B passes only
            // if an active render endpoint whose JackType converts to "X" lists effects named A
            // and B.
            for (Int32 j = 0; j < Profile[0].ChildNodes.Count; ++j)
            {
                Boolean IsFindDevice = false;
                DeviceState = Profile[0].ChildNodes[j];
                Name = (XmlAttribute)(DeviceState.Attributes.GetNamedItem("Name"));
                DataFlow = (XmlAttribute)(DeviceState.Attributes.GetNamedItem("DataFlow"));
                // No break after a match, so every active endpoint matching the name and flow must
                // pass the checks below.
                for (Int32 i = 0; i < GlobalClass.EndpointList.Count; ++i) //EndpointList:[Out][In]
                {
                    Endpoint = (IEndpointInterface)GlobalClass.EndpointList[i];
                    sDataFlow = (Endpoint.DevInfo.DataFlow == EDataFlow.eRender ? "Out" : "In");
                    if (
                        Name.Value.Equals(Convert.ToString(Endpoint.DevInfo.JackType)) &&
                        DataFlow.Value.Equals(sDataFlow) &&
                        Endpoint.DevInfo.DeviceState == DEVICESTATE.DEVICE_STATE_ACTIVE
                    )
                    {
                        IsFindDevice = true;

                        //EndpointAPOConfiguration的membercallback函數沒掛上去
                        if (Endpoint.m_APOEffects.Count <= 0)
                        {//真正裝置的特效裝置沒有任何特效裝置可能是問題所在
                            // A matching endpoint with no effects makes the whole profile
                            // unsupported.
                            return false;
                        }

                        //檢查Profile裡面的每一個DeviceState
                        for (Int32 k = 0; k < DeviceState.ChildNodes.Count; ++k)
                        {
                            Boolean IsFindAPO = false;
                            for (Int32 l = 0; l < Endpoint.m_APOEffects.Count; ++l)
                            {
                                APOEffect = (IAPOInterface)Endpoint.m_APOEffects[l];
                                // Only names are compared here; setting values are compared in
                                // CanMatchProfile.
                                if (DeviceState.ChildNodes[k].Attributes.GetNamedItem("Name").Value.Equals(APOEffect.Name))
                                {
                                    IsFindAPO = true;
                                    //CanMatchProfile don't check COPP
                                    break;
                                }
                            }
                            if (!IsFindAPO)
                            {
                                return false;
                            }
                        }
                    }
                }
                // No active endpoint matched this DeviceState, so the profile cannot be applied.
                if (!IsFindDevice)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Decides if the live settings equal a profile, in three passes: each DeviceState's first
        /// matching endpoint must have exactly the listed effects enabled with equal setting
        /// values; endpoints absent from the profile must have no effect enabled; and an empty
        /// profile needs every endpoint to have effects, none enabled.
        /// </summary>
        private Boolean CanMatchProfile(XmlNodeList Profile)
        {
            XmlNode DeviceState;
            IEndpointInterface Endpoint = null;
            IAPOInterface APOEffect = null;
            XmlAttribute Name = null;
            XmlAttribute DataFlow = null;
            String sDataFlow = "";
            String EffectName;
            String EffectValue;
            String EffectUIName;
            String ValueType;
            String ArgsValue;
            String ArgsType;
            Int32 Result = 0;
            Object propvalue = null;
            Type ArgsTypeObject, ValueTypeObject;
            Object[] Args = null;
            Boolean IsFindDevice;
            Boolean IsFindAPO;
            for (Int32 j = 0; j < Profile[0].ChildNodes.Count; ++j)
            {
                DeviceState = Profile[0].ChildNodes[j];
                Name = (XmlAttribute)(DeviceState.Attributes.GetNamedItem("Name"));
                DataFlow = (XmlAttribute)(DeviceState.Attributes.GetNamedItem("DataFlow"));
                // Unlike IsSupportProfile, device state is not checked, and the break at the end
                // of a match means only the first endpoint with this name and flow is compared.
                for (Int32 i = 0; i < GlobalClass.EndpointList.Count; ++i)
                {
                    Endpoint = (IEndpointInterface)GlobalClass.EndpointList[i];
                    sDataFlow = (Endpoint.DevInfo.DataFlow == EDataFlow.eRender ? "Out" : "In");
                    if (
                        Name.Value.Equals(Convert.ToString(Endpoint.DevInfo.JackType)) &&
                        DataFlow.Value.Equals(sDataFlow)
                    )
                    {
                        //EndpointAPOConfiguration的membercallback函數沒掛上去
                        if (Endpoint.m_APOEffects.Count <= 0)
                        {//真正裝置的特效裝置沒有任何特效裝置可能是問題所在
                            return false;
                        }

                        // First check: an effect on the endpoint that the profile does not list
                        // must not be switched on.
                        for (Int32 k = 0; k < Endpoint.m_APOEffects.Count; ++k)
                        {
                            APOEffect = (IAPOInterface)Endpoint.m_APOEffects[k];
                            IsFindAPO = false;
                            for (Int32 l = 0; l < DeviceState.ChildNodes.Count; ++l) //DeviceState.ChildNodes就是所有特效
                            {
                                if (DeviceState.ChildNodes[l].Attributes.GetNamedItem("Name").Value.Equals(APOEffect.Name))
                                {
                                    IsFindAPO = true;
                                    break;
                                }
                            }
                            if (!IsFindAPO && (APOEffect.EnablePropertyName != null))
                            {
                                // Walks Length / 2 rows of the two-column enable table, reading
                                // the name column of each row; any enable property whose value
                                // equals ENABLE_EFFECT means an effect is on that the profile
                                // leaves out.
                                for (Int32 l = 0; l < APOEffect.EnablePropertyName.Length / 2; ++l)
                                {
                                    Result = GlobalClass.GetPropertyValue(Endpoint.DevInfo, APOEffect.EnablePropertyName[l, (Int32)eEnableProperty.ENABLE_PROPERTY_NAME], null, ref propvalue, typeof(UInt32), (UInt32)0);
                                    if (Convert.ToUInt32(propvalue, GlobalClass.NumberFormatBy_enUS.NumberFormat) == (UInt32)(eEnableValue.ENABLE_EFFECT))
                                    {
                                        return false;
                                    }
                                }
                            }
                        }

                        

                        // Second check: for each effect listed in the profile and present on the
                        // endpoint, every stored setting must equal the live value.
                        for (Int32 k = 0; k < DeviceState.ChildNodes.Count; ++k) //一換裝置重新檢查
                        {
                            for (Int32 l = 0; l < Endpoint.m_APOEffects.Count; ++l)
                            {
                                APOEffect = (IAPOInterface)Endpoint.m_APOEffects[l];
                                if (DeviceState.ChildNodes[k].Attributes.GetNamedItem("Name").Value.Equals(APOEffect.Name))
                                {
                                    XmlDocument effect = new XmlDocument();
                                    try
                                    {
                                        // The effect node is reparsed alone so its ApoEffect
                                        // element and children can be read on their own;
                                        // unreadable XML counts as no match.
                                        effect.LoadXml(DeviceState.ChildNodes[k].OuterXml);
                                    }
                                    catch (Exception)
                                    {
                                        return false;
                                    }
                                    XmlNodeList ApoEffect = effect.GetElementsByTagName("ApoEffect");
                                    for (Int32 w = 0; w < ApoEffect[0].ChildNodes.Count; ++w)
                                    {
                                        // Every setting node must carry Name, Value, UIName,
                                        // ValueType, Args and ArgsType attributes.
                                        EffectName = ApoEffect[0].ChildNodes[w].Attributes.GetNamedItem("Name").Value;
                                        EffectValue = ApoEffect[0].ChildNodes[w].Attributes.GetNamedItem("Value").Value;
                                        EffectUIName = ApoEffect[0].ChildNodes[w].Attributes.GetNamedItem("UIName").Value;
                                        ValueType = ApoEffect[0].ChildNodes[w].Attributes.GetNamedItem("ValueType").Value;
                                        ArgsValue = ApoEffect[0].ChildNodes[w].Attributes.GetNamedItem("Args").Value;
                                        ArgsType = ApoEffect[0].ChildNodes[w].Attributes.GetNamedItem("ArgsType").Value;

                                        //AA效果會檢查主從開關和音量 AA是存在的 如果該裝置不支援AA還挖AA值會出事
                                        if (
                                            EffectName.Equals("VolumeControl") ||
                                            EffectName.Equals("MuteControl") ||
                                            EffectName.Equals("AAVolumeControl") ||
                                            EffectName.Equals("AAMuteControl")
                                        )
                                        {
                                            // Volume and mute settings never decide a match, so a
                                            // profile still matches after volume or mute changes.
                                            continue;
                                        }
                                        else if (EffectName.Equals(""))
                                        {
                                            // A setting with an empty name has nothing to read and
                                            // is skipped.
                                            continue;
                                        }
                                        //有的設備沒有COPP時也會有這段code
                                        ArgsTypeObject = Type.GetType(ArgsType);//回傳為Type的Object
                                        // ValueType and ArgsType are .NET type names resolved
                                        // through Type.GetType, such as "System.Int32".
                                        ValueTypeObject = Type.GetType(ValueType);//回傳為Type的Object
                                        // An empty Args string means the property is read without
                                        // arguments; otherwise it becomes one argument of
                                        // ArgsType.
                                        Args = ArgsValue.Equals("")?null:new Object[] { Convert.ChangeType(ArgsValue, ArgsTypeObject, GlobalClass.NumberFormatBy_enUS.NumberFormat) };
                                        Result = GlobalClass.GetPropertyValue(Endpoint.DevInfo, EffectName, Args, ref propvalue, ValueTypeObject);
                                        // Both sides are converted to the same type before Equals:
                                        // ValueType "System.Int32", stored Value "5" and a live
                                        // value of 5 both become Int32 5 and match, while "5"
                                        // against 6 fails.
                                        if (Result == 0)
                                        {
                                            if (!Convert.ChangeType(EffectValue, ValueTypeObject, GlobalClass.NumberFormatBy_enUS.NumberFormat).Equals(Convert.ChangeType(propvalue, ValueTypeObject, GlobalClass.NumberFormatBy_enUS.NumberFormat)))
                                            {
                                                return false;
                                            }
                                        }
                                        else
                                        {//之所以可能Get不到是因為該裝置沒有COPP/我目前的程式是先找從
                                            // A setting that cannot be read from the device counts
                                            // as a mismatch.
                                            return false;
                                        }
                                    }
                                    // The matching effect was found and checked, so the search for
                                    // this profile effect ends.
                                    break;
                                }
                            }
                        }
                        // Stops after the first endpoint matching this DeviceState.
                        break;
                    }
                }
            }
            //檢查設定值跟剛剛好相反的情況
            for (Int32 i = 0; i < GlobalClass.EndpointList.Count; ++i)
            {
                // Third check: an endpoint that the profile does not name at all must have every
                // effect switched off.
                IsFindDevice = false;
                Endpoint = (IEndpointInterface)GlobalClass.EndpointList[i];
                sDataFlow = (Endpoint.DevInfo.DataFlow == EDataFlow.eRender ? "Out" : "In");
                for (Int32 l = 0; l < Profile[0].ChildNodes.Count; ++l) //l是profile.j是devicestate
                {
                    DeviceState = Profile[0].ChildNodes[l];
                    Name = (XmlAttribute)(DeviceState.Attributes.GetNamedItem("Name"));
                    DataFlow = (XmlAttribute)(DeviceState.Attributes.GetNamedItem("DataFlow"));
                    if (
                        Name.Value.Equals(Convert.ToString(Endpoint.DevInfo.JackType)) &&
                        DataFlow.Value.Equals(sDataFlow)
                    )
                    {
                        IsFindDevice = true;
                        break;
                    }
                }

                if (!IsFindDevice)
                {//如果profile裡面沒有這個裝置要檢查這個裝置支援的特效的EnableProperty是不是1, 是1就不能一樣
                    for (Int32 k = 0; k < Endpoint.m_APOEffects.Count; ++k)
                    {
                        APOEffect = (IAPOInterface)Endpoint.m_APOEffects[k];
                        IsFindAPO = false;

                        if (APOEffect.EnablePropertyName != null)
                        {
                            for (Int32 l = 0; l < APOEffect.EnablePropertyName.Length / 2; ++l)
                            {
                                Result = GlobalClass.GetPropertyValue(Endpoint.DevInfo, APOEffect.EnablePropertyName[l, (Int32)eEnableProperty.ENABLE_PROPERTY_NAME], null, ref propvalue, typeof(UInt32), (UInt32)0);
                                if (Convert.ToUInt32(propvalue, GlobalClass.NumberFormatBy_enUS.NumberFormat) == (UInt32)(eEnableValue.ENABLE_EFFECT))
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
            //檢查空白設定檔的情況，如果用推從法那萬一推出來的裝置或特效是0就可以成功表示符合空白profile了
            if (Profile[0].ChildNodes.Count == 0)
            {
                for (Int32 j = 0; j < GlobalClass.EndpointList.Count; ++j)
                {
                    Endpoint = (IEndpointInterface)GlobalClass.EndpointList[j];
                    if (Endpoint.m_APOEffects.Count <= 0)//endpointdevice上一場時會推到實體裝置0個
                    {//真正裝置的特效裝置沒有任何特效裝置可能是問題所在
                        return false;
                    }
                    for (Int32 k = 0; k < Endpoint.m_APOEffects.Count; ++k)
                    {
                        APOEffect = (IAPOInterface)Endpoint.m_APOEffects[k];
                        if (APOEffect.EnablePropertyName != null)
                        {
                            for (Int32 l = 0; l < APOEffect.EnablePropertyName.Length / 2; ++l)
                            {
                                Result = GlobalClass.GetPropertyValue(Endpoint.DevInfo, APOEffect.EnablePropertyName[l, (Int32)eEnableProperty.ENABLE_PROPERTY_NAME], null, ref propvalue, typeof(UInt32), (UInt32)0);
                                if (Convert.ToUInt32(propvalue, GlobalClass.NumberFormatBy_enUS.NumberFormat) == (UInt32)(eEnableValue.ENABLE_EFFECT))
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
            // Passing every check means the live settings equal this profile.
            return true;
        }
        /// <summary>
        /// Writes UInt32.MinValue, 0, to every enable property of every effect on every endpoint,
        /// using the same two-column table walk as CanMatchProfile, so nothing stays on when a
        /// profile is applied.
        /// </summary>
        public void DisableAllEffect()
        {
            for (Int32 i = 0; i < GlobalClass.EndpointList.Count; ++i)
            {
                IEndpointInterface Endpoint = (IEndpointInterface)GlobalClass.EndpointList[i];
                for (Int32 k = 0; k < Endpoint.m_APOEffects.Count; ++k)
                {
                    IAPOInterface APOEffect = (IAPOInterface)Endpoint.m_APOEffects[k];
                    if (APOEffect.EnablePropertyName != null)
                    {
                        for (Int32 l = 0; l < APOEffect.EnablePropertyName.Length / 2; ++l)
                        {
                            GlobalClass.SetPropertyValue(Endpoint.DevInfo, APOEffect.EnablePropertyName[l, (Int32)eEnableProperty.ENABLE_PROPERTY_NAME], UInt32.MinValue);
                        }
                    }
                }
            }
        }
        #region SwitchProfile
        /// <summary>
        /// Applies the clicked profile unless it is already the current one; the button's Tag holds
        /// its index in m_AllProfilesData, set by GetProfileList.
        /// </summary>
        private void ProfileButton_Click(Object sender, System.Windows.RoutedEventArgs e)
        {
            RadioButton button = (RadioButton)sender;
            if (m_CurrentProfileMode == Convert.ToInt32(button.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat))
            {
                return;
            }
            // Effects are switched off first so that only what the profile lists is enabled once
            // it loads.
            DisableAllEffect();
            // The load is queued on the dispatcher with null and the profile's Profile node list
            // as its two arguments; m_CurrentProfileMode is updated later by GetUIValue, not here.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, GlobalClass.LoadProfileValue, null, ((ProfileData)m_AllProfilesData[Convert.ToInt32(button.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat)]).ProfileSourceData);
        }
        #endregion

        //切換Profile面版的動畫
        #region AnimationProfilePanel
        public void ShowProfilePanel()
        {
            // Made visible before the fade in so the opacity animation can be seen.
            m_UI.Visibility = Visibility.Visible;
            String ProcessorArchitecture = System.Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE").ToLowerInvariant();
            // On OS version 5.1 or later with major version 5 and an amd64 processor, opacity is
            // set at once; every other system fades in with the shared clock.
            if ((Environment.OSVersion.Version.Major == 5 && Environment.OSVersion.Version.Minor >= 1) && ProcessorArchitecture.Equals("amd64"))
            {
                m_UI.Opacity = 1;
            }
            else
            {
                // Reapplying the same clock and calling Begin restarts the fade from the panel's
                // current opacity.
                m_UI.ApplyAnimationClock(Control.OpacityProperty, m_ShowOpacityAnimationClock);
                m_ShowOpacityAnimationClock.Controller.Begin();
            }
        }
        /// <summary>
        /// Nothing has to happen once the fade in ends.
        /// </summary>
        public void ShowProfilePanelCompleted(Object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Visibility is set to Hidden only if the main window's panel switch button is unchecked
        /// when the fade out ends, so a panel switched back on during the fade stays visible.
        /// </summary>
        public void HideProfilePanelCompleted(Object sender, EventArgs e)
        {
            if (((MainWindow)GlobalClass.MainWindow).m_PanelSwitchButton.IsChecked == false)
            {
                m_UI.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Same OS and processor test as ShowProfilePanel: there the panel is hidden at once;
        /// elsewhere it fades out and HideProfilePanelCompleted hides it.
        /// </summary>
        public void HideProfilePanel()
        {
            String ProcessorArchitecture = System.Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE").ToLowerInvariant();
            if ((Environment.OSVersion.Version.Major == 5 && Environment.OSVersion.Version.Minor >= 1) && ProcessorArchitecture.Equals("amd64"))
            {
                m_UI.Opacity = 0;
                m_UI.Visibility = Visibility.Hidden;
            }
            else
            {
                m_UI.ApplyAnimationClock(Control.OpacityProperty, m_HideOpacityAnimationClock);
                m_HideOpacityAnimationClock.Controller.Begin();
            }
        }
        #endregion

        /// <summary>
        /// Rebuilds the shortcut row from disk: reloads every profile, gives each button a
        /// fixed-width column in order, and puts the manual button in one extra column at the end.
        /// </summary>
        public void CreateUIProfileShortcutList()
        {
            m_ProfileList.Children.Clear();
            m_ProfileList.ColumnDefinitions.Clear();
            // Column width comes from the grid's Tag, parsed with en-US number format.
            Double ShortcutWidth = Convert.ToDouble(m_ProfileList.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            GetProfileList();
            // One extra column for the manual button: a Tag of "90" with 4 profiles gives 90 × 5 =
            // 450, and the manual button lands in column 4.
            m_ProfileList.Width = ShortcutWidth * (m_AllProfilesData.Count + 1);
            ColumnDefinition column;
            Int32 i;
            for (i = 0; i < m_AllProfilesData.Count; ++i)
            {
                column = new ColumnDefinition();
                ProfileData ProfileSiteUI = (ProfileData)m_AllProfilesData[i];
                column.Width = new System.Windows.GridLength(ShortcutWidth);
                m_ProfileList.ColumnDefinitions.Add(column);
                Grid.SetColumn(ProfileSiteUI.UIButton, i);
                m_ProfileList.Children.Add(ProfileSiteUI.UIButton);
                // Removing the handler before adding it keeps a button from running
                // ProfileButton_Click twice if it is laid out again.
                ProfileSiteUI.UIButton.Click -= new System.Windows.RoutedEventHandler(this.ProfileButton_Click);
                ProfileSiteUI.UIButton.Click += new System.Windows.RoutedEventHandler(this.ProfileButton_Click);
            }
            column = new ColumnDefinition();
            column.Width = new System.Windows.GridLength(ShortcutWidth);
            m_ProfileList.ColumnDefinitions.Add(column);
            // After the loop i equals the profile count, the column just added.
            Grid.SetColumn(m_ProfileManualButton, i);
            m_ProfileList.Children.Add(m_ProfileManualButton);
            
        }
        #region GetUIValue
        /// <summary>
        /// Enables each button only when IsSupportProfile allows it and, for enabled ones, sets
        /// IsChecked from CanMatchProfile; then records the matched index and flags the manual
        /// button. Both arguments are unused.
        /// </summary>
        public override void GetUIValue(Object arg1, Object arg2)
        {
            Boolean HaveProfile = false;

            for (Int32 i = 0; i < m_AllProfilesData.Count; ++i)
            {
                ProfileData ProfileSiteUI = (ProfileData)m_AllProfilesData[i];
                ProfileSiteUI.UIButton.IsEnabled = IsSupportProfile(ProfileSiteUI.ProfileSourceData);
                // A disabled button keeps whatever IsChecked it had; CanMatchProfile is not run
                // for it.
                if (ProfileSiteUI.UIButton.IsEnabled)
                {
                    ProfileSiteUI.UIButton.IsChecked = CanMatchProfile(ProfileSiteUI.ProfileSourceData);
                }
                if (
                    (ProfileSiteUI.UIButton.IsChecked != null) &&
                    (Boolean)(ProfileSiteUI.UIButton.IsChecked)
                )
                {
                    HaveProfile = true;
                    // If several profiles match, the last one in the list becomes the current
                    // mode.
                    m_CurrentProfileMode = i;
                }
            }
            if (!HaveProfile)
            {
                // No profile matches, so a Tag of "1" lets AddProfile_Click save the current
                // settings as a new profile.
                m_ProfileManualButton.Tag = "1";
                m_CurrentProfileMode = -1;
            }
            else
            {
                // A null Tag makes AddProfile_Click refuse, because the settings already equal a
                // listed profile.
                m_ProfileManualButton.Tag = null;
            }
        }
        #endregion

        //獲得所有設定檔
        #region GetAllProfile
        public Int32 GetProfileList()
        {
            // Returns 0 on success; 1 to 4 are returned only if a folder object or its file array
            // comes back null.
            m_AllProfilesData.Clear();
            //首先取得所有可用的的Profile
            DirectoryInfo RootDir = null;
            FileInfo[] xasFi = null;

            //制定root目錄
            String ModulePath = System.IO.Directory.GetCurrentDirectory() + "\\profile\\default";                                         //讀取路徑
            // Built-in profiles are looked up under the current working directory, not the
            // program's folder.
            RootDir = new DirectoryInfo(ModulePath);  //制定root目錄
            if (RootDir == null)
                return 1;//root不存在

            //尋找目錄下的所有profile檔
            xasFi = RootDir.GetFiles("*.profile");
            if (xasFi == null)
                return 2;//profile檔查詢失敗

            //加入到清單,並將是否為使用者自訂Profile依檔名記錄到List
            for (Int32 i = 0; i < xasFi.Length; ++i)
            {
                // A file that fails to load or lacks its .xaml partner is skipped without a
                // message and takes no index.
                try
                {
                    ProfileData profiledata = new ProfileData();
                    XmlDocument xmldoc = new XmlDocument();
                    xmldoc.Load(xasFi[i].FullName);
                    profiledata.FileName = xasFi[i];
                    profiledata.IsUserDefine = false;
                    profiledata.ProfileSourceData = xmldoc.GetElementsByTagName("Profile");
                    // The .xaml partner name is the lowercased .profile name with the last 7
                    // characters, "profile", replaced: "Rock.profile" gives "rock." and then
                    // "rock.xaml".
                    profiledata.UIButton = (RadioButton)ISkinUIElement.LoadUIFromXAML(xasFi[i].DirectoryName + "\\" + (xasFi[i].Name).ToLower().Substring(0, xasFi[i].Name.Length - 7) + "xaml");
                    m_AllProfilesData.Add(profiledata);
                    // Count - 1 after Add is this entry's index; the struct in the list holds the
                    // same RadioButton reference, so the Tag set here is seen through both copies.
                    profiledata.UIButton.Tag = m_AllProfilesData.Count - 1;
                }
                catch (Exception) { }
            }

            //搜尋使用者自訂Profile
            m_UserDefileProfileCount = 0;
            // User profiles come from the ALLUSERSPROFILE folder that EventHandlerMapping creates;
            // it is created again here if missing.
            String ProfileDataPath = System.Environment.GetEnvironmentVariable("ALLUSERSPROFILE") + "\\FaceLift\\Profile";//自製Profile路徑
            RootDir = null;//重新制定root目錄
            RootDir = new DirectoryInfo(ProfileDataPath);  //制定root目
            if(RootDir != null)
            {
                if (!RootDir.Exists)
                {
                    RootDir.Create();
                }
            }
            else
            {
                return 3;
            }

            xasFi = RootDir.GetFiles("*.profile");//尋找目錄下的所有profile檔
            if (xasFi == null)
                return 4;//profile檔查詢失敗
            
            //加入到清單,並將是否為使用者自訂Profile依檔名記錄到List
            for (Int32 i = 0; i < xasFi.Length; ++i)
            {
                try
                {
                    ProfileData profiledata = new ProfileData();
                    XmlDocument xmldoc = new XmlDocument();
                    xmldoc.Load(xasFi[i].FullName);
                    profiledata.FileName = xasFi[i];
                    profiledata.IsUserDefine = true;
                    profiledata.ProfileSourceData = xmldoc.GetElementsByTagName("Profile");
                    // Same .xaml naming as for built-in profiles, which matches the name
                    // NewProfileWindowOK_Click saves under.
                    profiledata.UIButton = (RadioButton)ISkinUIElement.LoadUIFromXAML(xasFi[i].DirectoryName + "\\" + (xasFi[i].Name).ToLower().Substring(0, xasFi[i].Name.Length - 7) + "xaml");
                    m_AllProfilesData.Add(profiledata);
                    profiledata.UIButton.Tag = m_AllProfilesData.Count - 1;
                    // Counted only after a profile loaded successfully, so AddProfile_Click and
                    // DeleteProfile_Click see only usable user profiles.
                    ++m_UserDefileProfileCount;
                }
                catch (Exception) { }
            }

            return 0;
        }
        #endregion

        #region MakeUpUnloadUI
        /// <summary>
        /// Undoes EventHandlerMapping when m_UI unloads: each handler is removed with an equal
        /// delegate, control and animation references are dropped, and MakeUp is queued on the
        /// dispatcher once this handler returns.
        /// </summary>
        public override void UnloadUI(Object sender, RoutedEventArgs e)
        {
            m_ScrolLeft.Click -= new System.Windows.RoutedEventHandler(ScrolLeft_Click);
            m_ScrolRight.Click -= new System.Windows.RoutedEventHandler(ScrolRight_Click);
            m_AddProfile.Click -= new System.Windows.RoutedEventHandler(AddProfile_Click);
            m_DeleteProfile.Click -= new System.Windows.RoutedEventHandler(DeleteProfile_Click);
            m_NewProfileWindowOK.Click -= new System.Windows.RoutedEventHandler(NewProfileWindowOK_Click);
            m_NewProfileWindowCancel.Click -= new System.Windows.RoutedEventHandler(NewProfileWindowCancel_Click);
            m_DeleteProfileWindowDelete.Click -= new System.Windows.RoutedEventHandler(DeleteProfileWindowDelete_Click);
            m_DeleteProfileWindowCancel.Click -= new System.Windows.RoutedEventHandler(DeleteProfileWindowCancel_Click);
            m_NewProfileWindow.MouseLeftButtonDown -= new MouseButtonEventHandler(NewProfileWindow_MouseLeftButtonDown);
            m_NewProfileWindow.Closing -= new System.ComponentModel.CancelEventHandler(NewProfileWindow_Closing);
            m_DeleteProfileWindow.MouseLeftButtonDown -= new MouseButtonEventHandler(DeleteProfileWindow_MouseLeftButtonDown);
            m_DeleteProfileWindow.Closing -= new System.ComponentModel.CancelEventHandler(DeleteProfileWindow_Closing);
            m_ProfileView.ScrollChanged -= new ScrollChangedEventHandler(ProfileView_ScrollChanged);
            m_DeleteProfileName.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(DeleteProfileName_SelectionChanged);
            // Dropping the references lets the unloaded controls be released; no handler here may
            // run after this point.
            m_ScrolLeft = null;
            m_ScrolRight = null;
            m_ProfileView = null;
            m_ProfileManualButton = null;
            m_AddProfile = null;
            m_DeleteProfile = null;
            m_NewProfileWindow = null;
            m_NewProfileName = null;
            m_NewProfileDescription = null;
            m_NewProfileWindowOK = null;
            m_NewProfileWindowCancel = null;
            m_ProfileList = null;
            m_DeleteProfileWindow = null;
            m_DeleteProfileName = null;
            m_DeleteProfileWindowDelete = null;
            m_DeleteProfileWindowCancel = null;
            m_DeleteProfileDescription = null;
            m_UI.Unloaded -= new RoutedEventHandler(UnloadUI);
            //-----------------------------------------註銷其他Resource-----------------------------------------
            m_ShowOpacityAnimationClock.Completed -= new EventHandler(ShowProfilePanelCompleted);
            m_HideOpacityAnimationClock.Completed -= new EventHandler(HideProfilePanelCompleted);
            m_ShowOpacityAnimation = null;
            m_HideOpacityAnimation = null;
            m_ShowOpacityAnimationClock = null;
            m_HideOpacityAnimationClock = null;
            m_UI = null;
            // MakeUp is queued at Normal priority and runs after m_UI has been set to null.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new pBuildUI(MakeUp));
        }
        #endregion
        #region OverrideSave&Load
        /// <summary>
        /// Contributes nothing to saved XML; profile contents are written by
        /// GlobalClass.SaveCurrentSettingToProfile.
        /// </summary>
        public override string GenerateXMLPropertyString() { return ""; }
        public override string GenerateXMLUIFunctionString() { return ""; }
        /// <summary>
        /// Accepts any input and reports success, since this panel holds no settings of its own.
        /// </summary>
        public override int SetPropertyValue(String propertyValue) { return 0; }
        #endregion
        /// <summary>
        /// Returns 0 without rebuilding; the shortcut row is rebuilt through
        /// CreateUIProfileShortcutList instead.
        /// </summary>
        public override int ReloadUI() { return 0; }
    }
}

/*
 * Wraps a WPF window that shows an encryption prompt as a modal dialog owned by the main window.
 * EventHandlerMapping must run first: it finds the exit button and the disable checkbox in the
 * loaded UI by name and attaches the click, drag, closing and unload handlers. ShowENCPromptWindow
 * then opens the dialog at most once per instance, and only while the checkbox is unchecked.
 * Closing the window hides it instead, unless a global shutdown is underway or m_CanClose is set.
 * Unloading detaches every handler that EventHandlerMapping attached, clears the references and
 * queues MakeUp on the dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;



namespace APO_CPL
{
    public class DialogENCPromptMsg:ISkinUIElement
    {
        private System.Windows.Controls.Button m_BtnExit;
        public System.Windows.Controls.CheckBox m_BtnDisableENCPromptMsg;
        /// <summary>
        /// Set the first time the dialog is shown and never cleared here, so later calls to
        /// ShowENCPromptWindow do nothing.
        /// </summary>
        private bool m_IsShown;
        public DialogENCPromptMsg()
            : base()
        {
            m_UIFileName = "Dialog_ENCPromptMsg.xaml";
            Name = "ENCPromptMsg Dialog";
            m_IsShown = false;
        }
        public override void EffectSync(int ComponentType, int EventId)
        {
           
        }
        private void Window_MouseLeftButtonDown(object sender , MouseButtonEventArgs e)
        {
            try
            {
                // Any exception, such as a Source that is not a FrameworkElement or DragMove
                // failing, is swallowed by the empty catch.
                FrameworkElement fe = (FrameworkElement)e.Source;
                // if the left press on the Window, move it
                if (fe is Window && fe.Name == "DialogENCPromptMsg" ||
                    fe is Image && fe.Name == "ENCPromptTitleBar" ||
                    fe is TextBlock && fe.Name == "DialogWelcomeMsgBar_Text")
                {
                    Window wd = (Window)m_UI;
                    wd.DragMove();
                }
            }
            catch (Exception)
            {
            }
        }
        public override void GetUIValue(object arg1, object arg2)
        {
         
        }
        public override bool IsSupported(DEVICEINFO DevInfo)
        {
            return true;
        }
        public override string GenerateXMLPropertyString()
        {
            return "";
        }
        public override string GenerateXMLUIFunctionString()
        {
            return "";
        }
        public override void UnloadUI(object sender, RoutedEventArgs e)
        {
            ((Window)m_UI).MouseLeftButtonDown -= new MouseButtonEventHandler(Window_MouseLeftButtonDown);
            m_BtnDisableENCPromptMsg.Click -= new RoutedEventHandler(m_BtnDisableENCPromptMsg_Click);
            m_BtnExit.Click -= new RoutedEventHandler(BtnExit_Click);
            m_UI.Loaded -= new RoutedEventHandler(GetUIValue);
            m_BtnExit = null;
            m_BtnDisableENCPromptMsg = null;

            ((Window)m_UI).Closing -= new System.ComponentModel.CancelEventHandler(DialogENCPromptMsgWindow_Closing);
            m_UI.Unloaded -= new RoutedEventHandler(UnloadUI);
            m_UI = null;
            // m_UI is already null when this queued call runs, because it is dispatched
            // asynchronously.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new pBuildUI(MakeUp));
        }
        public override int SetPropertyValue(string propertyValue)
        {
            return 0;
        }
        public override int EventHandlerMapping()
        {
            // These casts and the handler hookups that follow throw if either named element is
            // missing from the loaded XAML.
            m_BtnExit = (System.Windows.Controls.Button)m_UI.FindName("BtnExit");
            m_BtnDisableENCPromptMsg = (System.Windows.Controls.CheckBox)m_UI.FindName("BtnDisableENCPromptMsg");
            m_BtnExit.Click += new RoutedEventHandler(BtnExit_Click);
            m_UI.MouseLeftButtonDown += new MouseButtonEventHandler(Window_MouseLeftButtonDown);
            m_BtnDisableENCPromptMsg.Click += new RoutedEventHandler(m_BtnDisableENCPromptMsg_Click);
            ((Window)m_UI).Closing += new System.ComponentModel.CancelEventHandler(DialogENCPromptMsgWindow_Closing);
            m_UI.Unloaded += new RoutedEventHandler(UnloadUI);
            return 0;
        }
        public void DialogENCPromptMsgWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The window is kept alive for reuse, so a user close becomes a hide unless the
            // application is shutting down or closing has been allowed.
            if (!(GlobalClass.IsShutdown || m_CanClose))
            {
                e.Cancel = true;
                // Hide is deferred to the dispatcher so that it runs after the Closing event has
                // finished and been cancelled.
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new pDispatchThread(DialogENCPromptMsgWindow_Hide));
            }
        }
        public void DialogENCPromptMsgWindow_Hide()
        {
            ((Window)m_UI).Hide();
        }
        public override int ReloadUI()
        {
           
            return 0;
        }
        public void ShowENCPromptWindow()
        {
            if (!m_IsShown)
            {
                // IsChecked is a nullable bool, so an indeterminate (null) checkbox also
                // suppresses the dialog.
                if (m_BtnDisableENCPromptMsg.IsChecked == false)
                {
                    // The flag is set before ShowDialog, which blocks until the dialog ends.
                    m_IsShown = true;
                    ((Window)m_UI).Owner = (Window)((MainWindow)GlobalClass.MainWindow).m_UI;
                    ((Window)m_UI).ShowInTaskbar = false;
                    ((Window)m_UI).ShowDialog();
                }
            }
        }
        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            ((Window)m_UI).Hide();
        }
        private void m_BtnDisableENCPromptMsg_Click(object sender, RoutedEventArgs e)
        {
            // Asks the app-settings dialog to re-read its UI values and regenerate its property
            // string whenever the checkbox is toggled.
            DialogAppSetting app =  (DialogAppSetting)GlobalClass.DialogAppSetting;
            app.GetUIValue(null, null);
            app.GenerateXMLPropertyString();
        }
    }
}

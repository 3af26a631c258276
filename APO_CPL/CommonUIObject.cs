/*
 * Builds skinnable WPF windows and panels from XAML files and wires their named controls to code.
 * Each subclass of ISkinUIElement names a XAML file. MakeUp loads that file from the skin folder,
 * merges a language resource dictionary (falling back to en-US), and then calls the subclass's
 * EventHandlerMapping to look up controls by name and attach handlers. When the loaded tree fires
 * Unloaded, the subclass's UnloadUI detaches those handlers, drops its control references and
 * queues MakeUp on the dispatcher, so a fresh tree is ready for the next display. Static helpers
 * clone an element through a XAML round-trip, size buttons to their text, and strip an element
 * tree apart.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Windows.Markup;
using System.Windows.Input;
using System.IO;
using System.Globalization;

namespace APO_CPL
{
    public abstract class ISkinUIElement
    {
        public String Name;
        /// <summary>
        /// Root element built by MakeUp; subclasses look up their controls on it, and it is null
        /// between UnloadUI and the queued MakeUp.
        /// </summary>
        public FrameworkElement m_UI;
        /// <summary>
        /// File name only; MakeUp, LangStringMapping and LoadUIFromXAML prefix it with the skin
        /// folder or a language folder.
        /// </summary>
        public string m_UIFileName;
        /// <summary>
        /// Read by DialogMessageBox.MessageBox_Closing: while false, a close request is cancelled
        /// and the window is hidden instead.
        /// </summary>
        public bool m_CanClose;
        public ProfileProperty[] ProfilePropertyList;
        public ConfLibProperty[] ConfLibPropertyList;
        /// <summary>
        /// Describes one configurable property: its key, display label, value type and default,
        /// plus an argument string and its type; the optional constructor parameters give a null
        /// default, empty args and null arg type.
        /// </summary>
        public struct ProfilePropertySet
        {
            public String Name;
            public String UIName;
            public Type ValueType;
            public Object DefaultValue;
            public String Args;
            public Type ArgType;

            public ProfilePropertySet(String name, String uiname, Type valuetype, Object defaultvalue = null, String args = "", Type argtype = null)
            {
                this.Name = name;
                this.UIName = uiname;
                this.ValueType = valuetype;
                this.DefaultValue = defaultvalue;
                this.Args = args;
                this.ArgType = argtype;
            }
        }
        public Dictionary<int, ProfilePropertySet> m_PropertySet;

        /// <summary>
        /// Called by MakeUp once m_UI is loaded; the subclass finds its named controls and attaches
        /// handlers, and any nonzero return makes MakeUp return 3.
        /// </summary>
        public abstract int EventHandlerMapping();
        public abstract void GetUIValue(Object arg1, Object arg2);
        /// <summary>
        /// Has the RoutedEventHandler shape so subclasses can attach it directly to m_UI.Unloaded.
        /// </summary>
        public abstract void UnloadUI(object sender, RoutedEventArgs e);
        public abstract int SetPropertyValue(String propertyValue);
        public abstract String GenerateXMLPropertyString();
        public abstract String GenerateXMLUIFunctionString();
        public abstract int ReloadUI();
        public abstract void EffectSync(int ComponentType, int EventId);

        public abstract Boolean IsSupported(DEVICEINFO DevInfo);

        /// <summary>
        /// Finds the dictionary by trying the current language folder first, then the en-US folder
        /// under the language base path. For example, with m_UIFileName "Dialog_MessageBox.xaml"
        /// the fallback is LanguageBasePath\en-US\Dialog_MessageBox.xaml. The result is 0 whether
        /// or not either load succeeds.
        /// </summary>
        public int LangStringMapping()
        {
            ResourceDictionary ApoRes = null;

            // LoadUIFromXAML already returns null on read or parse errors; this catch also covers
            // a file whose root is not a ResourceDictionary, which makes the cast throw.
            try
            {
                ApoRes = (ResourceDictionary)LoadUIFromXAML(GlobalClass.LanguagePath + m_UIFileName); //Check if language-specific xaml present
            }
            catch (Exception)
            {
            }
            if (ApoRes == null) //language-specific xaml missing or failed
            {
                ApoRes = (ResourceDictionary)LoadUIFromXAML(GlobalClass.LanguageBasePath + "\\en-US\\" + m_UIFileName); //Replace by using the en-US version
            }
            
            if(ApoRes != null) //Check if load XAML failed
            {
                // Each call appends another merged dictionary to the application resources, and
                // with merged dictionaries the one added last wins a key lookup.
                Application.Current.Resources.MergedDictionaries.Add(ApoRes);
            }

            return 0;
        }

        // Serialization
        public static Object CloneUIObject(Object o)
        {
            Object result = null;

            if (o is FrameworkElement)
            {
                try
                {
                    string serializedUI = XamlWriter.Save(o);
                    result = XamlReader.Parse(serializedUI);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex.Message);
                }
            }

            return result;
        }

        /// <summary>
        /// Walks panels, decorators and content controls depth first and gives every TextBlock an
        /// explicit size equal to its measured text. A button whose logical child is the element
        /// being visited is then resized to match. A null element matches none of the type checks
        /// and is ignored.
        /// </summary>
        public static void MeasureTitleButtonSize(UIElement UIComponent)
        {
            if (UIComponent is Panel)
            {
                for (int i = ((Panel)UIComponent).Children.Count - 1; i > -1; i--)
                {
                    UIElement Child = ((Panel)UIComponent).Children[i];
                    MeasureTitleButtonSize(Child);
                }
            }

            if (UIComponent is Decorator)
            {
                MeasureTitleButtonSize(((Decorator)UIComponent).Child);
            }

            if (UIComponent is ContentControl)
            {
                if (((ContentControl)UIComponent).Content is UIElement)
                {
                    MeasureTitleButtonSize((UIElement)((ContentControl)UIComponent).Content);
                }
            }

            if (UIComponent is TextBlock)
            {
                TextBlock Block = (TextBlock)UIComponent;
                // Text is measured with the app's selected language culture and the block's own
                // font settings, so a translated caption gets its own width.
                FormattedText ft = new FormattedText(Block.Text, CultureInfo.GetCultureInfo(GlobalClass.Language), 
                    FlowDirection.LeftToRight, new Typeface(Block.FontFamily, Block.FontStyle, Block.FontWeight, 
                    Block.FontStretch), Block.FontSize, Block.Foreground);
                Block.Width = ft.Width;
                Block.Height = ft.Height;
            }

            // This check runs after the TextBlock sizing above, so a button around a TextBlock
            // takes the width just set. For any other child, the recursion has already resized the
            // text inside it, so the infinite-size Measure reflects the new text.
            if (UIComponent is FrameworkElement && ((FrameworkElement)UIComponent).Parent is Button)
            {
                if (UIComponent is TextBlock)
                {
                    ((FrameworkElement)((FrameworkElement)UIComponent).Parent).Width = ((FrameworkElement)UIComponent).Width;
                    ((FrameworkElement)((FrameworkElement)UIComponent).Parent).Height = ((FrameworkElement)UIComponent).Height;
                    return;
                }
                else
                {
                    UIComponent.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                    ((FrameworkElement)((FrameworkElement)UIComponent).Parent).Width = ((FrameworkElement)UIComponent).DesiredSize.Width;
                    ((FrameworkElement)((FrameworkElement)UIComponent).Parent).Height = ((FrameworkElement)UIComponent).DesiredSize.Height;
                }
            }
        }

        /// <summary>
        /// Detaches a tree depth first: every descendant is stripped before it is removed from its
        /// parent. The type checks are separate ifs rather than else-ifs, so an element such as a
        /// Window gets both the content-control and the resource steps. A null element does
        /// nothing.
        /// </summary>
        public static void RemoveFromVisualTree(UIElement UIComponent)
        {
            if (UIComponent is Panel)
            {
                // Iterating from the end lets RemoveAt(i) run without shifting the indexes that
                // are still to be visited.
                for (int i = ((Panel)UIComponent).Children.Count - 1; i > -1; i--)
                {
                    UIElement Child = ((Panel)UIComponent).Children[i];
                    RemoveFromVisualTree(Child);
                    ((Panel)UIComponent).Children.RemoveAt(i);
                }
            }

            if (UIComponent is Decorator)
            {
                RemoveFromVisualTree(((Decorator)UIComponent).Child);
                ((Decorator)UIComponent).Child = null;
            }

            if (UIComponent is ContentControl)
            {
                if (((ContentControl)UIComponent).Content is UIElement)
                {
                    RemoveFromVisualTree((UIElement)((ContentControl)UIComponent).Content);
                }
                ((ContentControl)UIComponent).Content = null;

                if (((ContentControl)UIComponent).Template != null)
                {
                    // LoadContent builds a new instance of the template's content, and that
                    // instance is what gets stripped here.
                    if (((ContentControl)UIComponent).Template.HasContent == true)
                    {
                        RemoveFromVisualTree((UIElement)((ContentControl)UIComponent).Template.LoadContent());
                    }
                }
            }

            if (UIComponent is ContentPresenter)
            {
                if (((ContentPresenter)UIComponent).Content is UIElement)
                {
                    RemoveFromVisualTree((UIElement)((ContentPresenter)UIComponent).Content);
                }
                ((ContentPresenter)UIComponent).Content = null;
            }

            if (UIComponent is ItemsControl)
            {
                for (int i = ((ItemsControl)UIComponent).Items.Count - 1; i > -1; i--)
                {
                    Object Obj = ((ItemsControl)UIComponent).Items[i];
                    if (Obj is UIElement)
                    {
                        RemoveFromVisualTree((UIElement)Obj);
                    }
                    ((ItemsControl)UIComponent).Items.RemoveAt(i);
                }
            }

            if (UIComponent is FrameworkElement)
            {
                // The keys are copied first because removing entries while enumerating the live
                // Keys collection would invalidate the enumeration.
                System.Collections.ArrayList Keys = new System.Collections.ArrayList(((FrameworkElement)UIComponent).Resources.Keys);
                for (int i = Keys.Count - 1; i > -1; i--)
                {
                    if (((FrameworkElement)UIComponent).Resources[Keys[i]] is UIElement)
                    {
                        RemoveFromVisualTree((UIElement)((FrameworkElement)UIComponent).Resources[Keys[i]]);
                    }
                    if (((FrameworkElement)UIComponent).Resources[Keys[i]] != null)
                    {
                        ((FrameworkElement)UIComponent).Resources.Remove(Keys[i]);
                    }
                }
                // Entries inside merged dictionaries are removed, but the dictionaries stay in the
                // list, so this foreach does not modify the collection it iterates.
                foreach (ResourceDictionary ResDic in ((FrameworkElement)UIComponent).Resources.MergedDictionaries)
                {
                    Keys = new System.Collections.ArrayList(ResDic.Keys);
                    for (int i = Keys.Count - 1; i > -1; i--)
                    {
                        if (ResDic[Keys[i]] is UIElement)
                        {
                            RemoveFromVisualTree((UIElement)ResDic[Keys[i]]);
                        }
                        if (ResDic[Keys[i]] != null)
                        {
                            ResDic.Remove(Keys[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the view in three ordered steps and returns the number of the step that failed: 1
        /// if the skin XAML could not be loaded, 2 for language resources, 3 for handler mapping,
        /// and 0 on success. m_UI has to be set before EventHandlerMapping, because subclasses call
        /// FindName on it. The UnloadUI overrides queue this method again so the view is rebuilt
        /// after each unload.
        /// </summary>
        public int MakeUp()
        {
            m_UI = (FrameworkElement)LoadUIFromXAML(GlobalClass.SkinPath + m_UIFileName);

            if (m_UI == null)
            {
                return 1;
            }

            if (LangStringMapping() != 0)
            {
                return 2;
            }

            if (EventHandlerMapping() != 0)
            {
                return 3;
            }

            return 0;
        }

        /// <summary>
        /// Parses a XAML file and returns its root object, or null if opening or parsing throws.
        /// The stream is closed in every case.
        /// </summary>
        public static Object LoadUIFromXAML(String XamlFile)
        {
            Object result = null;
            FileStream fileStream = null;
            ParserContext XamlParserContext = null;

            try
            {
                fileStream = new FileStream(XamlFile, FileMode.Open, FileAccess.Read);
                XamlParserContext = new ParserContext();

                // Relative references inside the XAML, such as image sources, resolve against the
                // skin folder under the application's site of origin, including when the file
                // comes from a language folder.
                XamlParserContext.BaseUri = new Uri("Pack://siteoforigin:,,,/" + GlobalClass.SkinPath, UriKind.Absolute);

                result = XamlReader.Load(fileStream, XamlParserContext);
            }
            catch (Exception) { } // Accepable exception for ignoring missing DefaultXAML
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Welcome dialog that is shown modally at most once per instance and can be suppressed by its
    /// checkbox.
    /// </summary>
    public class DialogWelcomeMsg : ISkinUIElement
    {
        private Button m_BtnExit;
        public CheckBox m_BtnDisableWelcomeMsg;
        /// <summary>
        /// Private; set to true the first time the dialog is shown, after which ShowWelcomeWindow
        /// does nothing for this instance.
        /// </summary>
        private Boolean m_IsShown;

        public DialogWelcomeMsg()
            : base()
        {
            m_UIFileName = "Dialog_WelcomeMsg.xaml";
            Name = "WelcomeMsg Dialog";
            m_IsShown = false;
        }

        public override bool IsSupported(DEVICEINFO DevInfo)
        {
            return true;
        }

        public override void EffectSync(int ComponentType, int EventId)
        {
        }

        /// <summary>
        /// Drags the window only when the press lands on the window background, the title bar image
        /// or the title text; &amp;&amp; binds tighter than ||, so each name is paired with its own
        /// type test.
        /// </summary>
        void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) //Drag effect
        {
            try
            {
                FrameworkElement element = (FrameworkElement)e.Source;
                if (element is Window && element.Name == "DialogWelcomeMsg" || element is Image && element.Name == "WelcomeMsgTitleBar" || element is TextBlock
                    && element.Name == "ml_DialogWelcomeMsgBar_Text")
                {
                    Window dialogWindow = (Window)m_UI;
                    dialogWindow.DragMove();
                }
            }
            catch (Exception)
            {

            }
        }

        //
        // GetPropertyValue GUI interface.
        //
        public override void GetUIValue(Object arg1, Object arg2)
        {
        }
 
        //
        // Generate XML string for SetProperty.
        //
        public override String GenerateXMLPropertyString()
        {
            return "";
        }
        //
        // Generate XML string for UIFunction.
        //
        public override String GenerateXMLUIFunctionString()
        {
            return "";
        }

        /// <summary>
        /// Undoes EventHandlerMapping in the same order and releases the controls. The Unloaded
        /// handler is removed before m_UI is cleared. Removing a newly created delegate works
        /// because delegates compare equal when they share the same target and method.
        /// </summary>
        public override void UnloadUI(object sender, RoutedEventArgs e)
        {
            m_BtnExit.Click -= new RoutedEventHandler(BtnExit_Click);
            m_UI.MouseLeftButtonDown -= new MouseButtonEventHandler(Window_MouseLeftButtonDown);
            m_BtnDisableWelcomeMsg.Click -= new RoutedEventHandler(m_BtnDisableWelcomeMsg_Click);
            ((Window)m_UI).Closing -= new System.ComponentModel.CancelEventHandler(DialogWelcomeMsgWindow_Closing);

            m_BtnExit = null;
            m_BtnDisableWelcomeMsg = null;

            m_UI.Unloaded -= UnloadUI;
            m_UI = null;

            // Queued rather than called directly, so the XAML is reloaded only after this Unloaded
            // dispatch has finished.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new pBuildUI(MakeUp));
        }
 
        //
        // SetProperty GUI interface.
        //
        public override int SetPropertyValue(String propertyValue)
        {
            return 0;
        }
        //
        // EventHandlerMapping Function.
        //
        public override int EventHandlerMapping()
        {
            m_BtnExit = (Button)m_UI.FindName("BtnExit");
            m_BtnDisableWelcomeMsg = (CheckBox)m_UI.FindName("BtnDisableWelcomeMsg");

            //Attach control event
            m_BtnExit.Click += new RoutedEventHandler(BtnExit_Click);
            m_UI.MouseLeftButtonDown += new MouseButtonEventHandler(Window_MouseLeftButtonDown);
            m_BtnDisableWelcomeMsg.Click += new RoutedEventHandler(m_BtnDisableWelcomeMsg_Click);
            ((Window)m_UI).Closing += new System.ComponentModel.CancelEventHandler(DialogWelcomeMsgWindow_Closing);
            m_UI.Unloaded += UnloadUI;
            return 0;
        }
        //
        // Dialog Function.
        //
        public void DialogWelcomeMsgWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (GlobalClass.IsShutdown == false)
            {
                e.Cancel = true;
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new pDispatchThread(DialogWelcomeMsgWindow_Hide));
            }
        }
        public void DialogWelcomeMsgWindow_Hide()
        {
            ((Window)m_UI).Hide();
        }

        public override int ReloadUI()
        {
            return 0;
        }

        /// <summary>
        /// ShowDialog blocks until the window is hidden, either through the exit button or through
        /// a close that was turned into a hide. Meanwhile the main window's taskbar entry is turned
        /// off. IsChecked is a nullable bool, so an indeterminate checkbox (null == false is false)
        /// suppresses the dialog just as a checked one does.
        /// </summary>
        public void ShowWelcomeWindow()
        {
            if (!m_IsShown)
            {
                if (m_BtnDisableWelcomeMsg.IsChecked == false)
                {
                    m_IsShown = true;
                    ((Window)((MainWindow)GlobalClass.MainWindow).m_UI).ShowInTaskbar = false;
                    ((Window)m_UI).ShowDialog();
                    ((Window)((MainWindow)GlobalClass.MainWindow).m_UI).ShowInTaskbar = true;
                }
            }
        }

        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            ((Window)m_UI).Hide();
        }

        /// <summary>
        /// Has the settings dialog re-read its controls and rebuild its property XML, which now
        /// reflects this checkbox.
        /// </summary>
        private void m_BtnDisableWelcomeMsg_Click(object sender, RoutedEventArgs e)
        {
            DialogAppSetting DialogAppSettingUI = (DialogAppSetting)GlobalClass.DialogAppSetting;

            DialogAppSettingUI.GetUIValue(null, null);
            DialogAppSettingUI.GenerateXMLPropertyString();
        }
    }

    /// <summary>
    /// Panel of ten level bars whose heights follow spectrum values polled from the current speaker
    /// device on a dispatcher timer.
    /// </summary>
    public class PanelPeakMeter : ISkinUIElement
    {
        /// <summary>
        /// Created disabled; EventHandlerMapping sets its interval from the panel's Tag and
        /// GetUIValue starts it.
        /// </summary>
        private DispatcherTimer m_TimerClock;
        public Int32[] m_SpectrumData;
        public Rectangle[] m_PeakMeterProgressBar;
        /// <summary>
        /// First endpoint with a Speakers jack type, as found by GetUIValue.
        /// </summary>
        private DEVICEINFO m_SpeakerDevInfo;
        /// <summary>
        /// Fallback passed to GetPropertyValue: ten comma-separated values that each produce a bar
        /// height of 0.
        /// </summary>
        private String m_DefaultSpectrumData;
        /// <summary>
        /// Device units per pixel: the full value span divided by the first bar's MaxHeight.
        /// </summary>
        private Double m_HeightRatio;
        private Boolean m_SpectrumDataCollectEnable;

        public PanelPeakMeter()
            : base()
        {
            Name = "Channel Volume Peak Meter";
            m_UIFileName = "PanelPeakMeter.xaml";
            m_SpectrumData = new Int32[10];
            m_PeakMeterProgressBar = new Rectangle[10];
            m_TimerClock = new DispatcherTimer();
            m_TimerClock.Tick += new EventHandler(PeakMeterAnimation);
            m_TimerClock.IsEnabled = false;
            m_SpectrumDataCollectEnable = true;
        }

        public override bool IsSupported(DEVICEINFO DevInfo)
        {
            return true;
        }

        public override void EffectSync(int ComponentType, int EventId)
        {
        } 

        /// <summary>
        /// Each tick reads a comma-separated string of at least ten numbers and sets each bar's
        /// height to (value + 6291456) / m_HeightRatio. Parsing uses the en-US format, so results
        /// do not depend on the user's culture.
        /// </summary>
        private void PeakMeterAnimation(object sender, EventArgs e)
        {
            Object obj = null;

            GlobalClass.GetPropertyValue(GlobalClass.CurrentSpeakerDevInfo, "GetSpectrumData", null, ref obj, typeof(String), m_DefaultSpectrumData, false);

            String SpectrumDataString = Convert.ToString(obj, GlobalClass.NumberFormatBy_enUS.NumberFormat);
            String[] SpectrumDataValues = SpectrumDataString.Split(',');
            // Worked example with MaxHeight 100: the ratio is 62914.56, so -6291456 gives height
            // 0, -3145728 gives 50 and 0 gives 100. A value below -6291456 would produce a
            // negative height, which WPF rejects with an exception.
            m_PeakMeterProgressBar[0].Height = ((((Convert.ToDouble(SpectrumDataValues[0], GlobalClass.NumberFormatBy_enUS.NumberFormat)) + 6291456.0)) / m_HeightRatio);
            m_PeakMeterProgressBar[1].Height = ((((Convert.ToDouble(SpectrumDataValues[1], GlobalClass.NumberFormatBy_enUS.NumberFormat)) + 6291456.0)) / m_HeightRatio);
            m_PeakMeterProgressBar[2].Height = ((((Convert.ToDouble(SpectrumDataValues[2], GlobalClass.NumberFormatBy_enUS.NumberFormat)) + 6291456.0)) / m_HeightRatio);
            m_PeakMeterProgressBar[3].Height = ((((Convert.ToDouble(SpectrumDataValues[3], GlobalClass.NumberFormatBy_enUS.NumberFormat)) + 6291456.0)) / m_HeightRatio);
            m_PeakMeterProgressBar[4].Height = ((((Convert.ToDouble(SpectrumDataValues[4], GlobalClass.NumberFormatBy_enUS.NumberFormat)) + 6291456.0)) / m_HeightRatio);
            m_PeakMeterProgressBar[5].Height = ((((Convert.ToDouble(SpectrumDataValues[5], GlobalClass.NumberFormatBy_enUS.NumberFormat)) + 6291456.0)) / m_HeightRatio);
            m_PeakMeterProgressBar[6].Height = ((((Convert.ToDouble(SpectrumDataValues[6], GlobalClass.NumberFormatBy_enUS.NumberFormat)) + 6291456.0)) / m_HeightRatio);
            m_PeakMeterProgressBar[7].Height = ((((Convert.ToDouble(SpectrumDataValues[7], GlobalClass.NumberFormatBy_enUS.NumberFormat)) + 6291456.0)) / m_HeightRatio);
            m_PeakMeterProgressBar[8].Height = ((((Convert.ToDouble(SpectrumDataValues[8], GlobalClass.NumberFormatBy_enUS.NumberFormat)) + 6291456.0)) / m_HeightRatio);
            m_PeakMeterProgressBar[9].Height = ((((Convert.ToDouble(SpectrumDataValues[9], GlobalClass.NumberFormatBy_enUS.NumberFormat)) + 6291456.0)) / m_HeightRatio);
        }

        /// <summary>
        /// Fills the bar array from rectangles Bend00 through Bend09 and sets the scale and the
        /// tick interval. Only Unloaded is hooked; the panel has no input controls.
        /// </summary>
        public override int EventHandlerMapping()
        {
            m_PeakMeterProgressBar[0] = (Rectangle)m_UI.FindName("Bend00");
            m_PeakMeterProgressBar[1] = (Rectangle)m_UI.FindName("Bend01");
            m_PeakMeterProgressBar[2] = (Rectangle)m_UI.FindName("Bend02");
            m_PeakMeterProgressBar[3] = (Rectangle)m_UI.FindName("Bend03");
            m_PeakMeterProgressBar[4] = (Rectangle)m_UI.FindName("Bend04");
            m_PeakMeterProgressBar[5] = (Rectangle)m_UI.FindName("Bend05");
            m_PeakMeterProgressBar[6] = (Rectangle)m_UI.FindName("Bend06");
            m_PeakMeterProgressBar[7] = (Rectangle)m_UI.FindName("Bend07");
            m_PeakMeterProgressBar[8] = (Rectangle)m_UI.FindName("Bend08");
            m_PeakMeterProgressBar[9] = (Rectangle)m_UI.FindName("Bend09");

            m_DefaultSpectrumData = "-6291456,-6291456,-6291456,-6291456,-6291456,-6291456,-6291456,-6291456,-6291456,-6291456";

            // Only bar 0's MaxHeight is used, so every bar is scaled as if it shared that maximum.
            m_HeightRatio = 6291456.0 / m_PeakMeterProgressBar[0].MaxHeight;

            if (m_SpectrumDataCollectEnable)
            {
                // SpectrumControl 1 is sent to the current speaker device while collection is
                // enabled, before polling begins.
                GlobalClass.SetPropertyValue(GlobalClass.CurrentSpeakerDevInfo, "SpectrumControl", 1, null);
            }
            // The panel's Tag holds the interval in milliseconds; for example, Tag "50" gives a 50
            // ms tick.
            m_TimerClock.Interval = new TimeSpan(0, 0, 0, 0, Convert.ToInt32(m_UI.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat));
            m_UI.Unloaded += new RoutedEventHandler(UnloadUI);

            return 0;
        }

        /// <summary>
        /// Sends SpectrumControl again, takes the first endpoint whose jack type is Speakers (a
        /// previous value is kept if none matches), and starts the timer.
        /// </summary>
        public override void GetUIValue(Object arg1, Object arg2)
        {
            if (m_SpectrumDataCollectEnable)
            {
                GlobalClass.SetPropertyValue(GlobalClass.CurrentSpeakerDevInfo, "SpectrumControl", 1, null);
            }
            for (int i = 0; i < GlobalClass.EndpointList.Count; i++)
            {
                IEndpointInterface EndpointUI = (IEndpointInterface)GlobalClass.EndpointList[i];
                if (EndpointUI.DevInfo.JackType == FormFactor.Speakers)
                {
                    m_SpeakerDevInfo = EndpointUI.DevInfo;
                    break;
                }
            }
            m_TimerClock.IsEnabled = true;
        }

        /// <summary>
        /// Clears the bar references but keeps the array, so the next EventHandlerMapping can
        /// refill it; then queues a rebuild in the same way as the other elements.
        /// </summary>
        public override void UnloadUI(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < m_PeakMeterProgressBar.Length; i++)
            {
                m_PeakMeterProgressBar[i] = null;
            }
            m_UI.Unloaded -= new RoutedEventHandler(UnloadUI);
            m_UI = null;

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new pBuildUI(MakeUp));
        }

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

    /// <summary>
    /// Reusable modal message box with warning, error and confirm modes; a confirm answer is left
    /// in m_ConfirmResult.
    /// </summary>
    public class DialogMessageBox : ISkinUIElement
    {
        private TextBlock m_ml_TitleBar_Text;
        private TextBlock m_ml_Message_Text;
        private Button m_BtnWinClose;
        private Button m_BtnClose;
        private RadioButton m_BtnYes;
        private RadioButton m_BtnNo;
        /// <summary>
        /// Indexed by the numeric MessageType value in GetUIValue, so the order Warning, Error,
        /// Confirm here must match those values.
        /// </summary>
        private RadioButton[] m_MsgIcon;
        /// <summary>
        /// Set only by ConfirmButton_Click and not reset per showing, so a confirm box closed
        /// without Yes or No leaves the previous answer in place.
        /// </summary>
        public Boolean m_ConfirmResult;
        public Int32 m_MessageType;

        public DialogMessageBox()
            : base()
        {
            m_UIFileName = "Dialog_MessageBox.xaml";
            Name = "MessageBox Dialog";
            m_MsgIcon = new RadioButton[3];
            m_CanClose = false;
        }

        public override bool IsSupported(DEVICEINFO DevInfo)
        {
            return true;
        }

        public override void EffectSync(int ComponentType, int EventId)
        {
        }

        void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) //Drag effect
        {
            try
            {
                FrameworkElement element = (FrameworkElement)e.Source;
                if (element is Window && element.Name == "DialogMessageBox" || element is Image && element.Name == "MessageBoxTitleBar" || element is TextBlock
                    && element.Name == "ml_MessageBoxTitleBar_Text")
                {
                    Window dialogWindow = (Window)m_UI;
                    dialogWindow.DragMove();
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Sets the mode and text, refreshes the controls through GetUIValue, then blocks in
        /// ShowDialog until a button or a cancelled close hides the window. ParentUI must be a
        /// Window, because its taskbar entry is turned off for that time.
        /// </summary>
        public void ShowMessageBox(MessageType MsgType, String MsgString, FrameworkElement ParentUI)
        {
            m_MessageType = (int)MsgType;
            m_ml_Message_Text.Text = MsgString;
            GetUIValue(null, null);
            ((Window)ParentUI).ShowInTaskbar = false;
            ((Window)m_UI).ShowDialog();
            ((Window)ParentUI).ShowInTaskbar = true;
        }

        //
        // GetPropertyValue GUI interface.
        //
        public override void GetUIValue(Object arg1, Object arg2)
        {
            // A type outside 0 to 2 fails at this array index before the switch is reached.
            m_MsgIcon[m_MessageType].IsChecked = true;

            switch (m_MessageType)
            {
                case (int)MessageType.Warning:
                    // The titles come from the application resources merged by LangStringMapping;
                    // a missing key gives a null title.
                    m_ml_TitleBar_Text.Text = (String)Application.Current.Resources["ml_DialogMsgBox_Warning"];
                    break;
                case (int)MessageType.Error:
                    m_ml_TitleBar_Text.Text = (String)Application.Current.Resources["ml_DialogMsgBox_Error"];
                    break;
                case (int)MessageType.Confirm:
                    m_ml_TitleBar_Text.Text = (String)Application.Current.Resources["ml_DialogMsgBox_Confirm"];
                    break;
            }

            ((Window)m_UI).Title = m_ml_TitleBar_Text.Text;
            
            // Both radios are cleared so the previous answer does not appear preselected. Hidden,
            // rather than Collapsed, keeps the layout slots of the swapped buttons, so the layout
            // does not shift between modes.
            if (m_MessageType == (Int32)MessageType.Confirm)
            {
                m_BtnYes.IsChecked = false;
                m_BtnNo.IsChecked = false;

                m_BtnYes.Visibility = Visibility.Visible;
                m_BtnNo.Visibility = Visibility.Visible;
                m_BtnClose.Visibility = Visibility.Hidden;
            }
            else
            {
                m_BtnYes.Visibility = Visibility.Hidden;
                m_BtnNo.Visibility = Visibility.Hidden;
                m_BtnClose.Visibility = Visibility.Visible;
            }
        }

        //
        // Generate XML string for SetProperty.
        //
        public override String GenerateXMLPropertyString()
        {
            return "";
        }
        //
        // Generate XML string for UIFunction.
        //
        public override String GenerateXMLUIFunctionString()
        {
            return "";
        }

        /// <summary>
        /// Detaches everything EventHandlerMapping attached and clears each icon slot while keeping
        /// the array, then queues MakeUp to rebuild the window.
        /// </summary>
        public override void UnloadUI(object sender, RoutedEventArgs e)
        {
            m_BtnClose.Click -= new RoutedEventHandler(CloseButton_Click);
            m_BtnWinClose.Click -= new RoutedEventHandler(CloseButton_Click);
            m_BtnYes.Click -= new RoutedEventHandler(ConfirmButton_Click);
            m_BtnNo.Click -= new RoutedEventHandler(ConfirmButton_Click);
            m_UI.Loaded -= new RoutedEventHandler(GetUIValue);
            m_UI.MouseLeftButtonDown -= new MouseButtonEventHandler(Window_MouseLeftButtonDown);
            ((Window)m_UI).Closing -= new System.ComponentModel.CancelEventHandler(MessageBox_Closing);

            m_ml_TitleBar_Text = null;
            m_ml_Message_Text = null;
            m_BtnWinClose = null;
            m_BtnClose = null;
            m_BtnYes = null;
            m_BtnNo = null;
            m_MsgIcon[0] = null;
            m_MsgIcon[1] = null;
            m_MsgIcon[2] = null;
            
            m_UI.Unloaded -= UnloadUI;
            m_UI = null;

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new pBuildUI(MakeUp));
        }
        //
        // SetProperty GUI interface.
        //
        public override int SetPropertyValue(String propertyValue)
        {
            return 0;
        }
        //
        // EventHandlerMapping Function.
        //
        public override int EventHandlerMapping()
        {
            m_ml_TitleBar_Text = (TextBlock)m_UI.FindName("ml_MessageBoxTitleBar_Text");
            m_ml_Message_Text = (TextBlock)m_UI.FindName("ml_Message_Text");
            m_BtnWinClose = (Button)m_UI.FindName("BtnWinClose");
            m_BtnClose = (Button)m_UI.FindName("BtnClose");
            m_BtnYes = (RadioButton)m_UI.FindName("BtnYes");
            m_BtnNo = (RadioButton)m_UI.FindName("BtnNo");
            m_MsgIcon[0] = (RadioButton)m_UI.FindName("WarningIcon");
            m_MsgIcon[1] = (RadioButton)m_UI.FindName("ErrorIcon");
            m_MsgIcon[2] = (RadioButton)m_UI.FindName("ConfirmIcon");

            // Both close buttons share one handler that only hides the window; Yes and No share
            // ConfirmButton_Click.
            m_BtnClose.Click += new RoutedEventHandler(CloseButton_Click);
            m_BtnWinClose.Click += new RoutedEventHandler(CloseButton_Click);
            m_BtnYes.Click += new RoutedEventHandler(ConfirmButton_Click);
            m_BtnNo.Click += new RoutedEventHandler(ConfirmButton_Click);
            m_UI.MouseLeftButtonDown += new MouseButtonEventHandler(Window_MouseLeftButtonDown);
            ((Window)m_UI).Closing += new System.ComponentModel.CancelEventHandler(MessageBox_Closing);
            m_UI.Unloaded += UnloadUI;

            return 0;
        }
        //
        // Dialog Function.
        //
        public void MessageBox_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing is turned into a queued hide unless the app is shutting down or m_CanClose
            // has been set to true.
            if (GlobalClass.IsShutdown == false && m_CanClose == false)
            {
                e.Cancel = true;
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new pDispatchThread(MessageBox_Hide));
            }
        }
        public void MessageBox_Hide()
        {
            ((Window)m_UI).Hide();
        }

        public override int ReloadUI()
        {
            return 0;
        }
        //
        // Event Functions.
        //
        void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            ((Window)m_UI).Hide();
        }

        /// <summary>
        /// A RadioButton checks itself before raising Click, so clicking Yes reads true. Clicking
        /// No reads false, because GetUIValue cleared Yes when the box was shown.
        /// </summary>
        void ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            m_ConfirmResult = (Boolean)m_BtnYes.IsChecked;
            ((Window)m_UI).Hide();
        }
    }
}

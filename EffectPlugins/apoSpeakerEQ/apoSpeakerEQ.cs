/*
 * Binds a ten-slider equalizer panel, named preset radio buttons, an enable check box and a
 * profile-file list to the device properties EQ_Slider1 to EQ_Slider10 and Enable_EQ_GFX.
 * EventHandlerMapping must run first: it looks up the controls in m_UI, creates the profile
 * folder, fills the profile list and wires the control handlers. GetUIValue then copies the stored
 * property values into the controls with the slider handlers detached, and checks the preset whose
 * ten values match, or User Define otherwise. After that, moving a slider writes its rounded value
 * back and selects User Define, while a preset button writes that preset's ten values straight to
 * the properties.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.IO;

namespace APO_CPL
{
    public partial class apoSpeakerEQ : IAPOInterface
    {
        /// <summary>
        /// The ten sliders run from the lowest band to the highest, and this order is the index
        /// order used everywhere else: m_cHz30 pairs with EQ_Slider1 and preset index 0, and so on
        /// up to m_cHz16K with EQ_Slider10 and index 9.
        /// </summary>
        private Slider m_cHz30;
        private Slider m_cHz60;
        private Slider m_cHz120;
        private Slider m_cHz250;
        private Slider m_cHz500;
        private Slider m_cHz1K;
        private Slider m_cHz2K;
        private Slider m_cHz4K;
        private Slider m_cHz8K;
        private Slider m_cHz16K;
        /// <summary>
        /// There is one radio button per entry of m_Predefine_EQ. GetUIValue finds them by the name
        /// "Btn" plus the dictionary key, so each XAML name must be exactly that.
        /// </summary>
        private RadioButton m_BtnDefault;
        private RadioButton m_BtnDance;
        private RadioButton m_BtnBass;
        private RadioButton m_BtnTremble;
        private RadioButton m_BtnLive;
        private RadioButton m_BtnRock;
        private RadioButton m_BtnSoftRock;
        private RadioButton m_BtnJazz;
        private RadioButton m_BtnMetal;
        private RadioButton m_BtnRap;
        private RadioButton m_BtnClassic;
        private RadioButton m_BtnVocal;
        private Button m_BtnSave;
        private Button m_BtnDelete;
        /// <summary>
        /// GetUIValue checks this when the sliders hold no preset's values, and every slider
        /// handler checks it as soon as a value changes.
        /// </summary>
        private RadioButton m_BtnUserDefine;
        private CheckBox m_BtnEnableEQ;
        private TextBox m_EQProfileName;
        private ComboBox m_EQProfileList;
        private TextBlock m_EQProfileNameBlock;
        /// <summary>
        /// Folder of saved profile files, built in EventHandlerMapping from ALLUSERSPROFILE and
        /// ending with a backslash.
        /// </summary>
        private string m_ProfilePath;

        /// <summary>
        /// Maps a preset name to ten slider values in slider order. The keys double as radio-button
        /// name suffixes, so renaming a key means renaming its button too.
        /// </summary>
        private Dictionary<string, int[]> m_Predefine_EQ;

        /// <summary>
        /// Sets up the plugin identity, the preset table and the eleven stored properties. No UI
        /// controls exist yet, so nothing here touches the sliders.
        /// </summary>
        public apoSpeakerEQ()
        {
            Name = "SpeakerEqualizer";
            m_UIFileName = "apoSpeakerEQ.xaml";
            // Targets render-direction speaker devices; every property read and write below is
            // addressed to DevInfo.
            DevInfo.DataFlow = EDataFlow.eRender;
            DevInfo.JackType = FormFactor.Speakers;

            m_Predefine_EQ = new Dictionary<string, int[]>();
            // A fresh int[10] holds ten zeros, so Default is the flat curve: with every slider at
            // 0, GetUIValue checks BtnDefault.
            m_Predefine_EQ.Add("Default", new int[10]);
            m_Predefine_EQ.Add("Dance", new int[10] { 5, 2, 0, -10, -5, 0, 6, 10, 12, 11 });
            m_Predefine_EQ.Add("Bass", new int[10] { 11, 7, 3, 0, 0, -6, -10, -10, -2, -2 });
            m_Predefine_EQ.Add("Tremble", new int[10] { -10, -11, -12, -6, 2, 8, 13, 13, 11, 14 });
            m_Predefine_EQ.Add("Live", new int[10] { -6, 0, 4, 8, 9, 9, 5, 3, 2, 1 });
            m_Predefine_EQ.Add("Rock", new int[10] { 6, 3, -8, -12, -4, 3, 8, 10, 10, 7 });
            m_Predefine_EQ.Add("SoftRock", new int[10] { 5, 5, 2, -2, -8, -12, -4, 0, 4, 9 });
            m_Predefine_EQ.Add("Jazz", new int[10] { -8, 6, 0, 8, -8, 10, -2, 13, 8, 1 });
            m_Predefine_EQ.Add("Metal", new int[10] { 12, 7, -3, 4, 13, 8, 3, -3, 8, 12 });
            m_Predefine_EQ.Add("Rap", new int[10] { -13, -9, -4, 2, 8, 12, 2, -11, -2, 8 });
            m_Predefine_EQ.Add("Classic", new int[10] { 0, 7, -1, -7, -12, -8, 0, 10, 4, -5 });
            m_Predefine_EQ.Add("Vocal", new int[10] { -13, -8, 0, 6, 14, 4, -4, -7, -8, -10 });

            // Index 0 is the enable flag, stored as uint; indexes 1 to 10 are the slider values,
            // stored as int; all default to zero. These names must match the strings passed to
            // GetPropertyValue and SetPropertyValue below.
            m_PropertySet = new Dictionary<int, ProfilePropertySet>();
            m_PropertySet.Add(0, new ProfilePropertySet("Enable_EQ_GFX", "", typeof(uint), 0u));
            m_PropertySet.Add(1, new ProfilePropertySet("EQ_Slider1", "", typeof(int), 0));
            m_PropertySet.Add(2, new ProfilePropertySet("EQ_Slider2", "", typeof(int), 0));
            m_PropertySet.Add(3, new ProfilePropertySet("EQ_Slider3", "", typeof(int), 0));
            m_PropertySet.Add(4, new ProfilePropertySet("EQ_Slider4", "", typeof(int), 0));
            m_PropertySet.Add(5, new ProfilePropertySet("EQ_Slider5", "", typeof(int), 0));
            m_PropertySet.Add(6, new ProfilePropertySet("EQ_Slider6", "", typeof(int), 0));
            m_PropertySet.Add(7, new ProfilePropertySet("EQ_Slider7", "", typeof(int), 0));
            m_PropertySet.Add(8, new ProfilePropertySet("EQ_Slider8", "", typeof(int), 0));
            m_PropertySet.Add(9, new ProfilePropertySet("EQ_Slider9", "", typeof(int), 0));
            m_PropertySet.Add(10, new ProfilePropertySet("EQ_Slider10", "", typeof(int), 0));

            // 設定啟動致能參數名稱
            EnablePropertyName = new string[,] { { "Enable_EQ_GFX", "EffectStatus_EQ" } };
        }

        /// <summary>
        /// Copies stored values into the controls. It must run after EventHandlerMapping has filled
        /// the control fields, or the first field it uses is still null.
        /// </summary>
        public override void GetUIValue(object arg1, object arg2)
        {
            // The handlers are detached while the sliders are set from stored values. Otherwise
            // each assignment would fire ValueChanged, write the same value back and force User
            // Define on before the preset match below runs.
            m_cHz30.ValueChanged -= Hz30_ValueChanged;
            m_cHz60.ValueChanged -= Hz60_ValueChanged;
            m_cHz120.ValueChanged -= Hz120_ValueChanged;
            m_cHz250.ValueChanged -= Hz250_ValueChanged;
            m_cHz500.ValueChanged -= Hz500_ValueChanged;
            m_cHz1K.ValueChanged -= Hz1K_ValueChanged;
            m_cHz2K.ValueChanged -= Hz2K_ValueChanged;
            m_cHz4K.ValueChanged -= Hz4K_ValueChanged;
            m_cHz8K.ValueChanged -= Hz8K_ValueChanged;
            m_cHz16K.ValueChanged -= Hz16K_ValueChanged;

            // value is reused for every read and refilled through ref before each cast. The cast
            // to int assumes the call leaves a boxed int there.
            object value = null;
            GlobalClass.GetPropertyValue(DevInfo, "EQ_Slider1", null, ref value, typeof(int), 0, true);
            m_cHz30.Value = (int)value;

            GlobalClass.GetPropertyValue(DevInfo, "EQ_Slider2", null, ref value, typeof(int), 0, true);
            m_cHz60.Value = (int)value;

            GlobalClass.GetPropertyValue(DevInfo, "EQ_Slider3", null, ref value, typeof(int), 0, true);
            m_cHz120.Value = (int)value;

            GlobalClass.GetPropertyValue(DevInfo, "EQ_Slider4", null, ref value, typeof(int), 0, true);
            m_cHz250.Value = (int)value;

            GlobalClass.GetPropertyValue(DevInfo, "EQ_Slider5", null, ref value, typeof(int), 0, true);
            m_cHz500.Value = (int)value;

            GlobalClass.GetPropertyValue(DevInfo, "EQ_Slider6", null, ref value, typeof(int), 0, true);
            m_cHz1K.Value = (int)value;

            GlobalClass.GetPropertyValue(DevInfo, "EQ_Slider7", null, ref value, typeof(int), 0, true);
            m_cHz2K.Value = (int)value;

            GlobalClass.GetPropertyValue(DevInfo, "EQ_Slider8", null, ref value, typeof(int), 0, true);
            m_cHz4K.Value = (int)value;

            GlobalClass.GetPropertyValue(DevInfo, "EQ_Slider9", null, ref value, typeof(int), 0, true);
            m_cHz8K.Value = (int)value;

            GlobalClass.GetPropertyValue(DevInfo, "EQ_Slider10", null, ref value, typeof(int), 0, true);
            m_cHz16K.Value = (int)value;


            // Convert.ToBoolean on the stored uint gives true for any nonzero value, so 1 or 5
            // both check the box and 0 clears it.
            GlobalClass.GetPropertyValue(DevInfo, "Enable_EQ_GFX", null, ref value, typeof(uint), 0u, true);
            m_BtnEnableEQ.IsChecked = Convert.ToBoolean(value, GlobalClass.NumberFormatBy_enUS.NumberFormat);

            // The handlers are reattached only after all ten values are in place, so later moves
            // by the user write through again.
            m_cHz30.ValueChanged += Hz30_ValueChanged;
            m_cHz60.ValueChanged += Hz60_ValueChanged;
            m_cHz120.ValueChanged += Hz120_ValueChanged;
            m_cHz250.ValueChanged += Hz250_ValueChanged;
            m_cHz500.ValueChanged += Hz500_ValueChanged;
            m_cHz1K.ValueChanged += Hz1K_ValueChanged;
            m_cHz2K.ValueChanged += Hz2K_ValueChanged;
            m_cHz4K.ValueChanged += Hz4K_ValueChanged;
            m_cHz8K.ValueChanged += Hz8K_ValueChanged;
            m_cHz16K.ValueChanged += Hz16K_ValueChanged;

            // Compares each preset with the current slider positions. Slider values are doubles,
            // so a position such as 2.5 matches no preset and ends in User Define. The loop does
            // not stop at the first hit, so every matching button is checked in turn.
            bool notMatched = true;
            foreach (string Key in m_Predefine_EQ.Keys)
            {
                // Key "Jazz" leads to FindName("BtnJazz"). This relies on every key having a
                // RadioButton named Btn plus that key.
                if (m_Predefine_EQ[Key][0] == m_cHz30.Value &&
                    m_Predefine_EQ[Key][1] == m_cHz60.Value &&
                    m_Predefine_EQ[Key][2] == m_cHz120.Value &&
                    m_Predefine_EQ[Key][3] == m_cHz250.Value &&
                    m_Predefine_EQ[Key][4] == m_cHz500.Value &&
                    m_Predefine_EQ[Key][5] == m_cHz1K.Value &&
                    m_Predefine_EQ[Key][6] == m_cHz2K.Value &&
                    m_Predefine_EQ[Key][7] == m_cHz4K.Value &&
                    m_Predefine_EQ[Key][8] == m_cHz8K.Value &&
                    m_Predefine_EQ[Key][9] == m_cHz16K.Value)
                {
                    ((RadioButton)m_UI.FindName("Btn" + Key)).IsChecked = true;
                    notMatched = false;
                }
            }
            // No preset matched, so the current curve is shown as User Define.
            if (notMatched)
            {
                m_BtnUserDefine.IsChecked = true;
            }
        }
        /// <summary>
        /// Fills the profile list with the names of all files in m_ProfilePath and selects the
        /// first. It returns 0 on success, 1 when the folder does not exist and 2 when no file
        /// array comes back. Names include any extension and come in the order the file system
        /// returns them.
        /// </summary>
        private int LoadEQProfileList()
        {
            DirectoryInfo dirInfo;
            FileInfo[] fileInfo;

            dirInfo = new DirectoryInfo(m_ProfilePath);

            if ((dirInfo == null) || (!dirInfo.Exists)) return 1;

            fileInfo = dirInfo.GetFiles("*");

            if (fileInfo == null) return 2;

            // The list is cleared only after both checks pass, so on a return of 1 or 2 the
            // earlier entries stay.
            m_EQProfileList.Items.Clear();

            for (int i = 0; i < fileInfo.Length; i++)
            {
                m_EQProfileList.Items.Add(fileInfo[i].Name);
            }
            // When items exist, selecting index 0 raises SelectionChanged, which is why
            // EventHandlerMapping detaches that handler around this call.
            m_EQProfileList.SelectedIndex = 0;

            return 0;
        }
        /// <summary>
        /// Adds nothing of its own; teardown is left to the base class.
        /// </summary>
        public override void UnloadUI(object sender, RoutedEventArgs e)
        {
            base.UnloadUI(sender, e);
        }

        /// <summary>
        /// Each slider handler does the same two steps for its band. It first checks User Define,
        /// since a value moved by hand no longer tracks a preset. It then stores the slider
        /// position as an int. Convert.ToInt32 rounds halves to even, so 2.5 is stored as 2 and 3.5
        /// as 4.
        /// </summary>
        private void Hz30_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            m_BtnUserDefine.IsChecked = true;
            // The format provider plays no part in a double-to-int conversion; only the number
            // matters.
            GlobalClass.SetPropertyValue(DevInfo, "EQ_Slider1", Convert.ToInt32(e.NewValue, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
        }

        private void Hz60_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            m_BtnUserDefine.IsChecked = true;
            GlobalClass.SetPropertyValue(DevInfo, "EQ_Slider2", Convert.ToInt32(e.NewValue, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
        }

        private void Hz120_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            m_BtnUserDefine.IsChecked = true;
            GlobalClass.SetPropertyValue(DevInfo, "EQ_Slider3", Convert.ToInt32(e.NewValue, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
        }

        private void Hz250_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            m_BtnUserDefine.IsChecked = true;
            GlobalClass.SetPropertyValue(DevInfo, "EQ_Slider4", Convert.ToInt32(e.NewValue, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
        }

        private void Hz500_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            m_BtnUserDefine.IsChecked = true;
            GlobalClass.SetPropertyValue(DevInfo, "EQ_Slider5", Convert.ToInt32(e.NewValue, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
        }

        private void Hz1K_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            m_BtnUserDefine.IsChecked = true;
            // This is the sixth slider, so it writes EQ_Slider6. The name-to-index pairing here
            // must stay in step with GetUIValue and ApplyEQPredefine.
            GlobalClass.SetPropertyValue(DevInfo, "EQ_Slider6", Convert.ToInt32(e.NewValue, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
        }

        private void Hz2K_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            m_BtnUserDefine.IsChecked = true;
            GlobalClass.SetPropertyValue(DevInfo, "EQ_Slider7", Convert.ToInt32(e.NewValue, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
        }

        private void Hz4K_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            m_BtnUserDefine.IsChecked = true;
            GlobalClass.SetPropertyValue(DevInfo, "EQ_Slider8", Convert.ToInt32(e.NewValue, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
        }

        private void Hz8K_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            m_BtnUserDefine.IsChecked = true;
            GlobalClass.SetPropertyValue(DevInfo, "EQ_Slider9", Convert.ToInt32(e.NewValue, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
        }

        private void Hz16K_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            m_BtnUserDefine.IsChecked = true;
            // This is the last band, EQ_Slider10, matching preset index 9.
            GlobalClass.SetPropertyValue(DevInfo, "EQ_Slider10", Convert.ToInt32(e.NewValue, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
        }
        
        /// <summary>
        /// Writes all ten values of the named preset to the device properties in slider order.
        /// Nothing here moves the sliders, so no ValueChanged fires. In this code, GetUIValue is
        /// the path that copies the properties into the sliders.
        /// </summary>
        private void ApplyEQPredefine(string PredefineName)
        {
            // An unknown name throws KeyNotFoundException. Every caller below passes a literal key
            // from the constructor's table.
            int[] eq = m_Predefine_EQ[PredefineName];
            // For example, "Bass" writes 11 to EQ_Slider1, 7 to EQ_Slider2 and so on, down to -2
            // for EQ_Slider10.
            GlobalClass.SetPropertyValue(DevInfo, "EQ_Slider1", eq[0], null);
            GlobalClass.SetPropertyValue(DevInfo, "EQ_Slider2", eq[1], null);
            GlobalClass.SetPropertyValue(DevInfo, "EQ_Slider3", eq[2], null);
            GlobalClass.SetPropertyValue(DevInfo, "EQ_Slider4", eq[3], null);
            GlobalClass.SetPropertyValue(DevInfo, "EQ_Slider5", eq[4], null);
            GlobalClass.SetPropertyValue(DevInfo, "EQ_Slider6", eq[5], null);
            GlobalClass.SetPropertyValue(DevInfo, "EQ_Slider7", eq[6], null);
            GlobalClass.SetPropertyValue(DevInfo, "EQ_Slider8", eq[7], null);
            GlobalClass.SetPropertyValue(DevInfo, "EQ_Slider9", eq[8], null);
            GlobalClass.SetPropertyValue(DevInfo, "EQ_Slider10", eq[9], null);
        }

        /// <summary>
        /// Each preset handler only forwards its key. The key string, the dictionary entry and the
        /// button name must all be spelled alike.
        /// </summary>
        private void BtnDefault_Click(object sender, RoutedEventArgs e)
        {
            ApplyEQPredefine("Default");
        }

        private void BtnDance_Click(object sender, RoutedEventArgs e)
        {
            ApplyEQPredefine("Dance");
        }

        private void BtnBass_Click(object sender, RoutedEventArgs e)
        {
            ApplyEQPredefine("Bass");
        }

        private void BtnTremble_Click(object sender, RoutedEventArgs e)
        {
            // The key is spelled Tremble, as in the table and in the button name BtnTremble, and
            // all three spellings must agree.
            ApplyEQPredefine("Tremble");
        }

        private void BtnLive_Click(object sender, RoutedEventArgs e)
        {
            ApplyEQPredefine("Live");
        }

        private void BtnRock_Click(object sender, RoutedEventArgs e)
        {
            ApplyEQPredefine("Rock");
        }

        private void BtnSoftRock_Click(object sender, RoutedEventArgs e)
        {
            ApplyEQPredefine("SoftRock");
        }

        private void BtnJazz_Click(object sender, RoutedEventArgs e)
        {
            ApplyEQPredefine("Jazz");
        }

        private void BtnMetal_Click(object sender, RoutedEventArgs e)
        {
            ApplyEQPredefine("Metal");
        }

        private void BtnRap_Click(object sender, RoutedEventArgs e)
        {
            ApplyEQPredefine("Rap");
        }

        private void BtnClassic_Click(object sender, RoutedEventArgs e)
        {
            ApplyEQPredefine("Classic");
        }

        private void BtnVocal_Click(object sender, RoutedEventArgs e)
        {
            ApplyEQPredefine("Vocal");
        }

        private void BtnEnableEQ_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool. Convert.ToUInt32 turns true into 1 and false or null
            // into 0, which is stored as Enable_EQ_GFX. GetUIValue later turns it back into a
            // check state.
            GlobalClass.SetPropertyValue(DevInfo, "Enable_EQ_GFX", Convert.ToUInt32(m_BtnEnableEQ.IsChecked, GlobalClass.NumberFormatBy_enUS.NumberFormat), null);
        }

        /// <summary>
        /// Picking a profile is routed to the User Define click handler with a null sender and null
        /// args, so that handler must not use either.
        /// </summary>
        private void EQProfileList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            BtnUserDefine_Click(null, null);
        }
   
        /// <summary>
        /// Must run before GetUIValue. It looks up every named control in m_UI, prepares the
        /// profile folder and wires the handlers. Each event gets -= before +=, so calling this
        /// more than once still leaves one subscription per handler, because removing a handler
        /// that is not attached does nothing. It returns 0.
        /// </summary>
        public override int EventHandlerMapping()
        {
            // The casts assume the XAML holds controls of exactly these names and types. A missing
            // name gives null from FindName, and the first use of that field below fails.
            m_cHz30 = (Slider)m_UI.FindName("Hz30");
            m_cHz60 = (Slider)m_UI.FindName("Hz60");
            m_cHz120 = (Slider)m_UI.FindName("Hz120");
            m_cHz250 = (Slider)m_UI.FindName("Hz250");
            m_cHz500 = (Slider)m_UI.FindName("Hz500");
            m_cHz1K = (Slider)m_UI.FindName("Hz1K");
            m_cHz2K = (Slider)m_UI.FindName("Hz2K");
            m_cHz4K = (Slider)m_UI.FindName("Hz4K");
            m_cHz8K = (Slider)m_UI.FindName("Hz8K");
            m_cHz16K = (Slider)m_UI.FindName("Hz16K");
            m_BtnDefault = ((RadioButton)m_UI.FindName("BtnDefault"));
            m_BtnDance = ((RadioButton)m_UI.FindName("BtnDance"));
            m_BtnBass = ((RadioButton)m_UI.FindName("BtnBass"));
            m_BtnTremble = ((RadioButton)m_UI.FindName("BtnTremble"));
            m_BtnLive = ((RadioButton)m_UI.FindName("BtnLive"));
            m_BtnRock = ((RadioButton)m_UI.FindName("BtnRock"));
            m_BtnSoftRock = ((RadioButton)m_UI.FindName("BtnSoftRock"));
            m_BtnJazz = ((RadioButton)m_UI.FindName("BtnJazz"));
            m_BtnMetal = ((RadioButton)m_UI.FindName("BtnMetal"));
            m_BtnRap = ((RadioButton)m_UI.FindName("BtnRap"));
            m_BtnClassic = ((RadioButton)m_UI.FindName("BtnClassic"));
            m_BtnVocal = ((RadioButton)m_UI.FindName("BtnVocal"));
            m_BtnEnableEQ = ((CheckBox)m_UI.FindName("BtnEnableEQ"));
            m_BtnSave = (Button)m_UI.FindName("BtnSave");
            m_BtnUserDefine = (RadioButton)m_UI.FindName("BtnUserDefine");
            m_BtnDelete = (Button)m_UI.FindName("BtnDelete");
            m_EQProfileName = (TextBox)m_UI.FindName("EQProfileName");

            DirectoryInfo dirInfo;               
            // For example, with ALLUSERSPROFILE set to C:\ProgramData, the folder is
            // C:\ProgramData\FaceLift\EffectPlugins\apoSpeakerEQ\.
            m_ProfilePath = Environment.GetEnvironmentVariable("ALLUSERSPROFILE") + "\\FaceLift\\EffectPlugins\\apoSpeakerEQ\\";
            dirInfo = new DirectoryInfo(m_ProfilePath);
            // The folder is created on first use so that LoadEQProfileList finds an existing
            // folder.
            if (!dirInfo.Exists) { dirInfo.Create(); }
            // For the example path, the part after the drive colon is 49 characters long, so
            // MaxLength is 255 - 50 = 205. Split(':')[1] requires the path to contain a colon.
            m_EQProfileName.MaxLength = 255 - (m_ProfilePath.Split(':')[1].Length + 1);   //檔名最大長度 255, path 長度須扣掉
            // The focus handlers are detached and then attached, so repeated mapping keeps one of
            // each.
            m_EQProfileName.GotFocus -= EQProfileName_GotFocus;
            m_EQProfileName.GotFocus += EQProfileName_GotFocus;
            m_EQProfileName.LostFocus -= EQProfileName_LostFocus;
            m_EQProfileName.LostFocus += EQProfileName_LostFocus;
            // Looked up here because LoadEQProfileList, called below, fills this control.
            m_EQProfileList = (ComboBox)m_UI.FindName("EQProfileList");

            m_cHz30.ValueChanged -= Hz30_ValueChanged;
            m_cHz60.ValueChanged -= Hz60_ValueChanged;
            m_cHz120.ValueChanged -= Hz120_ValueChanged;
            m_cHz250.ValueChanged -= Hz250_ValueChanged;
            m_cHz500.ValueChanged -= Hz500_ValueChanged;
            m_cHz1K.ValueChanged -= Hz1K_ValueChanged;
            m_cHz2K.ValueChanged -= Hz2K_ValueChanged;
            m_cHz4K.ValueChanged -= Hz4K_ValueChanged;
            m_cHz8K.ValueChanged -= Hz8K_ValueChanged;
            m_cHz16K.ValueChanged -= Hz16K_ValueChanged;

            // From here on the slider handlers stay attached; GetUIValue detaches them only while
            // it loads values.
            m_cHz30.ValueChanged += Hz30_ValueChanged;
            m_cHz60.ValueChanged += Hz60_ValueChanged;
            m_cHz120.ValueChanged += Hz120_ValueChanged;
            m_cHz250.ValueChanged += Hz250_ValueChanged;
            m_cHz500.ValueChanged += Hz500_ValueChanged;
            m_cHz1K.ValueChanged += Hz1K_ValueChanged;
            m_cHz2K.ValueChanged += Hz2K_ValueChanged;
            m_cHz4K.ValueChanged += Hz4K_ValueChanged;
            m_cHz8K.ValueChanged += Hz8K_ValueChanged;
            m_cHz16K.ValueChanged += Hz16K_ValueChanged;

            m_BtnDefault.Click -= BtnDefault_Click;
            m_BtnDance.Click -= BtnDance_Click;
            m_BtnBass.Click -= BtnBass_Click;
            m_BtnTremble.Click -= BtnTremble_Click;
            m_BtnLive.Click -= BtnLive_Click;
            m_BtnRock.Click -= BtnRock_Click;
            m_BtnSoftRock.Click -= BtnSoftRock_Click;
            m_BtnJazz.Click -= BtnJazz_Click;
            m_BtnMetal.Click -= BtnMetal_Click;
            m_BtnRap.Click -= BtnRap_Click;
            m_BtnClassic.Click -= BtnClassic_Click;
            m_BtnVocal.Click -= BtnVocal_Click;

            m_BtnDefault.Click += BtnDefault_Click;
            m_BtnDance.Click += BtnDance_Click;
            m_BtnBass.Click += BtnBass_Click;
            m_BtnTremble.Click += BtnTremble_Click;
            m_BtnLive.Click += BtnLive_Click;
            m_BtnRock.Click += BtnRock_Click;
            m_BtnSoftRock.Click += BtnSoftRock_Click;
            m_BtnJazz.Click += BtnJazz_Click;
            m_BtnMetal.Click += BtnMetal_Click;
            m_BtnRap.Click += BtnRap_Click;
            m_BtnClassic.Click += BtnClassic_Click;
            m_BtnVocal.Click += BtnVocal_Click;

            m_BtnEnableEQ.Click -= BtnEnableEQ_Click;
            m_BtnEnableEQ.Click += BtnEnableEQ_Click;
            m_BtnSave.Click -= BtnSave_Click;
            m_BtnSave.Click += BtnSave_Click;
            m_BtnUserDefine.Click -= BtnUserDefine_Click;
            m_BtnUserDefine.Click += BtnUserDefine_Click;
            m_BtnDelete.Click -= BtnDelete_Click;
            m_BtnDelete.Click += BtnDelete_Click;
            // Detached while the list is filled, so the automatic selection of the first file does
            // not run the User Define handler. It is reattached right after, so only later picks
            // by the user do.
            m_EQProfileList.SelectionChanged -= EQProfileList_SelectionChanged;
            LoadEQProfileList();
            m_EQProfileList.SelectionChanged += EQProfileList_SelectionChanged;

            // The base mapping runs last, after this class's controls are wired.
            base.EventHandlerMapping();
            return 0;
        }
        /// <summary>
        /// Clears the name box on every focus, so any earlier text is dropped when the user returns
        /// to the box.
        /// </summary>
        public void EQProfileName_GotFocus(object sender, RoutedEventArgs e)
        {
            m_EQProfileName.Text = "";
        }
    }
}

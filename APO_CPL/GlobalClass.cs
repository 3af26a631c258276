/*
 * Holds the process-wide state and helpers shared by a control panel that reads and writes device
 * properties through ConfLib. Static fields keep the current devices, the skin, language and
 * profile paths, GPIO flags, UI objects, and UI callback delegates that other code assigns and
 * then invokes. GetPropertyValue and SetPropertyValue each overwrite the fields of one shared
 * static request struct, hand it to ConfLib, and, when reading, turn the returned UTF-16 string
 * into the requested type using en-US number rules. Volume helpers convert between a 0 to 100
 * slider value and decibels.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows.Interop;
using System.Threading;
using System.Runtime.InteropServices;
using System.Xml;
using System.Collections.Specialized;

namespace APO_CPL
{
    /// <summary>
    /// Every member is static, so all state here is shared by the whole process rather than held
    /// per instance.
    /// </summary>
    public class GlobalClass
    {
        /* Common */
        public const int CB_COMPONENTTYPE_MANUAL = -1;
        /// <summary>
        /// Component type codes run sequentially from 0 to 9, and MANUAL sits outside that range at
        /// -1.
        /// </summary>
        public const int CB_COMPONENTTYPE_VOLUMEANDMUTE = 0;
        public const int CB_COMPONENTTYPE_AAVOLUME = 1;
        public const int CB_COMPONENTTYPE_AAMUTE = 2;
        public const int CB_COMPONENTTYPE_AAAGC = 3;
        public const int CB_COMPONENTTYPE_AALOUDNESS = 4;
        public const int CB_COMPONENTTYPE_AGC = 5;
        public const int CB_COMPONENTTYPE_LOUDNESS = 6;
        public const int CB_COMPONENTTYPE_SYSTEM_MONITOR = 7;
        public const int CB_COMPONENTTYPE_PLAYWAVE_COMPLETE = 8;
        public const int CB_COMPONENTTYPE_AMPLIFIER = 9;

        /// <summary>
        /// Each event value from 1 to 256 is a distinct power of two, so events can be OR-ed
        /// together and tested by bit; DEFAULT (0) sets no bit.
        /// </summary>
        public const int CB_EVENT_DEFAULT = 0;
        public const int CB_EVENT_DEVICE_ACTIVE = 1;
        public const int CB_EVENT_DEVICE_DISABLED = 2;
        public const int CB_EVENT_DEVICE_NOTPRESENT = 4;
        public const int CB_EVENT_DEVICE_UNPLUGGED = 8;
        public const int CB_EVENT_DEVICE_ADD = 16;
        public const int CB_EVENT_DEVICE_REMOVE = 32;
        public const int CB_EVENT_DEFAULT_DEVICE = 64;
        public const int CB_EVENT_DEVICE_PROPERTY = 128;
        public const int CB_EVENT_DEVICE_FORMAT = 256; //System Device Format Change.

        public const int GET_VALUE_BUFFER_SIZE = 1024;
        public const int SET_VALUE_BUFFER_SIZE = 1024;

        /* Global Class */
        public static IConfigLibrary ConfLib = null;  //CPL library for communicating with j-core.      
        public static Mutex GlobalMutex; //apocpl app process to avoid run twice.
        public static object PropertyCriticalSection = new object(); 
        public static object UILoadCriticalSection = new object(); //ProfilePanel.LoadClickedHandler and UIReload, two critical section need to sync
        public static HwndSource MHWND; //main windows hanlder for WPF window
        public static HwndSourceHook WinProc;

        public static bool IsShutdown = false; // to notice all thread to shuwdown.
        /// <summary>
        /// Number conversions use this culture so a stored string such as "0.5" parses as one half
        /// even when the user's locale uses a comma as the decimal separator.
        /// </summary>
        public static CultureInfo NumberFormatBy_enUS = System.Globalization.CultureInfo.GetCultureInfo("en-US");

        /// <summary>
        /// All three start as empty strings, not null.
        /// </summary>
        public static string ProductId = "", VendorId = "", CurrentDeviceId = ""; //the targetted device.

        public static DEVICEINFO CurrentSpeakerDevInfo;
        public static DEVICEINFO CurrentSpdifOutDevInfo;
        public static DEVICEINFO CurrentHeadPhoneDevInfo;
        public static DEVICEINFO CurrentMicInDevInfo;
        public static DEVICEINFO CurrentLinInDevInfo;
        public static DEVICEINFO CurrentSpdifInDevInfo;
        public static int DefaultRenderDevIndex, DefaultCaptureDevIndex;

        //for update detail jack port description
        public static int CurrentJackItemCount = 0;


        public static ArrayList EndpointList;

        public static ArrayList DevInfoList;
        public static ArrayList ValidDeviceList;

        /* Skin setting */
        public static string SkinName;
        public static string SkinBasePath;           // Skin root folder path
        public static string SkinPath;               // (SkinBasePath + SkinName)

        /* Language setting */
        public static string Language;
        public static string LanguageBasePath;       // Language root folder path
        public static string LanguagePath;           // (LanguageBasePath + Language)

        /* Profile setting */
        public static string ProfileBasePath;        // Profile root folder path

        /* UI callbacks */
        public static pUIReload UIReload;
        public static pProfileBackup ProfileBackup;
        public static pSaveCurrentSettingToProfile SaveCurrentSettingToProfile;
        public static pLoadProfileValue LoadProfileValue;
        public static pUIUpdate UIUpdate;
        public static pShowDefaultFrameContent ShowDefaultFrameContent;
        public static pUpdateEndpointInterface UpdateEndpointInterface;
        public static pModifyProfileImagePath ModifyProfileImagePath;
        public static pLoadUIStyle LoadUIStyle;
        public static pLoadDevice LoadDevice;
        public static pLoadMainPanel LoadMainPanel;
        public static pRemoveAllUIComponentFromVistualTree RemoveAllUIComponentFromVistualTree;
        public static pLoadMainMenu LoadMainMenu;
        public static pLoadPopMenu LoadPopMenu;
        public static pLoadPageContent LoadPageContent;
        public static pLoadEndpointButton LoadEndpointButton;
        public static pChangeSelectDevice ChangeSelectDevice;
        public static pGPIORegister GPIORegister;
        public static pGPIOClose GPIOClose;

        /* UI reload operations */
        public static System.Windows.Threading.DispatcherOperation ReloadUIOperation;
        public static System.Windows.Threading.DispatcherOperation ReloadSkinOperation;
        public static string PreviousSkinName;                    // skin named in AppSetting that does not exist

        /* GPIO (HID buttons and LEDs) */
        public static bool GPIOIsRegistered;
        public static bool GPIORegisterEnter;
        public static bool GPIOCanDoUpdateLED;
        public static bool GPIOHIDGUIDIsOn;
        public static bool GPIOClick;
        public static int GPIOLoadStartDevice;
        public static int GPIOLoadGetCallBack;
        public static int GPIOLoadGetButtonDescription;
        public static IntPtr pGPIOIntPtr;                         // SetLED function of the driver library
        public static IntPtr[] pGPIOButtonIntPtr;                 // one POBVETRA_HIDINFOR per button

        /* UI objects */
        public static ISkinUIElement DialogWelcomeMsg;
        public static ISkinUIElement DialogAppSetting;
        public static ISkinUIElement DialogWindow;
        public static ISkinUIElement DialogENCPromptMsg;
        public static object StatusPanel;
        public static object PeakMeterPanel;
        public static object ProfilePanel;
        public static object DialogMessageBox;
        public static ISkinUIElement MainWindow;
        public static object CurrentSelectedPage;

        /* Other Functions */
        public static void ForceGC()
        {
            // Forces a blocking collection of every generation, not just the young ones.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
        }

        public enum ProgramReturnCode
        {
            /// <summary>
            /// Zero matches the success code returned by the property helpers below.
            /// </summary>
            ERROR_SUCCESS = 0
        }

        /// <summary>
        /// Shared request buffer reused by every get and set call; each call overwrites its fields
        /// before use, and GetValue writes its results back into it through ref.
        /// </summary>
        static public ConfLibProperty PropertyValue = new ConfLibProperty();
        /// <summary>
        /// Returns ConfLib's error code, where 0 means success, or -1 if conversion fails; Value is
        /// left unchanged when the read fails or the returned pointer is zero.
        /// </summary>
        static public int GetPropertyValue(DEVICEINFO DevInfo, string PropertyName, object[] ExtraData, ref object Value, Type type)
        {
            int err = 0;

            PropertyValue.DeviceInfo = DevInfo;

            PropertyValue.ExtraData = ExtraData;
            PropertyValue.PropertyName = PropertyName;
            err = ConfLib.GetValue(ref PropertyValue);
            // The && short-circuits, so Value[0] is inspected only after a successful read;
            // ConfLib places a pointer to a UTF-16 string there.
            if (err == 0 && (IntPtr)PropertyValue.Value[0] != IntPtr.Zero)
            {
                try
                {
                    IntPtr ptr = (IntPtr)PropertyValue.Value[0];

                    string SourceValue = Marshal.PtrToStringUni(ptr);

                    // For example, with type typeof(int) the string "42" becomes the boxed int 42,
                    // while "abc" throws a FormatException, which the catch turns into -1.
                    Value = Convert.ChangeType(SourceValue, type, NumberFormatBy_enUS.NumberFormat);
                }
                catch (System.Exception)
                {
                    err = -1;
                }
            }

            return err;
        }

        /// <summary>
        /// Same read as the overload above, except that Value always ends up set: the converted
        /// value on success, or DefaultValue otherwise. With InitValue true, a failed read also
        /// writes DefaultValue back to the device.
        /// </summary>
        static public int GetPropertyValue(DEVICEINFO DevInfo, string PropertyName, object[] ExtraData, ref object Value, Type type, object DefaultValue, bool InitValue = false)
        {
            int err = 0;

            PropertyValue.DeviceInfo = DevInfo;

            PropertyValue.ExtraData = ExtraData;
            PropertyValue.PropertyName = PropertyName;
            err = ConfLib.GetValue(ref PropertyValue);
            // If ConfLib returns 0 but a zero pointer, the else branch still applies: Value
            // becomes DefaultValue and err stays 0.
            if (err == 0 && (IntPtr)PropertyValue.Value[0] != IntPtr.Zero)
            {
                try
                {
                    IntPtr ptr = (IntPtr)PropertyValue.Value[0];

                    string SourceValue = Marshal.PtrToStringUni(ptr);

                    Value = Convert.ChangeType(SourceValue, type, NumberFormatBy_enUS.NumberFormat);
                }
                catch (System.Exception)
                {
                    Value = DefaultValue;
                    err = -1;
                }
            }
            else
            {
                //read value fail, set default value.
                if (InitValue)
                {
                    // ExtraData is an object[], so it is passed straight through as the params
                    // array, not wrapped in another array; the write's result is ignored, and err
                    // still reports the read.
                    SetPropertyValue(DevInfo, PropertyName, DefaultValue, ExtraData);
                }
                Value = DefaultValue;
            }
            return err;
        }

        /// <summary>
        /// A null Value leaves the request's Value array null; otherwise the value is wrapped in a
        /// one-element array. With no extra arguments, ExtraData is an empty array rather than
        /// null.
        /// </summary>
        static public int SetPropertyValue(DEVICEINFO DevInfo, string PropertyName, object Value, params object[] ExtraData)
        {
            PropertyValue.DeviceInfo = DevInfo;
            PropertyValue.ExtraData = ExtraData;
            PropertyValue.Value = null;
            if (Value != null)
            {
                PropertyValue.Value = new object[1];
                PropertyValue.Value[0] = Value;
            }
            PropertyValue.PropertyName = PropertyName;
            // The struct is passed by value here, so ConfLib gets a copy and cannot change the
            // shared buffer.
            return ConfLib.SetValue(PropertyValue);
        }

        // Convert between slider scalar (0 ~ 100) and decibel dB
        public static float GetVolumeScalarByDecibel(float MinGain, float MaxGain, float Decibel)
        {
            // Converts decibels to a linear amplitude with 10^(dB/20), then measures its position
            // between MinGain and MaxGain in hundredths of that range. For example, with MinGain
            // 0, MaxGain 1 and -6.02 dB, the level is about 0.5, giving a scalar of 50.
            float DecibelToLevel = (float)Math.Pow(10, (Decibel / 20));
            // If MinGain equals MaxGain, this is 0, and the float division below gives Infinity or
            // NaN instead of throwing.
            float UnitOfScalar = ((MaxGain - MinGain) / 100);

            return ((DecibelToLevel - MinGain) / UnitOfScalar);
        }
        /// <summary>
        /// Inverse of the function above: it maps the scalar back to a linear level, then to
        /// 20*log10(level). For example, with a range of 0 to 1, a scalar of 50 gives level 0.5, or
        /// about -6.02 dB; a scalar of 0 with MinGain 0 gives log10(0), which is -Infinity.
        /// </summary>
        public static float GetDecibelByVolumeScalar(float MinGain, float MaxGain, float Scalar)
        {
            float UnitOfScalar = ((MaxGain - MinGain) / 100);
            return (20 * (float)Math.Log10(MinGain + (UnitOfScalar * Scalar)));
        }

        public static string XamlEncoder(string SourceString)
        {
            string StrBackup = SourceString;

            // The ampersand must be replaced first. If it came later, the "&" inside an already
            // produced "&lt;" would be turned into "&amp;lt;".
            StrBackup = StrBackup.Replace("&", "&amp;");
            StrBackup = StrBackup.Replace("<", "&lt;");
            StrBackup = StrBackup.Replace(">", "&gt;");
            StrBackup = StrBackup.Replace("\"", "&quot;");

            return StrBackup;
        }
    }

    /// <summary>
    /// These values run sequentially and are not bit flags; DEVICE_STATE_ACTIVE is only another
    /// name for Active (1).
    /// </summary>
    public enum DEVICESTATE : uint
    {
        UnknowState = 0x0,
        Active = 0x1,
        DEVICE_STATE_ACTIVE = Active,
        Nopresent = 0x2,
        Disabled = 0x3,
        Unplugged = 0x4
    };
    /// <summary>
    /// RenderingDevice and Output are aliases equal to eRender (0), and EDataFlow_enum_count
    /// evaluates to 3.
    /// </summary>
    public enum EDataFlow
    {
        eRender,
        eCapture,
        eAll,
        EDataFlow_enum_count,
        RenderingDevice = eRender, Output = eRender
    };
    public enum ERole
    {
        eConsole,
        eMultimedia,
        eCommunications,
        ERole_enum_count
    };
    /// <summary>
    /// Warning, OK, Prompt and Information all share MsgWarning's value, so they compare equal and
    /// cannot be told apart once stored.
    /// </summary>
    public enum MessageType
    {
        MsgWarning,
        MsgError,
        MsgConfirmed,
        Warning = MsgWarning, Error = MsgError, Confirm = MsgConfirmed, OK = MsgWarning, Prompt = MsgWarning, Information = MsgWarning
    }
    public enum FormFactor
    {
        UnknowJack,
        Speakers,
        Mic,
        Line,
        SPDIF,
        Aux,
        CDPlayer,
        Headphone,
        StereoMix,
        HDMI
    };

    /// <summary>
    /// Being a struct, assigning it copies every field, which is why GetValue takes it by ref in
    /// order to hand back its results.
    /// </summary>
    public struct ConfLibProperty
    {
        public DEVICEINFO DeviceInfo;
        public string PropertyName;
        public object[] Value;
        public object[] ExtraData;
    }

    //Reload and update for new device
    public delegate void pUIUpdate(int ComponentType, uint EventId);
    public delegate void pUIReload();
    public delegate void pShowDefaultFrameContent();

    /// <summary>
    /// Carries the same ComponentType and EventId pair as pUIUpdate, plus two leading integers.
    /// </summary>
    public delegate void pRegCallbackRoutine(int Type, int Id, int ComponentType, uint EventId);

    #region BackendCPL dedicated
    public delegate void pDispatchThread();
    public delegate void pShowWelcomeDialog();

    //Profile structure
    public struct ProfileProperty
    {
        /// <summary>
        /// Describes one profile entry, meaning the device, the nested tag names, and the effect
        /// and attribute it sets, with the value kept as a string.
        /// </summary>
        public DEVICEINFO DeviceInfo;
        public NameValueCollection TagNest;
        public string apoEffectName;
        public string attributeName;
        public string value;
        public object[] extraData;
    }

    public delegate void pSaveCurrentSettingToProfile(string FileName, string ProfileName);
    /// <summary>
    /// Returns an int status, in line with the property helpers' return codes.
    /// </summary>
    public delegate int pLoadProfileValue(string ProfilePath, XmlNodeList ProfileRoot);
    public delegate void pProfileBackup();

    #endregion
}

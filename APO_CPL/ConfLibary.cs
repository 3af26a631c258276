/*
 * Reads and writes settings in XML profile documents and passes device properties to and from a
 * native configuration library. The abstract base holds the XML helpers: FindXmlNode walks or
 * builds a nested element path, and the get/set helpers read or write one attribute on the node it
 * finds. ConfLibary's constructor loads osConfLib.dll for the running Windows version, calls its
 * Init export, binds each export to a delegate, and then allocates four unmanaged buffers that it
 * reuses. GetValue and SetValue hold one shared lock, pack the property arguments into those
 * buffers with CopyPropertyDataToPointer, and call the single PropertyControl export. m_isInit is
 * set only when all of these steps succeed.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using System.Runtime.InteropServices;
using System.IO;
using System.Collections.Specialized;
using System.Windows.Forms;


namespace APO_CPL
{
    /// <summary>
    /// Declares the device, property, test-sound and GPIO operations that a subclass binds to a
    /// native library, and provides XML profile helpers that need no native code. Every method
    /// returns an int status, and the shown code uses 0 for success.
    /// </summary>
    public abstract class IConfigLibrary
    {
        public ArrayList DeviceList;
        public System.Collections.Generic.Dictionary<string, string> m_PropertyList;

        /// <summary>
        /// ConfLibary appends the devices it finds to the caller's list and does not clear it
        /// first, so a reused list keeps its old entries.
        /// </summary>
        public abstract int GetDeviceList(ref System.Collections.ArrayList deviceList);

        public abstract int GetValue(ref ConfLibProperty propertyValue);

        public abstract int SetValue(ConfLibProperty propertyValue);
        public abstract int PlayTestSound(string wFileName, uint ChannelMask, DEVICEINFO DevInfo);
        public abstract int StopTestSound();
        public abstract int CloseTestSound();
        public abstract int ShowAsioPanel();
        public abstract int RegisterCallbackFunction(pRegCallbackRoutine RegCallbackRoutine, IntPtr hWnd);
        public abstract int StartDevice(pGPIOCallBack GPIOCallBack, string VendorId, string ProductId);
        public abstract int GetCallBack(ref IntPtr SetLEDCallBack);
        public abstract int GetButtonDescription(IntPtr SetLEDCallBack, uint DeviceId);
        public abstract int CloseGPIO();
        /// <summary>
        /// The base constructor runs before the ConfLibary constructor body, so BuildPropertyList
        /// executes even when loading the native library fails later.
        /// </summary>
        public IConfigLibrary()
        {
            BuildPropertyList();
        }
    
        /// <summary>
        /// Maps each property name to a sequential index string, so the first effect starts at "0"
        /// and the last entry gets "59". Dictionary.Add throws ArgumentException on a duplicate
        /// key, so listing a name twice would make every construction throw.
        /// </summary>
        private void BuildPropertyList()
        {
            Dictionary<string, string> PropertyList = new Dictionary<string, string>();
            PropertyList.Add("", "");
            PropertyList.Add("Enable_EQ_GFX","0");		 
            PropertyList.Add("EQ_Slider1","1"); 		
            PropertyList.Add("EQ_Slider2","2"); 
            PropertyList.Add("EQ_Slider3","3");
            PropertyList.Add("EQ_Slider4","4"); 		
            PropertyList.Add("EQ_Slider5","5"); 		
            PropertyList.Add("EQ_Slider6","6"); 		
            PropertyList.Add("EQ_Slider7","7");	
            PropertyList.Add("EQ_Slider8","8"); 		
            PropertyList.Add("EQ_Slider9","9"); 		
            PropertyList.Add("EQ_Slider10","10");

            // The indices continue across the groups: the ten EQ sliders end at "10", and this
            // group starts at "11".
            PropertyList.Add("Enable_BM_GFX","11");
            PropertyList.Add("BM_Slider_Frequency","12");
            PropertyList.Add("BM_LargeSpeaker","13");
            PropertyList.Add("SpeakerDelay_C","14");
            PropertyList.Add("SpeakerDelay_S","15");
            PropertyList.Add("SpeakerDelay_B","16");

            PropertyList.Add("Enable_DDL_GFX","17");

            PropertyList.Add("Enable_DHDVS_LFX","18");
            PropertyList.Add("DH_Mode","19");
            PropertyList.Add("DVS_Mode","20");

            PropertyList.Add("Enable_SURRSENS_LFX","21");
            PropertyList.Add("Enable_SURRSENS_USEHP","22");
            PropertyList.Add("SURRSENS_EXPFACTOR","23");
            PropertyList.Add("ENABLE_NEOPC_FOR_SURRSENS","24");
            PropertyList.Add("ENABLE_SURRSENS_BASSENHANCEMENT","25");
            PropertyList.Add("SURRSENS_BASSENHANCEMENT_GAIN","26");
            PropertyList.Add("ENABLE_SURRSENS_DIALOGCLARITY","27");
            PropertyList.Add("SURRSENS_DIALOGCLARITY_GAIN","28");

            PropertyList.Add("Enable_PLIIX_LFX","29");
            PropertyList.Add("PLIIX_SLIDER_DIMENSION","30");
            PropertyList.Add("PLIIX_SLIDER_CENTERWIDTH","31");
            PropertyList.Add("PLIIX_MODE","32");
            PropertyList.Add("PLIIX_PANORAMA","33");

            PropertyList.Add("Enable_NEOPC_LFX","34");
            PropertyList.Add("NEOPC_SLIDER_DIMENSION","35");
            PropertyList.Add("NEOPC_SLIDER_CENTERGAIN","36");
            PropertyList.Add("NEOPC_MODE","37");

            PropertyList.Add("Enable_SS_LFX","38");
            PropertyList.Add("SS_LF_ANGLE","39");
            PropertyList.Add("SS_C_ANGLE","40");
            PropertyList.Add("SS_RF_ANGLE","41");
            PropertyList.Add("SS_RS_ANGLE","42");
            PropertyList.Add("SS_RB_ANGLE","43");
            PropertyList.Add("SS_LB_ANGLE","44");
            PropertyList.Add("SS_LS_ANGLE","45");
            PropertyList.Add("SS_LF_DIST","46");
            PropertyList.Add("SS_C_DIST","47");
            PropertyList.Add("SS_RF_DIST","48");
            PropertyList.Add("SS_RS_DIST","49");
            PropertyList.Add("SS_RB_DIST","50");
            PropertyList.Add("SS_LB_DIST","51");
            PropertyList.Add("SS_LS_DIST","52");
            PropertyList.Add("SS_LFE_DIST","53");

            PropertyList.Add("Enable_VOCALCANCEL_GFX","54");
            PropertyList.Add("VOCALCANCEL_LEVEL","55");
            PropertyList.Add("Enable_KEYSHIFT_GFX","56");
            PropertyList.Add("KEYSHIFT_LEVEL","57");

            PropertyList.Add("Enable_MICEFFECTS_LFX","58");
            PropertyList.Add("MICARRAY_BEAMWIDTH","59");
        }
        public int ApplyProfile(System.Xml.XmlDocument profile)
        {
            return 0;
        }
        /**
           SaveProfileToFile
           save sXmlProfile to default file

           Return :
             0 : Success
             Other : Please check the error code in spec
        */
        public int SaveProfileToFile(XmlDocument profile, string filename)
        {
            // XmlDocument.Save throws on a bad path, missing access rights or an I/O error, and
            // each of these becomes the same code 1.
            try
            {
                profile.Save(filename);
            }
            catch (Exception)
            {
                return 1;
            }
            return 0;
        }
        /**
             LoadProfile 	
             Load the Profile from file.

             Return :
             0 : Success
             Other : Please check the error code in spec
         */
        public int LoadProfile(ref XmlDocument profile,string filename)
        {
            // Every failure to load, including a missing file or malformed XML, is reduced to code
            // 1.
            try
            {
                profile.Load(filename);
            }
            catch (Exception)
            {
                return 1;
            }
            return 0;
        }
        /**
		SetValueToProfile 
		deliver the property value to profile.

		Return :
		0 : Success
		Other : Please check the profile.cs
         */
        public int SetValueToProfile(ProfileProperty propertyValue, ref XmlDocument profile)
        {
            // With autoCreate true, any missing element on the TagNest path is built before the
            // attribute is written. The search starts at profile.FirstChild rather than the
            // document, so an empty document throws NullReferenceException here.
            XmlNode profilenode = FindXmlNode(profile,propertyValue.TagNest, 0, 0, profile.FirstChild, profile.FirstChild.ChildNodes, true);
            // SetAttribute overwrites an existing attribute of that name or appends a new one, and
            // any nonzero result is reported as 1.
            if ((SetAttribute(profile,ref profilenode, propertyValue.attributeName, propertyValue.value, true)) != 0)
                return 1;
            return 0;
        }

        /**
            GetValueFromProfile 	
            Get property value from profile.

            Return :
            0 : Success
            Other : Please check the profile.cs
        */
        public int GetValueFromProfile(ref ProfileProperty propertyValue,XmlDocument profile)
        {

            // With autoCreate false, the profile is never changed. A missing element at any level
            // of TagNest gives 1, and an element without the requested attribute gives 2.
            XmlNode node = FindXmlNode(profile,propertyValue.TagNest, 0, 0, profile.FirstChild, profile.FirstChild.ChildNodes, false);
            if (node == null)
                return 1;
            propertyValue.value=GetAttribute(node, propertyValue.attributeName);
            if (propertyValue.value == null)
                return 2;
            return 0;

        }

        /// <summary>
        /// Returns the value of the first attribute whose name matches exactly, or null when there
        /// is none. XmlNode.Attributes is null for non-element nodes such as text, so node must be
        /// an element.
        /// </summary>
        public string GetAttribute(XmlNode node,string attributeName)
        {
            for (int i = 0; i < node.Attributes.Count; i++)
            {
                if (node.Attributes[i].Name == attributeName)
                    return node.Attributes[i].Value;
            }
            return null;
        }
        /// <summary>
        /// Always appends an attribute and never looks for an existing one.
        /// XmlAttributeCollection.Append removes an attribute of the same name before adding the
        /// new one at the end. The codes are 1 for a null document, 2 for a failed creation, 3 for
        /// a null node and 4 for a failed append.
        /// </summary>
        public int CreateAttributeToNode(XmlDocument profile, ref XmlNode node, string attributeName, string value)
        {
            if(profile==null)		return 1;
            XmlAttribute attribute = profile.CreateAttribute(attributeName);
            if(attribute==null)      return 2;
            attribute.Value = value;
            if (node == null) return 3;
            if (node.Attributes.Append(attribute) == null) return 4;
            return 0;
        }


        /**
         CreateElementToProfile	
         Create a new node to Profile

         Return :
         0 : Success
         Other : Please check the error code in spec
         */
        public int CreateElementToProfile(ref XmlDocument profile, string tagName)
        {
            // The element is appended to the document itself. An XmlDocument allows only one
            // document element, so a call on a profile that already has a root throws
            // InvalidOperationException instead of returning a code.
            if(profile==null)		return 1;
            XmlElement newElem=profile.CreateElement(tagName);
            if(newElem==null)		return 2;
            if(profile.AppendChild(newElem)==null)		return 3;
            return 0;
        }

        /// <summary>
        /// node must be a non-null element. A matching attribute is updated in place and returns 0.
        /// When no attribute matches, autoCreate decides between appending a new one, which returns
        /// 0, and returning 1 without changing anything.
        /// </summary>
        public  int SetAttribute(XmlDocument profile,ref XmlNode node, string attributeName, string value, bool autoCreate)
        {
            for (int i = 0; i < node.Attributes.Count; i++)
            {
                if (node.Attributes[i].Name == attributeName)
                {
                    node.Attributes[i].Value = value;
                    return 0;
                }
            }

            if (autoCreate)
            {
                XmlAttribute attribute = profile.CreateAttribute(attributeName);
                attribute.Value = value;
                if (node.Attributes.Append(attribute) != null)
                    return 0;

            }
            return 1;

        }

        /// <summary>
        /// Each key of tagName is an element name, given in order from outermost to innermost, and
        /// its value must equal that element's "Name" attribute. tagIndex selects the level and
        /// nodeIndex the sibling being tested. Example: the path {Device:"Spk", Effect:"EQ"} under
        /// a root with no children creates &lt;Device Name="Spk"/&gt;, then &lt;Effect
        /// Name="EQ"/&gt; inside it, and returns the Effect element. NameValueCollection joins the
        /// values of a repeated key with commas, so one element name cannot appear at two levels of
        /// a path.
        /// </summary>
        public  XmlNode FindXmlNode(XmlDocument profile, NameValueCollection tagName, int tagIndex, int nodeIndex, XmlNode parentNode, XmlNodeList nodes, bool autoCreate)
        {
            // All siblings have been checked without a match and nothing may be created, so the
            // path does not exist.
            if ((nodeIndex == nodes.Count) && (!autoCreate))
                return null;

            // The branch runs when the current parent is empty or its siblings are exhausted. It
            // creates the element for the current level and gives it the required Name attribute.
            if ((parentNode.HasChildNodes == false || (nodeIndex == nodes.Count)) && (autoCreate))
            {
                XmlElement elem = profile.CreateElement(tagName.AllKeys[tagIndex]);
                XmlAttribute attrNode=profile.CreateAttribute("Name");
                attrNode.Value=tagName[tagName.Keys[tagIndex]];
                elem.Attributes.Append(attrNode);
                parentNode.AppendChild(elem);

                // tagIndex is advanced in place. When it reaches Count, the element just appended,
                // which is the parent's last child, is the target.
                if ((tagIndex = tagIndex + 1) == tagName.Count)
                    return parentNode.ChildNodes[parentNode.ChildNodes.Count - 1];

                // The new element has no children, so the next call goes straight back into this
                // branch and builds the rest of the path one level at a time.
                return FindXmlNode(profile, tagName, tagIndex, 0, parentNode.ChildNodes[parentNode.ChildNodes.Count - 1], parentNode.ChildNodes[parentNode.ChildNodes.Count - 1].ChildNodes, autoCreate);
            }


            else
            {
                if (nodes[nodeIndex].Name == tagName.Keys[tagIndex])
                {
                    bool isFound = false;
                    // Sibling elements with the same tag are told apart only by their Name
                    // attribute. An element whose tag matches but whose Name differs is skipped.
                    foreach (XmlAttribute attribute in nodes[nodeIndex].Attributes)
                    {
                        if (attribute.Name == "Name" && attribute.Value == tagName[tagName.Keys[tagIndex]])
                        {
                            isFound = true;
                            break;
                        }

                    }
                    if (isFound)
                    {
                        // A match at the last level returns that node. Otherwise the search moves
                        // down into the node's children and starts again at index 0.
                        if ((tagIndex = tagIndex + 1) == tagName.Count)
                            return nodes[nodeIndex];
                        return FindXmlNode(profile, tagName, tagIndex, 0, nodes[nodeIndex], nodes[nodeIndex].ChildNodes, autoCreate);

                    }
                }

                // Each sibling that does not match adds one recursion level, so the stack depth
                // grows with the number of siblings scanned at each level.
                return FindXmlNode(profile, tagName, tagIndex, ++nodeIndex, parentNode, nodes, autoCreate);
            }

        }
    }
}
namespace APO_CPL
{
    /// <summary>
    /// Implements IConfigLibrary by forwarding each operation to a delegate bound from
    /// osConfLib.dll. Property values travel through the unmanaged buffers that the constructor
    /// allocates.
    /// </summary>
    public class ConfLibary : IConfigLibrary
    {
        /// <summary>
        /// No CharSet is given, so these imports marshal strings as ANSI. That matches
        /// GetProcAddress, which takes export names only as ANSI strings.
        /// </summary>
        [DllImport("kernel32.dll")]
        internal static extern IntPtr LoadLibrary(string dllname);
        [DllImport("kernel32.dll")]
        internal static extern IntPtr GetProcAddress(IntPtr hModule, string procname);
        [DllImport("kernel32.dll")]
        public static extern uint GetLastError();
        [DllImport("kernel32.dll")]
        public static extern Int32 CloseHandle(IntPtr hObject);
        [DllImport("User32.dll", SetLastError = true)]
        public static extern IntPtr RegisterDeviceNotificationW(IntPtr hRecipient, ref DEV_BROADCAST_DEVICEINTERFACE NotificationFilter, UInt32 Flags);
        [DllImport("User32.dll", SetLastError = true)]
        public static extern IntPtr FindWindow(String lpClassName, String lpWindowName);
        [DllImport("User32.dll", SetLastError = true)]
        public static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam, IntPtr lParam);
        [DllImport("User32.dll", SetLastError = true)]
        public static extern Boolean EnumThreadWindows(UInt32 dwThreadId, EnumWindowsProc lpfn, IntPtr lParam);
        [DllImport("User32.dll", SetLastError = true)]
        public static extern UInt32 RegisterWindowMessage(String lpString);
        [DllImport("User32.dll", SetLastError = true)]
        public static extern Boolean SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, UInt32 SetWindowPosFlags);
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr OpenProcess(UInt32 dwDesiredAccess, Int32 bInheritHandle, UInt32 dwProcessId);
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern Int32 TerminateProcess(IntPtr hProcess, UInt32 uExitCode);
        [DllImport("User32.dll", SetLastError = true)]
        public static extern Boolean EnumWindows(EnumWindowsProc lpEnumFunc, Int32 lParam);
        [DllImport("User32.dll", SetLastError = true)]
        public static extern IntPtr GetParent(IntPtr hWnd);
        [DllImport("User32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern Int32 GetWindowText(IntPtr hWnd, System.Text.StringBuilder lpString, Int32 nMaxCount);
        [DllImport("User32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern Int32 GetClassName(IntPtr hWnd, System.Text.StringBuilder lpClassName, Int32 nMaxCount);

        public const UInt32 EVTATIX_DEVICE_DEFAULT = (0x0801);
        public const UInt32 EVTATIX_DEVICE_8788 = (0x1029);
        public const UInt32 EVTATIX_DEVICE_U108 = (0x1030);
        /// <summary>
        /// These values lie in the WM_USER private message range, 0x0400 and above, at 0x401 and
        /// 0x402.
        /// </summary>
        public const Int32 WM_EXIT_CPL = 0x0400 + 1;
        public const Int32 WM_SHOW_CPL = 0x0400 + 2;
        /// <summary>
        /// Under Win32 enumeration rules, the callback returns true to continue enumerating and
        /// false to stop.
        /// </summary>
        public delegate Boolean EnumWindowsProc(IntPtr hWnd, IntPtr lParam);
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct SP_DEVICE_INTERFACE_DETAIL_DATA
        {
            public UInt32 cbSize;
            public String DevicePath;
        }
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CM_DEVICE_INTERFACE
        {
            public IntPtr pDeviceInterface;
            public UInt32 DeviceType;
        }
        /// <summary>
        /// Each delegate must match the calling convention and parameter layout of its native
        /// export. String arguments are passed as pointers to UTF-16 text.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate int osCloseTestSound();
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate int osCreateDeviceList();
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate int osGetDeviceById(int type, int id, ref IntPtr DeviceList);
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate int osGetDeviceCount(int type);
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate int osGetDeviceListSize(int type);
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate int osInit();
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate int osPlayTestSound(string FileName, uint ChannelMask, DEVICEINFO DevInfo);
        /// <summary>
        /// RorW is 0 when GetValue reads and 1 when SetValue writes. Value and ExtraData are passed
        /// as pointers to the IntPtr fields that hold the buffer addresses.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate int osPropertyControl(DEVICEINFO DevInfo, string PropertyName, ref IntPtr Value, ref IntPtr ExtraData, byte RorW);
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate int osRegisterCallbackFunction(pRegCallbackRoutine RegCallbackRoutine, IntPtr hWnd);
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate int osSetDeviceListMapping();
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate int osShowAsioPanel();
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate int osStopTestSound();
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate int osStartDevice(pGPIOCallBack GPIOCallBack, string VendorId, string ProductId);
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate int osGetCallBack(ref IntPtr SetLEDCallBack);
        /// <summary>
        /// The native side returns, through its out parameters, the address of an array of button
        /// pointers and the number of entries in it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate int osGetButtonDescription(IntPtr SetLEDCallBack, uint DeviceId, ref IntPtr ButtonList, ref int ButtonCount);
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate int osCloseGPIO();
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate int osDirectShowNotifyProc();
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate int osRunListen2Device(ACLDEVICEINFO DevInfo);
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate int osStopListen2Device(ACLDEVICEINFO DevInfo);


        /// <summary>
        /// These delegates are assigned in order by LoadSubConfLibrary. Any that were not reached
        /// before a failure stay null, and calling them throws NullReferenceException.
        /// </summary>
        public osGetDeviceById m_osGetDeviceById;
        public osSetDeviceListMapping m_osSetDeviceListMapping;
        public osPropertyControl m_osPropertyControl;
        public osRegisterCallbackFunction m_osRegisterCallbackFunction;
        public osGetDeviceCount m_osGetDeviceCount;
        public osCreateDeviceList m_osCreateDeviceList;
        public osGetDeviceListSize m_osGetDeviceListSize;
        public osPlayTestSound m_osPlayTestSound;
        public osStopTestSound m_osStopTestSound;
        public osCloseTestSound m_osCloseTestSound;
        public osShowAsioPanel m_osShowAsioPanel;
        public osStartDevice m_osStartDevice;
        public osGetCallBack m_osGetCallBack;
        public osGetButtonDescription m_osGetButtonDescription;
        public osCloseGPIO m_osCloseGPIO;
        public osDirectShowNotifyProc m_osDirectShowNotifyProc;
        public osRunListen2Device m_osRunListen2Device;
        public osStopListen2Device m_osStopListen2Device;
        

        public IntPtr m_EVTATIXInterface = IntPtr.Zero;
        /// <summary>
        /// These buffers are allocated once and reused by every GetValue and SetValue call.
        /// CopyPropertyDataToPointer writes from the start of each buffer, so a packed Value must
        /// fit in SET_VALUE_BUFFER_SIZE bytes and ExtraData in 1024 bytes.
        /// </summary>
        public IntPtr m_setValueBuffer = IntPtr.Zero;
        public IntPtr m_getValueBuffer = IntPtr.Zero;
        public IntPtr m_setExtraBuffer = IntPtr.Zero;
        public IntPtr m_getExtraBuffer = IntPtr.Zero;
        /// <summary>
        /// Becomes true only after the library has loaded, every export is bound and all buffers
        /// are allocated.
        /// </summary>
        public bool m_isInit;

        /// <summary>
        /// Maps a CLR type name to the number of bytes CopyPropertyDataToPointer packs for it. It
        /// stays null when library loading fails.
        /// </summary>
        Dictionary<string, Int32> TypeSizeMapping;
        
    //***********************************************************************
        public ConfLibary()
        {
            m_isInit = false;
            // An early return leaves TypeSizeMapping null, all buffers at IntPtr.Zero and m_isInit
            // false.
            if (LoadSubConfLibrary() != 0)
                return;
            TypeSizeMapping = new Dictionary<string, int>();
            // A Boolean counts as one byte, which matches the single byte written for it when
            // packing.
            TypeSizeMapping.Add("Boolean", sizeof(byte));
            TypeSizeMapping.Add("Int16", sizeof(Int16));
            TypeSizeMapping.Add("UInt16", sizeof(UInt16));
            TypeSizeMapping.Add("Int32", sizeof(Int32));
            TypeSizeMapping.Add("UInt32", sizeof(UInt32));
            TypeSizeMapping.Add("Single", sizeof(Single));
            TypeSizeMapping.Add("Int64", sizeof(Int64));
            TypeSizeMapping.Add("UInt64", sizeof(UInt64));
            TypeSizeMapping.Add("Double", sizeof(Double));
            //IntPtr
            string pArch = System.Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE").ToLowerInvariant();

            TypeSizeMapping.Add("IntPtr", pArch.Equals("x86") ? 4 : 8);
            m_setValueBuffer = Marshal.AllocHGlobal(GlobalClass.SET_VALUE_BUFFER_SIZE);
            m_setExtraBuffer = Marshal.AllocHGlobal(1024);
            m_getValueBuffer = Marshal.AllocHGlobal(GlobalClass.GET_VALUE_BUFFER_SIZE);
            m_getExtraBuffer = Marshal.AllocHGlobal(1024);
            m_isInit = true;
        }

        /// <summary>
        /// Picks a library path from the OS version, calls Init, and binds each export in turn.
        /// Version 5.1 and later 5.x versions use conf\xp, and a major version of 6 or higher uses
        /// conf\vista; for example, 6.1 loads the vista copy. The path is built from the current
        /// working directory, not the executable's folder. The return value is 0 on success, and
        /// each failure has its own nonzero code.
        /// </summary>
        private int LoadSubConfLibrary()
        {
            OperatingSystem os = Environment.OSVersion;
            string sDllPath = null;
            // Versions below 5.1 leave sDllPath null, so the method reports an unsupported system
            // and returns 1.
            if ((os.Version.Major == 5) && (os.Version.Minor >= 1))
            {
                //XP
                sDllPath = Directory.GetCurrentDirectory() + "\\conf\\xp\\osConfLib.dll";

            }
            if (os.Version.Major >= 6)
            {
                //Vista
                sDllPath = Directory.GetCurrentDirectory() + "\\conf\\vista\\osConfLib.dll";
            }
            //load dll
            if (sDllPath == null)
            {
                MessageBox.Show("not support your operation system");
                return 1;
            }

            // The module handle is never freed, so the library stays loaded and the bound function
            // pointers remain valid for the life of the process.
            IntPtr hSubLibrary = LoadLibrary(sDllPath);
            if (hSubLibrary == IntPtr.Zero)
            {
                MessageBox.Show("LoadLibrary null");
                return 2;
            }

            //intialize dll
            IntPtr dllIntPtr = GetProcAddress(hSubLibrary, "Init");
            if (dllIntPtr == IntPtr.Zero)
            {
                MessageBox.Show("GetProcAddress null");
                return 3;
            }
            else
            {

                // Init runs before any other export is looked up. A nonzero result stops loading
                // with code 4.
                osInit subInit = (osInit)Marshal.GetDelegateForFunctionPointer(dllIntPtr, typeof(osInit));
                if (subInit() != 0)
                {
                    MessageBox.Show("Init fail");
                    return 4;
                }

                // From here on, each export is looked up in order, and the first missing one
                // returns its code without a message box. For example, a missing PlayTestSound
                // returns 13 and leaves every delegate bound after it null.
                dllIntPtr = GetProcAddress(hSubLibrary, "GetDeviceById");
                if (dllIntPtr == IntPtr.Zero)
                    return 5;
                m_osGetDeviceById = (osGetDeviceById)Marshal.GetDelegateForFunctionPointer(dllIntPtr, typeof(osGetDeviceById));

                dllIntPtr = GetProcAddress(hSubLibrary, "SetDeviceListMapping");
                if (dllIntPtr == IntPtr.Zero)
                    return 6;
                m_osSetDeviceListMapping = (osSetDeviceListMapping)Marshal.GetDelegateForFunctionPointer(dllIntPtr, typeof(osSetDeviceListMapping));

                dllIntPtr = GetProcAddress(hSubLibrary, "PropertyControl");
                if (dllIntPtr == IntPtr.Zero)
                    return 7;
                m_osPropertyControl = (osPropertyControl)Marshal.GetDelegateForFunctionPointer(dllIntPtr, typeof(osPropertyControl));
                dllIntPtr = GetProcAddress(hSubLibrary, "RegisterCallbackFunction");
                if (dllIntPtr == IntPtr.Zero)
                    return 9;
                m_osRegisterCallbackFunction = (osRegisterCallbackFunction)Marshal.GetDelegateForFunctionPointer(dllIntPtr, typeof(osRegisterCallbackFunction));
                dllIntPtr = GetProcAddress(hSubLibrary, "GetDeviceCount");
                if (dllIntPtr == IntPtr.Zero)
                    return 10;
                m_osGetDeviceCount = (osGetDeviceCount)Marshal.GetDelegateForFunctionPointer(dllIntPtr, typeof(osGetDeviceCount));
                dllIntPtr = GetProcAddress(hSubLibrary, "GetDeviceListSize");
                if (dllIntPtr == IntPtr.Zero)
                    return 11;
                m_osGetDeviceListSize = (osGetDeviceListSize)Marshal.GetDelegateForFunctionPointer(dllIntPtr, typeof(osGetDeviceListSize));
                dllIntPtr = GetProcAddress(hSubLibrary, "CreateDeviceList");
                if (dllIntPtr == IntPtr.Zero)
                    return 12;
                m_osCreateDeviceList = (osCreateDeviceList)Marshal.GetDelegateForFunctionPointer(dllIntPtr, typeof(osCreateDeviceList));
                dllIntPtr = GetProcAddress(hSubLibrary, "PlayTestSound");
                if (dllIntPtr == IntPtr.Zero)
                    return 13;
                m_osPlayTestSound = (osPlayTestSound)Marshal.GetDelegateForFunctionPointer(dllIntPtr, typeof(osPlayTestSound));
                dllIntPtr = GetProcAddress(hSubLibrary, "ShowAsioPanel");
                if (dllIntPtr == IntPtr.Zero)
                    return 14;
                m_osShowAsioPanel = (osShowAsioPanel)Marshal.GetDelegateForFunctionPointer(dllIntPtr, typeof(osShowAsioPanel));
                dllIntPtr = GetProcAddress(hSubLibrary, "StopTestSound");
                if (dllIntPtr == IntPtr.Zero)
                    return 15;
                m_osStopTestSound = (osStopTestSound)Marshal.GetDelegateForFunctionPointer(dllIntPtr, typeof(osStopTestSound));
                dllIntPtr = GetProcAddress(hSubLibrary, "CloseTestSound");
                if (dllIntPtr == IntPtr.Zero)
                    return 15;
                m_osCloseTestSound = (osCloseTestSound)Marshal.GetDelegateForFunctionPointer(dllIntPtr, typeof(osCloseTestSound));
                dllIntPtr = GetProcAddress(hSubLibrary, "StartDevice");
                if (dllIntPtr == IntPtr.Zero)
                    return 16;
                m_osStartDevice = (osStartDevice)Marshal.GetDelegateForFunctionPointer(dllIntPtr, typeof(osStartDevice));
                dllIntPtr = GetProcAddress(hSubLibrary, "GetCallBack");
                if (dllIntPtr == IntPtr.Zero)
                    return 17;
                m_osGetCallBack = (osGetCallBack)Marshal.GetDelegateForFunctionPointer(dllIntPtr, typeof(osGetCallBack));
                dllIntPtr = GetProcAddress(hSubLibrary, "GetButtonDescription");
                if (dllIntPtr == IntPtr.Zero)
                    return 18;
                m_osGetButtonDescription = (osGetButtonDescription)Marshal.GetDelegateForFunctionPointer(dllIntPtr, typeof(osGetButtonDescription));
                dllIntPtr = GetProcAddress(hSubLibrary, "CloseGPIO");
                if (dllIntPtr == IntPtr.Zero)
                    return 19;
                m_osCloseGPIO = (osCloseGPIO)Marshal.GetDelegateForFunctionPointer(dllIntPtr, typeof(osCloseGPIO));
                dllIntPtr = GetProcAddress(hSubLibrary, "DirectShowNotifyProc");
                if (dllIntPtr == IntPtr.Zero)
                    return 20;
                m_osDirectShowNotifyProc = (osDirectShowNotifyProc)Marshal.GetDelegateForFunctionPointer(dllIntPtr, typeof(osDirectShowNotifyProc));
                dllIntPtr = GetProcAddress(hSubLibrary, "RunListen2Device");
                if (dllIntPtr == IntPtr.Zero)
                    return 21;
                m_osRunListen2Device = (osRunListen2Device)Marshal.GetDelegateForFunctionPointer(dllIntPtr, typeof(osRunListen2Device));
                dllIntPtr = GetProcAddress(hSubLibrary, "StopListen2Device");
                if (dllIntPtr == IntPtr.Zero)
                    return 22;
                m_osStopListen2Device = (osStopListen2Device)Marshal.GetDelegateForFunctionPointer(dllIntPtr, typeof(osStopListen2Device));
                return 0;
            }
        }

        /**
		 GetDeviceList 	
		 a function calls every time when CPL Utility lunch.
		 if this function failure, the Audio settings of CPL utility will not work.

		 Return :
		 0 : Success
		 Other : Please check the error code in spec
		 */
        public override int GetDeviceList(ref ArrayList deviceList)
        {

            IntPtr pDev1;
            int nRet = 0;

            try
            {
                // The native list has to be built before the device counts and per-index lookups
                // mean anything.
                nRet = m_osCreateDeviceList();
                if (nRet != 0)
                {
                    return 1;
                }

                // Type 1 is queried before type 0, so type-1 devices come first in the returned
                // list.
                for (int t = 1; t >= 0; t--)
                {
                    int iCount = m_osGetDeviceCount(t);
                    for (int iIndex = 0; iIndex < iCount; iIndex++)
                    {
                        pDev1 = IntPtr.Zero;
                        nRet = m_osGetDeviceById(t, iIndex, ref pDev1);
                        if (nRet == 0)
                        {
                            // The DEVICEINFO is copied into a managed struct before the native
                            // block is released. Marshal.FreeHGlobal frees with LocalFree, so the
                            // native side must allocate that block with a compatible allocator.
                            DEVICEINFO dinfo = (DEVICEINFO)Marshal.PtrToStructure(pDev1, typeof(DEVICEINFO));
                            // Device ids are lowercased with the invariant culture, so code that
                            // looks devices up by id must compare against lowercase ids.
                            dinfo.DeviceId = dinfo.DeviceId.ToLowerInvariant();
                            Marshal.FreeHGlobal(pDev1);
                            deviceList.Add(dinfo);
                        }
                        else
                        {
                            // A failed lookup stops the scan, and devices already added stay in
                            // the caller's list.
                            return 2;
                        }
                    }
                }

            }
            catch (Exception)
            {
                // Any exception, including a call through a null delegate after a failed load,
                // becomes code 3.
                return 3;
            }
            return 0;
        }
        /**
           GetValue	
           Read the setting status of the Property of Device Object to Setting Library.     

           Return :
           0 : Success
           Other : Please check the error code in spec
         */
        public override int GetValue(ref ConfLibProperty propertyValue)
        {
            Int32 result = 0;
            // SetValue takes the same lock, because both methods share the buffer fields and the
            // one native entry point.
            lock (GlobalClass.PropertyCriticalSection)
            {
                if (propertyValue.DeviceInfo.DeviceState != DEVICESTATE.Active)
                {
                    // Inactive devices return -9999 without calling the native library.
                    return -9999;
                }

                // When ExtraData is null or packs to zero bytes, nothing is written, and the
                // native call sees whatever the extra buffer held before.
                CopyPropertyDataToPointer(ref m_getExtraBuffer, propertyValue.ExtraData);

                try
                {
                    // A native call that throws yields -1. Otherwise the native status is returned
                    // unchanged.
                    result = m_osPropertyControl(propertyValue.DeviceInfo, propertyValue.PropertyName, ref m_getValueBuffer, ref m_getExtraBuffer, 0);
                }
                catch (Exception)
                {
                    result = -1;
                }

                if (result == 0)
                {
                    // Value receives the buffer address itself, not a copy of its contents. The
                    // next GetValue overwrites the data, so callers must read it before then.
                    propertyValue.Value = new Object[1];
                    propertyValue.Value[0] = m_getValueBuffer;
                }
            }
            return result;
        }

        /// <summary>
        /// Packs the values end to end with no padding, in two passes. The first pass adds up the
        /// byte sizes. The second writes each value, moves the pointer forward by that value's
        /// size, and then moves it back to where it started. Example: {Int32 5, Single 1.5f, "ab"}
        /// takes 4+4+6=14 bytes, with the int at offset 0, the float at 4 and UTF-16 "ab\0" at 8.
        /// The method returns 0 after writing and 1 when there is nothing to write. A type missing
        /// from TypeSizeMapping, such as Byte, throws KeyNotFoundException.
        /// </summary>
        public Int32 CopyPropertyDataToPointer(ref IntPtr pointer, Object[] ObjectList)
        {
            System.Type tempType;
            Int32 structSize = 0;
            Int32 iCount = 0;
            Int32 index = 0;
            if (ObjectList != null)
            {
                foreach (object Ob in ObjectList)
                {
                    tempType = Ob.GetType();
                    if (tempType.Name != "String")
                        structSize += TypeSizeMapping[tempType.Name];
                    else
                        structSize += sizeof(UInt16) * (((string)Ob).Length + 1);
                    tempType = null;
                }
            }
            if (structSize != 0)
            {
                iCount = 0;

                while (index < ObjectList.Length)
                {
                    tempType = ObjectList[index].GetType();
                    switch (tempType.Name)
                    {
                        case "Boolean":
                            byte[] sBoolean = new Byte[1] { 0x0 };
                            // A Boolean is written as one byte, with true as 1 and false as 0.
                            sBoolean[0] = Convert.ToByte(ObjectList[index], GlobalClass.NumberFormatBy_enUS.NumberFormat);
                            Marshal.Copy(sBoolean, 0, pointer, sBoolean.Length);
                            sBoolean = null;
                            break;
                        case "Int16":
                        case "UInt16":
                            Int16[] sInt16 = new Int16[1] { 0x0 };
                            // Converting through Int32 and then truncating with unchecked keeps
                            // the bit pattern, so UInt16 65535 is stored as 0xFFFF.
                            sInt16[0] = unchecked((Int16)Convert.ToInt32(ObjectList[index], GlobalClass.NumberFormatBy_enUS.NumberFormat));
                            Marshal.Copy(sInt16, 0, pointer, sInt16.Length);
                            sInt16 = null;
                            break;
                        case "Int32":
                        case "UInt32":
                            Int32[] sInt32 = new Int32[1] { 0x0 };
                            // UInt32 values pass through Int64 and are truncated the same way, so
                            // 4294967295 is stored as 0xFFFFFFFF.
                            sInt32[0] = unchecked((Int32)Convert.ToInt64(ObjectList[index], GlobalClass.NumberFormatBy_enUS.NumberFormat));
                            Marshal.Copy(sInt32, 0, pointer, sInt32.Length);
                            sInt32 = null;
                            break;
                        case "Single":
                            float[] sFloat = new float[1] { 0.0f };
                            sFloat[0] = Convert.ToSingle(ObjectList[index], GlobalClass.NumberFormatBy_enUS.NumberFormat);
                            Marshal.Copy(sFloat, 0, pointer, sFloat.Length);
                            sFloat = null;
                            break;
                        case "Int64":
                        case "UInt64":
                            Int64[] sInt64 = new Int64[1] { 0x0 };
                            // UInt64 is cast directly because Convert.ToInt64 would throw
                            // OverflowException for values above Int64.MaxValue.
                            sInt64[0] = ObjectList[index] is UInt64 ? unchecked((Int64)(UInt64)ObjectList[index]) : Convert.ToInt64(ObjectList[index], GlobalClass.NumberFormatBy_enUS.NumberFormat);
                            Marshal.Copy(sInt64, 0, pointer, sInt64.Length);
                            sInt64 = null;
                            break;
                        case "Double":
                            Double[] sDouble = new Double[1] { 0.0f };
                            sDouble[0] = Convert.ToDouble(ObjectList[index], GlobalClass.NumberFormatBy_enUS.NumberFormat);
                            Marshal.Copy(sDouble, 0, pointer, sDouble.Length);
                            sDouble = null;
                            break;
                        case "String":
                            // Copies Length+1 chars, which writes the appended NUL as a UTF-16
                            // terminator.
                            Marshal.Copy(((string)ObjectList[index] + "\0").ToCharArray(), 0, pointer, ((string)ObjectList[index]).Length + 1);
                            break;
                    }
                    if (tempType.Name != "String")
                        iCount = TypeSizeMapping[tempType.Name];
                    else
                        iCount = sizeof(UInt16) * (((string)ObjectList[index]).Length + 1);
                    // The step size is recomputed exactly as in the first pass, so every offset
                    // agrees with structSize.
                    pointer = IntPtr.Add(pointer, iCount);
                    ++index;
                    tempType = null;
                }
                // Moves the pointer back by the total, so the caller's field again points at the
                // start of its allocation.
                pointer = IntPtr.Subtract(pointer, structSize);
                return 0;
            }
            return 1;
        }

        /**
		 SetValue	
		 Reflects the setting value set by a Setting Library to Device Object. 

		 Return :
		 0 : Success
		 Other : Please check the error code in spec

		 */
        public override int SetValue(ConfLibProperty propertyValue)
        {
            Int32 result = 0;
            lock (GlobalClass.PropertyCriticalSection)
            {

                // A null Value writes nothing, and the native call then reads whatever the buffer
                // held before. Unlike GetValue, no device state is checked here.
                CopyPropertyDataToPointer(ref m_setValueBuffer, propertyValue.Value);
                CopyPropertyDataToPointer(ref m_setExtraBuffer, propertyValue.ExtraData);

                try
                {
                    // RorW is 1 for a write. The method returns the native status, or -1 if the
                    // call throws.
                    result = m_osPropertyControl(propertyValue.DeviceInfo, propertyValue.PropertyName, ref m_setValueBuffer, ref m_setExtraBuffer, 1);
                }
                catch (Exception)
                {
                    result = -1;
                }
            }
            return result;
        }
        /**
		   RegisterCallbackFunction	
		   Register callback function to library
		 */
        public override int RegisterCallbackFunction(pRegCallbackRoutine RegCallbackRoutine, IntPtr hWnd)
        {
            // The delegate is marshalled to a native function pointer. The caller must keep the
            // delegate object alive for as long as the native library can call it, because the
            // garbage collector does not track the native reference.
            return m_osRegisterCallbackFunction(RegCallbackRoutine, hWnd);
        }

        /// <summary>
        /// The file name is passed to the native export as a UTF-16 string.
        /// </summary>
        public override int PlayTestSound(string wFileName, UInt32 ChannelMask, DEVICEINFO DevInfo)
        {
            return m_osPlayTestSound(wFileName, ChannelMask, DevInfo);
        }
        public override int StopTestSound()
        {
            return m_osStopTestSound();
        }
        public override int CloseTestSound()
        {
            return m_osCloseTestSound();
        }
        public override int ShowAsioPanel()
        {
            return m_osShowAsioPanel();
        }
        /// <summary>
        /// As with RegisterCallbackFunction, GPIOCallBack must stay referenced by the caller while
        /// the native side can invoke it.
        /// </summary>
        public override int StartDevice(pGPIOCallBack GPIOCallBack, string VendorId, string ProductId)
        {
            return m_osStartDevice(GPIOCallBack, VendorId, ProductId);
        }
        public override int GetCallBack(ref IntPtr SetLEDCallBack)
        {
            // The native export writes a function pointer into SetLEDCallBack, which
            // GetButtonDescription later takes as an argument.
            return m_osGetCallBack(ref SetLEDCallBack);
        }
        /**
           GetButtonDescription
           Fill GlobalClass.pGPIOButtonIntPtr with one POBVETRA_HIDINFOR pointer per GPIO button;
           the records stay owned by the driver library.
         */
        public override int GetButtonDescription(IntPtr SetLEDCallBack, uint DeviceId)
        {
            IntPtr ButtonList = IntPtr.Zero;
            int ButtonCount = 0;
            int result = m_osGetButtonDescription(SetLEDCallBack, DeviceId, ref ButtonList, ref ButtonCount);
            // The array is replaced on every call whatever the native result is. A count of 0
            // leaves an empty array.
            GlobalClass.pGPIOButtonIntPtr = new IntPtr[ButtonCount];
            if (ButtonCount != 0)
            {
                // Copies ButtonCount pointer values from the native array into the managed array.
                // Only the addresses are copied, not the records they point to.
                Marshal.Copy(ButtonList, GlobalClass.pGPIOButtonIntPtr, 0, ButtonCount);
            }
            return result;
        }
        public override int CloseGPIO()
        {
            // Passes the native CloseGPIO status straight back to the caller.
            return m_osCloseGPIO();
        }
    }

}

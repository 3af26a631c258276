/*
 * Base class for APO effect pages bound to one audio endpoint: EndpointObject and DevInfo identify
 * the device, m_DataFlow and m_JackType decide which endpoints a page fits, and m_UI holds the
 * loaded skin. Settings travel as XML fragments of one ApoEffect element holding Property children
 * with Name, Value, UIName, ValueType, Args and ArgsType attributes. The two Generate methods
 * write these from the controls or from the driver, and SetPropertyValue reads them back, setting
 * controls directly and queuing a driver write only where the driver's value differs.
 * EventHandlerMapping tags the title button with a per-endpoint key, and UnloadUI detaches it and
 * queues MakeUp to rebuild the skin.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml;

namespace APO_CPL
{
    public abstract class IAPOInterface : ISkinUIElement
    {
        /// <summary>
        /// Its DevInfo is the device used for every driver read and write in this class.
        /// </summary>
        public IEndpointInterface EndpointObject;
        public String[,] EnablePropertyName;
        /// <summary>
        /// The data flow and jack type this page is meant for; IsDesignForThisEndpoint compares
        /// endpoints against these two fields.
        /// </summary>
        public EDataFlow m_DataFlow;
        public FormFactor m_JackType;
        public Button m_TitleBtn;                                                  // Device Title(obtain from skin packet)
        public bool m_IsSupported;                                                 // IsSupported(DevInfo) of its endpoint, set by FreshAPOSupportFeature
        public DEVICEINFO DevInfo;                                                 // DEVICEINFO of its endpoint, set by IEndpointInterface; a page may preset DataFlow/JackType in its constructor

        public override void EffectSync(int ComponentType, int EventId) { }

        public IAPOInterface() { }

        /// <summary>
        /// 當裝置端點支援此APO時，UI呼叫method，回傳是否裝置端可以顯示此APO UI
        /// </summary>
        /// <param name="DevInfo">裝置資訊</param>
        /// <returns>是否裝置端可以顯示此APO UI</returns>
        public override bool IsSupported(DEVICEINFO DevInfo)
        {
            // Returns true for any device, so a page that does not override it is shown on every
            // endpoint.
            return true;
        }

        /// <summary>
        /// 用來判斷是否此裝置端與APO UI已宣告使用之端子類型與資料流方向符合
        /// </summary>
        /// <param name="DevInfo">裝置資訊</param>
        /// <returns>false:不符合 true:符合</returns>
        public bool IsDesignForThisEndpoint(DEVICEINFO DevInfo)
        {
            // When this page's DevInfo has a known jack type, its data flow and jack type replace
            // the stored ones; otherwise the values already in m_DataFlow and m_JackType stay in
            // use.
            if (this.DevInfo.JackType != FormFactor.UnknowJack)
            {
                m_DataFlow = this.DevInfo.DataFlow;
                m_JackType = this.DevInfo.JackType;
            }

            // Both fields must match; equal jack types with different data flows give false.
            if (DevInfo.JackType == m_JackType && DevInfo.DataFlow == m_DataFlow)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 將效果參數與參數值更新(update to)控制效果有無啟用的UI上(enabled or disabled) 
        /// </summary>
        /// <param name="propertyValue">Xml型態之字串 記錄效果器值的Xml之內容</param>
        /// <returns>此method 的執行結果：0 execute sucessfully, 1 invalid xml parameter</returns>
        public override int SetPropertyValue(string propertyValue)
        {
                                                                                            // load info.xml
            XmlDocument xmlDoc = new XmlDocument();
            // Clearing XmlResolver stops the parser from resolving external entities.
            xmlDoc.XmlResolver = null;
            try
            {
                xmlDoc.LoadXml(propertyValue);
            }
            catch (Exception)
            {
                // Input that is not well-formed XML returns 1 and changes nothing.
                return 1;
            }

            XmlNodeList nodeList = xmlDoc.GetElementsByTagName("ApoEffect");
            // A string with no ApoEffect element also returns 1; when there are several, only the
            // first one's children are applied.
            if (nodeList.Count == 0)
            {
                return 1;
            }
            FrameworkElement obj;
            String objType;
            String strPropertyName;
            String strUIValue;
            String strUIName;
            String strValueType;
            Type convertType;
            Type convertRefType;
            object[] objArgsValue = null;
            int hr = 0;
            object objCurrentValue = null;

            // 一定要在溝通前直接宣告好convert的類型
            // 以便之後的SetPropertyValue方法傳入
            for (int i = 0; i < nodeList[0].ChildNodes.Count; i++)
            {
                // Each child must carry all six attributes; GetNamedItem returns null for a
                // missing one, and reading its Value then throws, which this method does not
                // catch.
                strPropertyName = nodeList[0].ChildNodes[i].Attributes.GetNamedItem("Name").Value;
                strUIValue = nodeList[0].ChildNodes[i].Attributes.GetNamedItem("Value").Value;
                strUIName = nodeList[0].ChildNodes[i].Attributes.GetNamedItem("UIName").Value;
                strValueType = nodeList[0].ChildNodes[i].Attributes.GetNamedItem("ValueType").Value;
                String strArgsValue = nodeList[0].ChildNodes[i].Attributes.GetNamedItem("Args").Value;
                String strArgsType = nodeList[0].ChildNodes[i].Attributes.GetNamedItem("ArgsType").Value;
                // An empty Name marks a UI-only entry: the value goes straight to the control
                // named by UIName and the driver is not touched.
                if (strPropertyName.Equals(""))
                {
                    obj = (FrameworkElement)m_UI.FindName(strUIName);
                    if (obj != null)
                    {
                        // The control is matched by its exact class name, so subclasses and other
                        // control types are skipped, as is a UIName with no matching control.
                        objType = obj.GetType().Name;
                        switch (objType)
                        {
                            // Slider values are parsed as en-US doubles such as "0.5"; check boxes
                            // and radio buttons take an integer, where any nonzero value such as
                            // "1" means checked.
                            case "Slider":
                                {
                                    ((Slider)obj).Value = Convert.ToDouble(strUIValue, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                                }
                                break;
                            case "TextBox":
                                {
                                    ((TextBox)obj).Text = strUIValue;
                                }
                                break;
                            case "CheckBox":
                                {
                                    ((CheckBox)obj).IsChecked = Convert.ToBoolean(Convert.ToInt32(strUIValue, GlobalClass.NumberFormatBy_enUS.NumberFormat));
                                }
                                break;
                            case "RadioButton":
                                {
                                    ((RadioButton)obj).IsChecked = Convert.ToBoolean(Convert.ToInt32(strUIValue, GlobalClass.NumberFormatBy_enUS.NumberFormat));
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
                else
                {
                    // The type names are resolved with Type.GetType, so they must be names it can
                    // find, such as "System.Int32" as written by Type.ToString in the Generate
                    // methods.
                    convertRefType = Type.GetType(strArgsType);
                    convertType = Type.GetType(strValueType);

                    // An empty Args string means the property takes no argument, and null is
                    // passed to the driver calls.
                    if (!strArgsValue.Equals(""))
                    {
                        objArgsValue = new object[] { Convert.ChangeType(strArgsValue, convertRefType, GlobalClass.NumberFormatBy_enUS.NumberFormat) };
                    }
                    else
                    {
                        objArgsValue = null;
                    }


                    // 特殊效果處理
                    if (strPropertyName.Equals("VolumeControl") ||
                        strPropertyName.Equals("MuteControl") ||
                        strPropertyName.Equals("AAVolumeControl") ||
                        strPropertyName.Equals("AAMuteControl"))
                    {
                        // The volume and mute properties are skipped, so this method never writes
                        // them from saved XML.
                        continue;
                    }
                    else
                    {
                        // The current driver value is read first, so a setting that already
                        // matches causes no write.
                        hr = GlobalClass.GetPropertyValue(EndpointObject.DevInfo, strPropertyName, objArgsValue, ref objCurrentValue, convertType);

                        // 當讀取失敗或驅動回傳之數值與UI不同時, 設定驅動
                        if (hr != 0 || !(Convert.ChangeType(strUIValue, convertType, GlobalClass.NumberFormatBy_enUS.NumberFormat)).Equals(Convert.ChangeType(objCurrentValue, convertType, GlobalClass.NumberFormatBy_enUS.NumberFormat)))
                        {
                            // A write is queued on the dispatcher when the read failed (hr
                            // nonzero) or the two values differ after both are converted to
                            // ValueType; for example, a saved "3" against a driver value of 5
                            // queues a write of 3 with the same arguments.
                            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new pSetPropertyValue(GlobalClass.SetPropertyValue), EndpointObject.DevInfo, new object[] { strPropertyName, Convert.ChangeType(strUIValue, convertType, GlobalClass.NumberFormatBy_enUS.NumberFormat), objArgsValue });
                        }
                    }
                }
            }
            // Returns 0 even when entries were skipped or their writes were only queued.
            return 0;
        }
        /// <summary>
        /// update UI's value to string (need "UIName" attribute) 
        /// </summary>
        /// <returns>information of UI's value</returns>
        public override string GenerateXMLUIFunctionString()
        {
            // Builds one Property line for each m_PropertySet entry that names a UI control;
            // entries with an empty UIName are left out.
            string strResult = "";
            FrameworkElement obj;
            object objValue = null;
            int iUINum = 0;

            for (int i = 0; i < m_PropertySet.Count; i++)
            {
                if (!m_PropertySet[i].UIName.Equals(""))
                {
                    iUINum++;
                    objValue = null;
                    // A missing control or an unsupported control type leaves objValue null, which
                    // Convert.ToString turns into an empty Value attribute.
                    obj = (FrameworkElement)m_UI.FindName(m_PropertySet[i].UIName);
                    if (obj != null)
                    {
                        string objType = obj.GetType().Name;
                        switch (objType)
                        {
                            case "Slider":
                                {
                                    objValue = ((Slider)obj).Value;
                                }
                                break;
                            case "TextBox":
                                {
                                    objValue = ((TextBox)obj).Text;
                                }
                                break;
                            case "CheckBox":
                                {
                                    // IsChecked is a nullable bool; checked gives 1, and unchecked
                                    // or undetermined gives 0.
                                    objValue = Convert.ToInt32(((CheckBox)obj).IsChecked);
                                }
                                break;
                            case "RadioButton":
                                {
                                    objValue = Convert.ToInt32(((RadioButton)obj).IsChecked);
                                }
                                break;
                            default:
                                break;
                        }
                    }

                    // A null ArgType is written as an empty ArgsType attribute.
                    String strArgsType = m_PropertySet[i].ArgType == null ? "" : m_PropertySet[i].ArgType.ToString();
                    // Only Value passes through XamlEncoder; the attribute layout matches what
                    // SetPropertyValue reads back, for example Value="0.5" for a slider at 0.5.
                    strResult += "\t\t\t<Property Name=\"" + m_PropertySet[i].Name +
                                                        "\" Value=\"" + GlobalClass.XamlEncoder(Convert.ToString(objValue, GlobalClass.NumberFormatBy_enUS.NumberFormat)) +
                                                        "\" UIName=\"" + m_PropertySet[i].UIName +
                                                        "\" ValueType=\"" + m_PropertySet[i].ValueType +
                                                        "\" Args=\"" + m_PropertySet[i].Args +
                                                        "\" ArgsType=\"" + strArgsType +
                                                        "\"/>\r\n";
                }
            }

            // The ApoEffect wrapper is added only when at least one UI-bound entry was found, so a
            // page without such entries returns an empty string.
            if (iUINum != 0)
            {
                strResult = "\t\t<ApoEffect Name=\"" + this.Name + "\">\r\n" +
                            strResult +
                            "\t\t</ApoEffect>\r\n";
            }
            return strResult;
        }
        /// <summary>
        /// update parameter's value to string (need "Args" attribute) 
        /// </summary>
        /// <returns>information of parameter's value</returns>
        public override string GenerateXMLPropertyString()
        {
            // Unlike the UI variant, this one always writes the ApoEffect wrapper, even when no
            // Property line follows.
            string strResult = "\t\t<ApoEffect Name=\"" + this.Name + "\">\r\n";
            string strArgsType;
            FrameworkElement obj;
            object objValue = null;
            object[] objArgsValue = null;
            int hr = 0;

            for (int i = 0; i < m_PropertySet.Count; i++)
            {
                // UI-bound entries take their value from the control and are always included,
                // because hr is set to 0 for them.
                if (!m_PropertySet[i].UIName.Equals(""))
                {
                    obj = (FrameworkElement)m_UI.FindName(m_PropertySet[i].UIName);
                    if (obj != null)
                    {
                        string objType = obj.GetType().Name;
                        switch (objType)
                        {
                            case "Slider":
                                {
                                    objValue = ((Slider)obj).Value;
                                }
                                break;
                            case "TextBox":
                                {
                                    objValue = ((TextBox)obj).Text;
                                }
                                break;
                            case "CheckBox":
                                {
                                    objValue = Convert.ToInt32(((CheckBox)obj).IsChecked, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                                }
                                break;
                            case "RadioButton":
                                {
                                    objValue = Convert.ToInt32(((RadioButton)obj).IsChecked, GlobalClass.NumberFormatBy_enUS.NumberFormat);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    hr = 0;
                }
                else
                {
                    // Driver entries convert Args to ArgType when present and read the value from
                    // the driver, passing DefaultValue converted to ValueType as an extra
                    // argument.
                    if (!m_PropertySet[i].Args.Equals(""))
                    {
                        objArgsValue = new object[] { Convert.ChangeType(m_PropertySet[i].Args, m_PropertySet[i].ArgType, GlobalClass.NumberFormatBy_enUS.NumberFormat) };
                    }
                    else
                    {
                        objArgsValue = null;
                    }

                    hr = GlobalClass.GetPropertyValue(EndpointObject.DevInfo, m_PropertySet[i].Name, objArgsValue, ref objValue, m_PropertySet[i].ValueType, Convert.ChangeType(m_PropertySet[i].DefaultValue, m_PropertySet[i].ValueType, GlobalClass.NumberFormatBy_enUS.NumberFormat), false);
                }

                // 驅動回傳成功才加入xml
                if (hr == 0)
                {
                    strArgsType = m_PropertySet[i].ArgType == null ? "" : m_PropertySet[i].ArgType.ToString();
                    strResult += "\t\t\t<Property Name=\"" + m_PropertySet[i].Name +
                                                      "\" Value=\"" + GlobalClass.XamlEncoder(Convert.ToString(objValue, GlobalClass.NumberFormatBy_enUS.NumberFormat)) +
                                                      "\" UIName=\"" + m_PropertySet[i].UIName +
                                                      "\" ValueType=\"" + m_PropertySet[i].ValueType +
                                                      "\" Args=\"" + m_PropertySet[i].Args +
                                                      "\" ArgsType=\"" + strArgsType +
                                                      "\"/>\r\n";
                }
            }
            // Closes the wrapper opened at the start.
            strResult += "\t\t</ApoEffect>\r\n";
            return strResult;
        }
        /// <summary>
        /// set event handler
        /// </summary>
        /// <returns>0</returns>
        public override int EventHandlerMapping()
        {
            // The title button is taken from the skin's resources rather than found by name in the
            // element tree.
            m_TitleBtn = (Button)m_UI.Resources["TitleBtn"];
            // Tag joins DeviceId, the numeric DataFlow, the device id and the page Name with no
            // separator; for example, "D", 0, 2 and "Bass" give "D02Bass", a key per page and
            // endpoint.
            m_TitleBtn.Tag = EndpointObject.DevInfo.DeviceId + Convert.ToInt32(EndpointObject.DevInfo.DataFlow, GlobalClass.NumberFormatBy_enUS.NumberFormat).ToString() + EndpointObject.DevInfo.id.ToString() + Name;

            // Unloading the skin runs UnloadUI, which undoes this wiring.
            m_UI.Unloaded += new RoutedEventHandler(UnloadUI);

            return 0;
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
        /// 卸載介面上的用戶操作event回傳函數
        /// </summary>
        /// <param name="sender">呼叫端物件</param>
        /// <param name="e">觸發此event的相依資料</param>
        public override void UnloadUI(object sender, RoutedEventArgs e)
        {
            // Detaches the main window's JackPopupMenu_Click from the title button before the
            // reference is dropped.
            m_TitleBtn.Click -= ((MainWindow)GlobalClass.MainWindow).JackPopupMenu_Click;
            m_TitleBtn = null;

            // Unsubscribes before m_UI is cleared, because the reference is needed to reach the
            // event.
            m_UI.Unloaded -= new RoutedEventHandler(UnloadUI);
            m_UI = null;

            // Queues MakeUp on the dispatcher at Normal priority, so the skin is rebuilt after
            // this handler returns.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new pBuildUI(MakeUp));
        }
    }
}

/*
 * Binds a WPF page for a microphone capture endpoint to four stored device properties: echo
 * on/off, echo level, magic voice on/off and magic voice choice. The constructor builds the
 * property table. EventHandlerMapping then finds the controls by name and hooks their handlers, so
 * it has to run before GetUIValue, which reads the stored values into those controls. Each handler
 * writes its control's state back through GlobalClass.SetPropertyValue, and UnloadUI unhooks every
 * handler and drops the control references. Switching echo or magic voice on writes 0 to the
 * other's enable property, so at most one is left enabled in storage.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace APO_CPL
{
    /// <summary>
    /// The class of 开唱人声效果
    /// </summary>
    public class apoMicInKaraoke : IAPOInterface
    {
        /// <summary>
        /// 按钮，变声
        /// </summary>
        private RadioButton[] m_MagicVoiceBtns;
        /// <summary>
        /// 滑块，回声
        /// </summary>
        private Slider m_EchoLevel;

        /// <summary>
        /// 按钮，ECHO Reset
        /// </summary>
        private Button m_BtnMEReset;
        /// <summary>
        /// Check box bound to Enable_MAGICVOICE (property 3).
        /// </summary>
        private CheckBox m_EnableMagicVoiceBtns;
        /// <summary>
        /// Check box bound to Enable_MICECHO (property 1), not to a separate effects switch.
        /// </summary>
        private CheckBox m_EnableMircophoneEffectsBtn;

        /// <summary>
        /// 类构造函数
        /// </summary>
        public apoMicInKaraoke()
        {
            Name = "MicInKaraoke";
            m_UIFileName = "apoMicInKaraoke.xaml";
            //设备的数据流向
            m_DataFlow = EDataFlow.eCapture;
            //插孔类型
            m_JackType = FormFactor.Mic;

            //定义注册表属性
            m_PropertySet = new Dictionary<int, ProfilePropertySet>();
            // Keys 1 to 4 are read through .Name by the methods below; each key's entry supplies
            // the property name used for reads and writes.
            m_PropertySet.Add(0, new ProfilePropertySet("", "BtnEnableEffects", typeof(uint), 0u, ""));
            m_PropertySet.Add(1, new ProfilePropertySet("Enable_MICECHO", "", typeof(uint), 0u, ""));
            m_PropertySet.Add(2, new ProfilePropertySet("MICECHO_Level", "", typeof(int), 0, ""));
            m_PropertySet.Add(3, new ProfilePropertySet("Enable_MAGICVOICE", "", typeof(uint), 0u, ""));
            m_PropertySet.Add(4, new ProfilePropertySet("MagicVoice_Selection", "", typeof(uint), 0u, ""));

            //和主页面底部的“启用效果”的联动关系
            EnablePropertyName = new string[2, 2] { { "Enable_MICECHO", "EffectStatus_CSI" }, { "Enable_MAGICVOICE", "EffectStatus_CSI" } };

            // Four slots, filled by EventHandlerMapping in Monster, Cartoon, Man, Woman order; the
            // slot number is the stored MagicVoice_Selection value.
            m_MagicVoiceBtns = new RadioButton[4];
        }

        /// <summary>
        /// 当前设备是否支持此功能
        /// </summary>
        /// <param name="DevInfo"></param>
        /// <returns></returns>
        public override bool IsSupported(DEVICEINFO DevInfo)
        {
            // The mask has two bits set (0x20000 and 0x8000), and both must be present in the DSP0
            // feature word for the page to be supported.
            uint dw = 0x28000u;

            if ((EndpointObject.m_FeatureSupportDSP0 & dw) == dw)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 根据注册表，勾选当前界面的控件值
        /// </summary>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        public override void GetUIValue(object arg1, object arg2)
        {
            UInt32 value;
            Object objValue = null;

            // objValue is reused by ref for each read that follows; a nonzero result checks the
            // box.
            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, m_PropertySet[1].Name, null, ref objValue, typeof(UInt32), 0u);
            m_EnableMircophoneEffectsBtn.IsChecked = Convert.ToBoolean(objValue, GlobalClass.NumberFormatBy_enUS.NumberFormat);

            //回声
            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, m_PropertySet[2].Name, null, ref objValue, typeof(Int32), 0u);
            // The stored integer level is placed straight on the slider. This also raises
            // EchoLevel_ValueChanged, which writes the same value back.
            m_EchoLevel.Value = Convert.ToSingle(objValue);

            GlobalClass.GetPropertyValue(EndpointObject.DevInfo, m_PropertySet[3].Name, null, ref objValue, typeof(UInt32), 0u);
            m_EnableMagicVoiceBtns.IsChecked = Convert.ToBoolean(objValue, GlobalClass. NumberFormatBy_enUS.NumberFormat);

            // Unlike the other reads, this one passes 1u as the final argument.
            GlobalClass. GetPropertyValue(EndpointObject.DevInfo,m_PropertySet[4].Name, null, ref objValue, typeof(UInt32),1u);
            value = Convert.ToUInt32(objValue,GlobalClass.NumberFormatBy_enUS.NumberFormat);

            // The stored selection indexes the button array directly, so only 0 to 3 are valid;
            // for example, 2 checks BtnMan, and 4 or more would throw IndexOutOfRangeException.
            m_MagicVoiceBtns[value].IsChecked = true;

        }

        /// <summary>
        /// 在当前界面查找相应的控件
        /// 并为这些控件添加响应函数
        /// </summary>
        /// <returns></returns>
        public override int EventHandlerMapping()
        {
            // Each FindName result is cast directly, so a missing or renamed XAML element leaves a
            // null field or throws on the cast.
            m_EnableMagicVoiceBtns = (CheckBox)m_UI.FindName("BtnEnableMagicVoice");
            m_MagicVoiceBtns[0] = (RadioButton)m_UI.FindName("BtnMonster");
            m_MagicVoiceBtns[1] = (RadioButton)m_UI.FindName("BtnCartoon");
            m_MagicVoiceBtns[2] = (RadioButton)m_UI.FindName("BtnMan");
            m_MagicVoiceBtns[3] = (RadioButton)m_UI.FindName("BtnWoman");

            m_EnableMircophoneEffectsBtn = (CheckBox)m_UI.FindName("BtnEnableMircophoneEffects");
            m_EchoLevel = (Slider)m_UI.FindName("EchoLevel");
            m_BtnMEReset = (Button)m_UI.FindName("BtnMEReset");

            m_EnableMagicVoiceBtns.Click += new RoutedEventHandler(EnableMagicVoice_Click);

            m_BtnMEReset.Click += new RoutedEventHandler(BtnMEReset_Click);
            m_EnableMircophoneEffectsBtn.Click += new RoutedEventHandler(EnableMircophoneEffectsBtn_Click);

            // All four voice buttons share one handler, which tells them apart by their Tag.
            for (int i = 0; i < m_MagicVoiceBtns.Length; i++)
            {
                m_MagicVoiceBtns[i].Click += new RoutedEventHandler(MagicVoiceBtns_Click);
            }

            m_EchoLevel.ValueChanged += new RoutedPropertyChangedEventHandler<double>(EchoLevel_ValueChanged);

            // The base mapping runs after this class's own controls are wired.
            base.EventHandlerMapping();
            return 0;
        }

        /// <summary>
        /// 释放所有子控件的响应函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void UnloadUI(Object sender, RoutedEventArgs e)
        {
            // Removing with a new delegate works because delegates compare equal when their target
            // and method match.
            m_EnableMagicVoiceBtns.Click -= new RoutedEventHandler(EnableMagicVoice_Click);
            m_BtnMEReset.Click -= new RoutedEventHandler(BtnMEReset_Click);
            m_EnableMircophoneEffectsBtn.Click -= new RoutedEventHandler(EnableMircophoneEffectsBtn_Click);

            for (int i = 0; i < m_MagicVoiceBtns.Length; i++)
            {
                m_MagicVoiceBtns[i].Click -= new RoutedEventHandler(MagicVoiceBtns_Click);
                // The array itself is kept, so a later EventHandlerMapping can refill the slots.
                m_MagicVoiceBtns[i] = null;
            }

            m_EchoLevel.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(EchoLevel_ValueChanged);

            m_EnableMagicVoiceBtns = null;
            m_EnableMircophoneEffectsBtn = null;
            m_BtnMEReset = null;
            m_EchoLevel = null;

            // The base unload runs last, after the local references are cleared.
            base.UnloadUI(sender, e);
        }

        /// <summary>
        /// “回声”开关的响应函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>

        private void EnableMircophoneEffectsBtn_Click(object sender, RoutedEventArgs e)
        {
            // Switching echo on first writes 0 to Enable_MAGICVOICE. The magic voice check box is
            // not updated here.
            if (m_EnableMircophoneEffectsBtn.IsChecked == true)
            {
                GlobalClass.SetPropertyValue(EndpointObject.DevInfo, m_PropertySet[3].Name, Convert.ToUInt32(false, GlobalClass.NumberFormatBy_enUS.NumberFormat));
            }

            // A checked box is stored as 1, and unchecked as 0.
            GlobalClass.SetPropertyValue(EndpointObject.DevInfo, m_PropertySet[1].Name, Convert.ToUInt32(m_EnableMircophoneEffectsBtn.IsChecked, GlobalClass.NumberFormatBy_enUS.NumberFormat));
        }

        /// <summary>
        /// “回声及混响”滑块的响应函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EchoLevel_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider's double is rounded to an integer with banker's rounding, so 2.5 is
            // stored as 2 and 3.5 as 4.
            GlobalClass.SetPropertyValue(EndpointObject.DevInfo, m_PropertySet[2].Name, Convert.ToInt32(Math.Round(e.NewValue)));
        }

        private void EnableMagicVoice_Click(object sender, RoutedEventArgs e)
        {
            // This mirrors the echo switch: turning magic voice on writes 0 to Enable_MICECHO
            // before storing its own state.
            if (m_EnableMagicVoiceBtns.IsChecked == true)
            {
                GlobalClass. SetPropertyValue(EndpointObject.DevInfo, m_PropertySet[1].Name, Convert.ToUInt32(false, GlobalClass.NumberFormatBy_enUS.NumberFormat));
            }

            GlobalClass.SetPropertyValue(EndpointObject.DevInfo, m_PropertySet[3].Name, Convert.ToUInt32(m_EnableMagicVoiceBtns.IsChecked, GlobalClass.NumberFormatBy_enUS.NumberFormat));
        }

        /// <summary>
        /// “变声”按钮的响应函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// 
        private void MagicVoiceBtns_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement uiElement = (FrameworkElement)sender;

            // The Tag is parsed as an unsigned number. GetUIValue later uses that number as the
            // index into m_MagicVoiceBtns.
            GlobalClass.SetPropertyValue(EndpointObject.DevInfo, m_PropertySet[4].Name, Convert.ToUInt32(uiElement.Tag, GlobalClass.NumberFormatBy_enUS.NumberFormat));

        }

        private void BtnMEReset_Click(object sender, RoutedEventArgs e)
        {
            // Reset stores a level of 0 only while echo is checked; the slider position is not
            // changed here.
            if (m_EnableMircophoneEffectsBtn.IsChecked == true)
            {
                GlobalClass.SetPropertyValue(EndpointObject.DevInfo, m_PropertySet[2].Name, Convert.ToUInt32(0, GlobalClass.NumberFormatBy_enUS.NumberFormat));
            }
        }
    }
}

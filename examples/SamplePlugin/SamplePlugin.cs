/*
 * Provides a sample plug-in assembly for the manager to load. Two forms carry the IPlugin marker,
 * and each one has a descriptor class whose MappingType points back to it and supplies its menu
 * text, right flag, parent node text, replaced module and module ID. SampleOption describes a
 * combo-box setting for the tool form. SampleCheckData returns control and validator names for the
 * mapping ID SYS001. In each form the parameterless constructor chains to the string constructor,
 * so both creation paths set Text.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PluginManager;

namespace SamplePlugin
{
    /// <summary>
    /// 取代主程式系統表單（Host.FrmSystem）的外加模組表單。
    /// </summary>
    public class FrmSampleReplace : Form, IPlugin
    {
        /// <summary>
        /// 建立表單。
        /// </summary>
        public FrmSampleReplace()
            : this("範例取代表單")
        {
        }

        /// <summary>
        /// 以指定標題建立表單。
        /// </summary>
        /// <param name="text">表單標題。</param>
        public FrmSampleReplace(string text)
        {
            // When an instance is created with a string argument, this overload runs, so the
            // argument becomes the title.
            this.Text = text;
        }
    }

    /// <summary>
    /// 列於主程式選單的外加模組工具表單。
    /// </summary>
    public class FrmSampleTool : Form, IPlugin
    {
        /// <summary>
        /// 建立表單。
        /// </summary>
        public FrmSampleTool()
            : this("範例工具")
        {
        }

        /// <summary>
        /// 以指定標題建立表單。
        /// </summary>
        /// <param name="text">表單標題。</param>
        public FrmSampleTool(string text)
        {
            this.Text = text;
        }
    }

    /// <summary>
    /// FrmSampleReplace 的模組描述。
    /// </summary>
    public class SampleReplaceInfo : IPluginEx, IPluginEx2, IPluginEx3, IPluginExModuleID
    {
        public bool IsHaveRight()
        {
            // The tests read this back as PluginInfo.IsHaveRight set to true.
            return true;
        }

        public string GetText()
        {
            return "範例取代表單";
        }

        public string ReplaceModule()
        {
            // This must equal Type.FullName of Host.FrmSystem exactly. The tests show that
            // "host.frmsystem" finds no replacement.
            return "Host.FrmSystem";
        }

        public Type MappingType()
        {
            return typeof(FrmSampleReplace);
        }

        public string ParentNodeText()
        {
            return "系統";
        }

        public string GetModuleID()
        {
            // The tests expect this to come back as ModuleID "Plugin_SampleReplace", with the
            // prefix added.
            return "SampleReplace";
        }
    }

    /// <summary>
    /// FrmSampleTool 的模組描述。
    /// </summary>
    public class SampleToolInfo : IPluginEx, IPluginEx2, IPluginEx3, IPluginExModuleID
    {
        public bool IsHaveRight()
        {
            return false;
        }

        public string GetText()
        {
            return "範例工具";
        }

        public string ReplaceModule()
        {
            // An empty string means this form replaces no host module.
            return "";
        }

        public Type MappingType()
        {
            return typeof(FrmSampleTool);
        }

        public string ParentNodeText()
        {
            return "工具";
        }

        public string GetModuleID()
        {
            // This value already carries a lowercase "plugin_" prefix, and the tests expect
            // GetPluginModuleID to keep such a prefix unchanged.
            return "plugin_SampleTool";
        }
    }

    /// <summary>
    /// 範例工具的佈局內容選項。
    /// </summary>
    public class SampleOption : IPluginExOption
    {
        public string GetOptionText()
        {
            return "範例選項";
        }

        public string GetOptionType()
        {
            // Ties the option to the tool form by its full name, "SamplePlugin.FrmSampleTool".
            return typeof(FrmSampleTool).FullName;
        }

        public string GetOptionName()
        {
            return "SampleMode";
        }

        public string GetOptionParent()
        {
            return "範例";
        }

        public string GetControlType()
        {
            // "COMBO" pairs with GetComboList, which supplies the entries for the control.
            return "COMBO";
        }

        public string GetDescription()
        {
            return "範例工具的執行模式";
        }

        public decimal GetDisplayIndex()
        {
            return 1;
        }

        public Dictionary<int, string> GetComboList()
        {
            // Key 0 maps to "關閉" and key 1 maps to "開啟". The tests read entry [1].
            Dictionary<int, string> ComboList = new Dictionary<int, string>();
            ComboList.Add(0, "關閉");
            ComboList.Add(1, "開啟");
            return ComboList;
        }
    }

    /// <summary>
    /// 依設定隱藏系統編號 SYS001 修改功能的控制項與驗證器。
    /// </summary>
    public class SampleCheckData : IPluginCheckDataBySetting
    {
        public string MappingID
        {
            get
            {
                // The tests show that " SYS001 " with spaces matches this ID, while "sys001" does
                // not.
                return "SYS001";
            }
        }

        public string SystemFileName()
        {
            return "SystemControl";
        }

        public string PluginFileName()
        {
            return "SampleControl";
        }

        public string SystemValidatorName()
        {
            return "SystemValidator";
        }

        public string PluginValidatorName()
        {
            return "SampleValidator";
        }
    }
}

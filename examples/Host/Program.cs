/*
 * Shows the PluginManager query API by building a manager with its default paths and calling each
 * query once. The calls cover plug-in types, options, functions picked by interface name and by
 * mapping ID, an object picked by base class, creation of an instance by class name, replacement
 * forms and the module ID prefix. Each result is printed on a numbered console line from 1 to 9,
 * and any null or empty result prints the shared "nothing found" text. FrmSystem has no members of
 * its own and is only the key that the replacement lookups use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PluginManager;

namespace Host
{
    /// <summary>
    /// 主程式的系統表單，外加模組可以取代此表單。
    /// </summary>
    public class FrmSystem : Form
    {
    }

    /// <summary>
    /// 範例主程式：使用 Host.exe 旁的 Enhancement 資料夾，逐一執行 PluginManager 的各項功能。
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Printed for any query that returns null or an empty array.
        /// </summary>
        private const string NothingFound = "nothing found";

        public static void Main()
        {
            // The parameterless constructor keeps the default PluginPath and ConfigFilePath, which
            // the tests expect to be the Enhancement folder beside the executable and
            // PluginConfig.xml inside it.
            PluginManager.PluginManager Manager = new PluginManager.PluginManager();

            Console.WriteLine("1 PluginPath: {0}; ConfigFilePath: {1}", Manager.PluginPath, Manager.ConfigFilePath);

            PluginInfo[] PluginList = Manager.GetPluginTypeList();
            // The null check comes before Length so that a null array prints "nothing found"
            // instead of throwing.
            Console.WriteLine("2 plug-ins: {0}", PluginList == null || PluginList.Length == 0 ? NothingFound : string.Join("; ", PluginList.Select(info => string.Format(
                "{0} (text {1}, right {2}, parent {3}, module ID {4}, replaces {5})",
                info.ObjectType.FullName, info.Text, info.IsHaveRight, info.ParentText, info.ModuleID, info.ReplaceModule))));

            PluginOptionInfo[] OptionList = Manager.GetPluginOptionList();
            // OptionComboList can be null for options that are not combos. Otherwise its pairs
            // print as key=value, so SampleOption prints "0=關閉, 1=開啟".
            Console.WriteLine("3 options: {0}", OptionList == null || OptionList.Length == 0 ? NothingFound : string.Join("; ", OptionList.Select(option => string.Format(
                "{0} (tab {1}, control {2}, entries {3})",
                option.OptionName, option.OptionParent, option.OptionControlType,
                option.OptionComboList == null ? "" : string.Join(", ", option.OptionComboList.Select(entry => entry.Key + "=" + entry.Value))))));

            object Function = Manager.GetPluginFunction("IPluginExOption");
            Console.WriteLine("4 function by interface IPluginExOption: {0}", Function == null ? NothingFound : Function.GetType().FullName);

            // The "as" cast turns a result that does not implement IPluginCheckDataBySetting into
            // null, and that null then prints as "nothing found".
            IPluginCheckDataBySetting Check = Manager.GetPluginFunction("IPluginCheckDataBySetting", "SYS001") as IPluginCheckDataBySetting;
            Console.WriteLine("5 IPluginCheckDataBySetting for SYS001: {0}", Check == null ? NothingFound : string.Format(
                "{0} (system file {1}, plug-in file {2}, system validator {3}, plug-in validator {4})",
                Check.GetType().FullName, Check.SystemFileName(), Check.PluginFileName(), Check.SystemValidatorName(), Check.PluginValidatorName()));

            object BaseTypeObject = Manager.GetBaseType("Form");
            Console.WriteLine("6 object by base class Form: {0}", BaseTypeObject == null ? NothingFound : BaseTypeObject.GetType().FullName);

            Dictionary<string, object> Properties = new Dictionary<string, object>();
            Properties.Add("Name", "frmSampleTool");
            // The single string argument selects the FrmSampleTool(string) constructor. The
            // dictionary entry sets Name on the new form, as the tests check.
            Form Instance = Manager.GetInstance("SamplePlugin.FrmSampleTool", new object[] { "由類別名稱建立" }, Properties) as Form;
            Console.WriteLine("7 SamplePlugin.FrmSampleTool by class name: {0}", Instance == null ? NothingFound : string.Format(
                "Text {0}, Name {1}", Instance.Text, Instance.Name));

            // The first lookup uses the Type and the parameterless constructor. The second uses
            // the full name "Host.FrmSystem" and a string constructor, so the two forms show
            // different Text values.
            Form ByType = Manager.GetInstanceByReplaceModule(typeof(FrmSystem), Type.EmptyTypes, new object[0]) as Form;
            Form ByName = Manager.GetInstanceByReplaceModule(typeof(FrmSystem).FullName, new Type[] { typeof(string) }, new object[] { "依名稱取代" }) as Form;
            Console.WriteLine("8 form replacing FrmSystem: by type {0}; by full name {1}",
                ByType == null ? NothingFound : ByType.GetType().FullName + " (Text " + ByType.Text + ")",
                ByName == null ? NothingFound : ByName.GetType().FullName + " (Text " + ByName.Text + ")");

            // The tests expect "Plugin_SampleTool" here, with the prefix added.
            Console.WriteLine("9 module ID for SampleTool: {0}", PluginManager.PluginManager.GetPluginModuleID("SampleTool"));
        }
    }
}

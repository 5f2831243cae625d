/*
 * Runs xUnit tests of PluginManager against a temporary plug-in folder built from
 * SamplePlugin.dll. The fixture creates a manager whose folder holds the DLL and a renamed .bak
 * copy. It also writes a settings XML file with a schema, with one row naming the DLL and its
 * IsNotLoad flag. The fixture comment says both type and option lists are read once per process,
 * and the Assert.Same checks compare lists from the shared manager and from a fresh one. So every
 * test that reads those lists goes through the one fixture manager. One test clears the static
 * type list through reflection, and any test that reads the list afterwards rebuilds it from the
 * folder it points to.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace PluginManager.Tests
{
    /// <summary>
    /// 共用的外加模組資料夾：SamplePlugin.dll、同一組件改名的 SamplePlugin.bak，以及啟用 SamplePlugin.dll 的設定檔。
    /// GetPluginTypeList 與 GetPluginOptionList 的結果整個行程只讀一次，所以讀這兩份清單的測試都用這個資料夾。
    /// </summary>
    public class PluginFolderFixture
    {
        /// <summary>
        /// The .bak copy is added beside the DLL after the manager is built. The type-list test
        /// then expects only the two types from the .dll file.
        /// </summary>
        public PluginFolderFixture()
        {
            Manager = CreateManager("SamplePlugin.dll", false);
            File.Copy(SamplePluginFile, Path.Combine(Manager.PluginPath, "SamplePlugin.bak"));
        }

        public PluginManager Manager { get; private set; }

        /// <summary>
        /// CodeBase gives the test assembly's location as a URI, and LocalPath turns that into a
        /// file path. SamplePlugin.dll is expected under an Enhancement folder next to the test
        /// assembly.
        /// </summary>
        private static readonly string SamplePluginFile = Path.Combine(
            Path.GetDirectoryName(new Uri(typeof(PluginFolderFixture).Assembly.CodeBase).LocalPath), "Enhancement", "SamplePlugin.dll");

        /// <summary>
        /// 在暫存資料夾放一份 SamplePlugin.dll 複本，並寫入含結構描述的設定檔，由設定值指向兩者。
        /// </summary>
        public static PluginManager CreateManager(string dllFileName, bool isNotLoad)
        {
            // Guid format "N" gives 32 hex digits with no hyphens. Each call therefore gets a
            // fresh folder, and File.Copy never meets an existing target.
            string root = Path.Combine(Path.GetTempPath(), "PluginManagerTests", Guid.NewGuid().ToString("N"));
            string folder = Path.Combine(root, "Enhancement");
            Directory.CreateDirectory(folder);
            File.Copy(SamplePluginFile, Path.Combine(folder, dllFileName));

            // The DataSet name becomes the XML root element and the table name becomes the row
            // element. The DllFileName and IsNotLoad columns are what the configuration row holds.
            DataSet DS = new DataSet("PluginConfig");
            DataTable DT = DS.Tables.Add("Plugin");
            DT.Columns.Add("DllFileName", typeof(string));
            DT.Columns.Add("IsNotLoad", typeof(bool));
            DT.Rows.Add(dllFileName, isNotLoad);
            string configFile = Path.Combine(root, "Settings.xml");
            // WriteSchema embeds the schema, so when the file is read back IsNotLoad keeps its
            // bool type instead of becoming text.
            DS.WriteXml(configFile, XmlWriteMode.WriteSchema);

            PluginManager manager = new PluginManager();
            // Both paths are set after construction and replace the defaults.
            manager.PluginPath = folder;
            manager.ConfigFilePath = configFile;
            return manager;
        }
    }

    /// <summary>
    /// Every test in this class shares the one fixture manager through IClassFixture.
    /// </summary>
    public class PluginManagerTests : IClassFixture<PluginFolderFixture>
    {
        private readonly PluginManager Manager;

        public PluginManagerTests(PluginFolderFixture fixture)
        {
            Manager = fixture.Manager;
        }

        private PluginInfo GetPluginInfo(string typeName)
        {
            // Single throws if there is no match or more than one match, so this also checks that
            // each form name appears only once.
            return Manager.GetPluginTypeList().Single(info => info.ObjectType.Name == typeName);
        }

        [Fact]
        public void DefaultPathsAndSetConfigFileSwitchesDllOff()
        {
            PluginManager defaults = new PluginManager();
            // The expected value is joined with a backslash, so this assertion assumes Windows
            // path separators.
            Assert.Equal(Application.StartupPath + @"\Enhancement", defaults.PluginPath);
            Assert.True(Directory.Exists(defaults.PluginPath));
            Assert.Equal(Application.StartupPath + @"\Enhancement\PluginConfig.xml", defaults.ConfigFilePath);

            // IsNotLoad is true here, so the copied DLL is switched off. The manager must then
            // find no IPluginCheckDataBySetting, even though the DLL is in the folder.
            PluginManager manager = PluginFolderFixture.CreateManager("SamplePluginOff.dll", true);
            Assert.True(File.Exists(manager.ConfigFilePath));
            Assert.Null(manager.GetPluginFunction("IPluginCheckDataBySetting"));
        }

        [Fact]
        public void GetPluginTypeListReadsDescriptorAndKeepsList()
        {
            PluginInfo info = GetPluginInfo("FrmSampleReplace");
            Assert.Equal("範例取代表單", info.Text);
            Assert.True(info.IsHaveRight);
            Assert.Equal("Host.FrmSystem", info.ReplaceModule);
            Assert.Equal("系統", info.ParentText);
            Assert.Equal("Plugin_SampleReplace", info.ModuleID);
            // Assert.Same checks reference identity. A brand-new manager returning the very same
            // array shows that the list is shared across instances.
            Assert.Same(Manager.GetPluginTypeList(), new PluginManager().GetPluginTypeList());
        }

        [Fact]
        public void TypeList_IgnoresFilesThatAreNotDllAndIPluginEx2GivesEachFormItsOwnDescriptor()
        {
            // Two entries means the .bak copy of the same assembly added nothing.
            Assert.Equal(2, Manager.GetPluginTypeList().Length);
            Assert.Equal("範例取代表單", GetPluginInfo("FrmSampleReplace").Text);
            Assert.Equal("範例工具", GetPluginInfo("FrmSampleTool").Text);
        }

        [Fact]
        public void GetPluginOptionList()
        {
            PluginOptionInfo option = Assert.Single(Manager.GetPluginOptionList());
            Assert.Equal("範例選項", option.OptionText);
            Assert.Equal("SamplePlugin.FrmSampleTool", option.OptionType);
            Assert.Equal("SampleMode", option.OptionName);
            Assert.Equal("範例", option.OptionParent);
            Assert.Equal("COMBO", option.OptionControlType);
            Assert.Equal("範例工具的執行模式", option.OptionDescription);
            // The decimal literal 1m matches the decimal returned by GetDisplayIndex.
            Assert.Equal(1m, option.OptionDisplayIndex);
            Assert.Equal("開啟", option.OptionComboList[1]);
            Assert.Same(Manager.GetPluginOptionList(), new PluginManager().GetPluginOptionList());
        }

        [Fact]
        public void GetPluginFunctionByInterfaceName()
        {
            IPluginExOption option = Assert.IsAssignableFrom<IPluginExOption>(Manager.GetPluginFunction("IPluginExOption"));
            Assert.Equal("SampleMode", option.GetOptionName());
        }

        [Fact]
        public void GetPluginFunctionByMappingID()
        {
            // Spaces around " SYS001 " still select SampleCheckData.
            IPluginCheckDataBySetting check = Assert.IsAssignableFrom<IPluginCheckDataBySetting>(
                Manager.GetPluginFunction("IPluginCheckDataBySetting", " SYS001 "));
            Assert.Equal("SystemControl", check.SystemFileName());
            Assert.Equal("SampleControl", check.PluginFileName());
            Assert.Equal("SystemValidator", check.SystemValidatorName());
            Assert.Equal("SampleValidator", check.PluginValidatorName());
        }

        [Fact]
        public void MappingIDThatMatchesNothingGivesNull()
        {
            // Both an unknown ID and a case variant of SYS001 give null.
            Assert.Null(Manager.GetPluginFunction("IPluginCheckDataBySetting", "SYS999"));
            Assert.Null(Manager.GetPluginFunction("IPluginCheckDataBySetting", "sys001"));
        }

        [Fact]
        public void GetBaseType()
        {
            // Disposing the form at the end of the using block releases its window resources.
            using (Form form = Assert.IsAssignableFrom<Form>(Manager.GetBaseType("Form")))
            {
                Assert.IsAssignableFrom<IPlugin>(form);
            }
            // The base class name "Object" combined with mapping ID SYS001 picks the check-data
            // class.
            IPluginCheckDataBySetting check = Assert.IsAssignableFrom<IPluginCheckDataBySetting>(Manager.GetBaseType("Object", "SYS001"));
            Assert.Equal("SYS001", check.MappingID);
        }

        [Fact]
        public void GetInstanceWithArgumentsAndProperties()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            properties.Add("Name", "frmTool");
            // "參數標題" goes to the string constructor and becomes Text. The dictionary sets Name
            // afterwards.
            object obj = Manager.GetInstance("SamplePlugin.FrmSampleTool", new object[] { "參數標題" }, properties);
            using (Form form = Assert.IsAssignableFrom<Form>(obj))
            {
                Assert.Equal("參數標題", form.Text);
                Assert.Equal("frmTool", form.Name);
            }
        }

        [Fact]
        public void GetInstanceByReplaceModule()
        {
            object obj = Manager.GetInstanceByReplaceModule(typeof(Host.FrmSystem), Type.EmptyTypes, new object[0]);
            using (Form form = Assert.IsAssignableFrom<Form>(obj))
            {
                Assert.Equal("SamplePlugin.FrmSampleReplace", form.GetType().FullName);
            }
            obj = Manager.GetInstanceByReplaceModule(typeof(Host.FrmSystem).FullName, new Type[] { typeof(string) }, new object[] { "取代" });
            using (Form form = Assert.IsAssignableFrom<Form>(obj))
            {
                Assert.Equal("SamplePlugin.FrmSampleReplace", form.GetType().FullName);
                Assert.Equal("取代", form.Text);
            }

            // 清單尚未讀過時（如行程剛啟動），PluginPath 指向尚未建立的資料夾：沒有取代表單。
            typeof(PluginManager).GetField("_PluginInfoList", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // With the shared list cleared, this manager builds its list from a folder path that
            // does not exist yet.
            PluginManager missing = new PluginManager();
            missing.PluginPath = Path.Combine(Path.GetTempPath(), "PluginManagerTests", Guid.NewGuid().ToString("N"));
            Assert.Null(missing.GetInstanceByReplaceModule(typeof(Host.FrmSystem), Type.EmptyTypes, new object[0]));
            // Directory.Delete throws if the folder is missing or not empty. This line therefore
            // expects the previous call to have left the folder created and empty. The next lookup
            // then runs with the folder gone again.
            Directory.Delete(missing.PluginPath);
            Assert.Null(missing.GetInstanceByReplaceModule(typeof(Host.FrmSystem).FullName, Type.EmptyTypes, new object[0]));
        }

        [Fact]
        public void ReplaceModuleThatNothingReplacesGivesNull()
        {
            // No plug-in names System.Windows.Forms.Form as its replaced module, and the lowercase
            // name matches nothing either.
            Assert.Null(Manager.GetInstanceByReplaceModule(typeof(Form), Type.EmptyTypes, new object[0]));
            Assert.Null(Manager.GetInstanceByReplaceModule("host.frmsystem", Type.EmptyTypes, new object[0]));
        }

        [Fact]
        public void GetPluginModuleIDAddsPrefix()
        {
            Assert.Equal("Plugin_SampleTool", PluginManager.GetPluginModuleID("SampleTool"));
        }

        [Fact]
        public void ModuleIDPrefixIsKeptInAnyCase()
        {
            // The prefix is recognised whatever its case, and an input that already has it is
            // returned unchanged.
            Assert.Equal("Plugin_SampleTool", PluginManager.GetPluginModuleID("Plugin_SampleTool"));
            Assert.Equal("plugin_SampleTool", PluginManager.GetPluginModuleID("plugin_SampleTool"));
        }
    }
}

/*
 * Finds plugin classes in DLLs in a plugin folder, loads each assembly by its path and creates
 * objects from types chosen by interface name, base class name, full class name or replaced module
 * name. Every folder scan uses the same steps: resolve PluginPath and ConfigFilePath, read the
 * first table of the optional config file, skip non-DLL files and DLLs whose first config row has
 * IsNotLoad set, load the assembly and walk its types. GetPluginTypeList and GetPluginOptionList
 * turn what they find into PluginInfo and PluginOptionInfo records and keep the arrays in static
 * fields, so all PluginManager instances share the first non-null result.
 * GetInstanceByReplaceModule works on that cached PluginInfo list, while the other lookups scan
 * the folder again on every call.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Collections;
using System.Data;
using System.Reflection;

namespace PluginManager
{
    /// <summary>
    /// 模組選項資料物件。
    /// </summary>
    public class PluginOptionInfo
    {
        /// <summary>
        /// 選項文字。
        /// </summary>
        public string OptionText
        {
            set
            {
                _Text = value;
            }
            get
            {
                return _Text;
            }
        }
        /// <summary>
        /// 佈局內容父項目名稱。
        /// </summary>
        public string OptionParent
        {
            set
            {
                _OptionParent = value;
            }
            get
            {
                return _OptionParent;
            }
        }
        /// <summary>
        /// 模組名稱物件型態。
        /// </summary>
        public string OptionType
        {
            get
            {
                return _OptionType;
            }
            set
            {
                _OptionType = value;
            }
        }
        /// <summary>
        /// 選項獲得名稱。
        /// </summary>
        public string OptionName
        {
            get
            {
                return _OptionName;
            }
            set
            {
                _OptionName = value;
            }
        }
        /// <summary>
        /// 選項控制項類型。
        /// </summary>
        public string OptionControlType
        {
            get
            {
                return _OptionControlType;
            }
            set
            {
                _OptionControlType = value;
            }
        }
        /// <summary>
        /// 選項描述資訊。
        /// </summary>
        public string OptionDescription
        {
            get
            {
                return _OptionDescription;
            }
            set
            {
                _OptionDescription = value;
            }
        }
        /// <summary>
        /// 選項顯示順序。
        /// </summary>
        public decimal OptionDisplayIndex
        {
            get
            {
                return _OptionDisplayIndex;
            }
            set
            {
                _OptionDisplayIndex = value;
            }
        }
        /// <summary>
        /// 選項下拉選單對應。
        /// </summary>
        public Dictionary<int, string> OptionComboList
        {
            get
            {
                return _OptionComboList;
            }
            set
            {
                _OptionComboList = value;
            }
        }
        /// <summary>
        /// The text fields start as empty strings. GetPluginOptionList leaves an option at these
        /// defaults when its plugin instance comes back null, so readers see "" instead of null for
        /// those entries.
        /// </summary>
        private string _Text = "";
        private string _OptionParent = "";
        private string _OptionType = "";
        private string _OptionName = "";
        private string _OptionControlType = "";
        private string _OptionDescription = "";
        /// <summary>
        /// Stays at decimal's default of 0 until GetDisplayIndex fills it, so options whose
        /// instance was not created share index 0.
        /// </summary>
        private decimal _OptionDisplayIndex;
        /// <summary>
        /// Null until GetComboList fills it, and stays null when the instance was not created or
        /// GetComboList itself returns null, so readers must check for null before using it.
        /// </summary>
        private Dictionary<int, string> _OptionComboList = null;
    }

    /// <summary>
    /// 模組資料物件。
    /// </summary>
    public class PluginInfo
    {
        /// <summary>
        /// 名稱物件型態。
        /// </summary>
        public Type ObjectType
        {
            get
            {
                return _ObjectType;
            }
            set
            {
                _ObjectType = value;
            }
        }
        /// <summary>
        /// 名稱（IPluginEx）。
        /// </summary>
        public string Text
        {
            get
            {
                return _Text;
            }
            set
            {
                _Text = value;
            }
        }
        /// <summary>
        /// 使用者是否有模組使用權限（IPluginEx）。
        /// </summary>
        public bool IsHaveRight
        {
            get
            {
                return _IsHaveRight;
            }
            set
            {
                _IsHaveRight = value;
            }
        }
        /// <summary>
        /// 模組取代類型名稱（IPluginEx）。
        /// </summary>
        public string ReplaceModule
        {
            get
            {
                return _ReplaceModule;
            }
            set
            {
                _ReplaceModule = value;
            }
        }
        /// <summary>
        /// 模組名稱父節點名稱（IPluginEx2）。
        /// </summary>
        public string ParentText
        {
            get
            {
                return _ParentText;
            }
            set
            {
                _ParentText = value;
            }
        }
        /// <summary>
        /// 取得模組中IPluginExModuleID介面得到的模組ID字串包含Plugin_字首。
        /// </summary>
        public string ModuleID
        {
            get
            {
                return _ModuleID;
            }
            set
            {
                _ModuleID = value;
            }
        }
        /// <summary>
        /// These defaults remain when SetPluginInfo accepts no IPluginEx type for this plugin: Text
        /// and ReplaceModule stay empty and IsHaveRight stays false, so the plugin is listed but
        /// reports no right and replaces no module.
        /// </summary>
        private string _Text = "";
        private string _ReplaceModule = "";
        private bool _IsHaveRight = false;
        /// <summary>
        /// GetPluginTypeList sets this to the IPlugin type before calling SetPluginInfo, which
        /// compares it with IPluginEx2.MappingType; it must be assigned first or that comparison
        /// fails.
        /// </summary>
        private Type _ObjectType = null;
        private string _ParentText = "";
        /// <summary>
        /// Holds the value after GetPluginModuleID has added the Plugin_ prefix, or stays empty
        /// when the assembly has no accepted IPluginExModuleID type.
        /// </summary>
        private string _ModuleID = "";
    }

    /// <summary>
    /// 依功能名稱介面所建立的工廠類別。
    /// </summary>
    public class PluginManager
    {
        /// <summary>
        /// 實作方式模組路徑。
        /// </summary>
        public string PluginPath
        {
            get
            {
                // An empty value, including an empty string passed to the setter, falls back to
                // the Enhancement folder under the application's startup folder on the next read.
                if (string.IsNullOrEmpty(_PluginPath))
                {
                    _PluginPath = Application.StartupPath + @"\Enhancement";
                    if (!Directory.Exists(_PluginPath))
                    {
                        // A failure to create the folder is swallowed, so the getter still returns
                        // the path even when the folder does not exist; callers must cope with a
                        // path that may be missing.
                        try
                        {
                            Directory.CreateDirectory(_PluginPath);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                return _PluginPath;

            }
            set
            {
                _PluginPath = value;
            }
        }
        /// <summary>
        /// 實作方式模組設定檔案路徑。
        /// </summary>
        public string ConfigFilePath
        {
            get
            {
                if (string.IsNullOrEmpty(_ConfigFilePath))
                {
                    // Built from the startup folder, not from PluginPath, so setting PluginPath
                    // alone does not move the config file; set both when plugins live elsewhere.
                    _ConfigFilePath = Application.StartupPath + @"\Enhancement\PluginConfig.xml";
                }
                return _ConfigFilePath;
            }
            set
            {
                _ConfigFilePath = value;
            }
        }

        /// <summary>
        /// Static, so the list from the first GetPluginTypeList call that finds the folder is
        /// returned to every later call on any instance, whatever PluginPath that instance uses;
        /// nothing in this class clears it.
        /// </summary>
        private static PluginInfo[] _PluginInfoList;
        /// <summary>
        /// Cached the same static way for GetPluginOptionList, independently of the plugin type
        /// list.
        /// </summary>
        private static PluginOptionInfo[] _PluginOptionInfoList;
        private string _PluginPath = "";
        private string _ConfigFilePath = "";

        /// <summary>
        /// 取得模組類別清單。
        /// </summary>
        /// <returns>模組物件清單。</returns>
        public PluginInfo[] GetPluginTypeList()
        {
            // Later calls return the cached array without scanning, so DLLs copied into the folder
            // after the first scan are not seen.
            if (_PluginInfoList != null)
            {
                return _PluginInfoList;
            }
            // 載入dll類別
            DirectoryInfo PluginFolder = new DirectoryInfo(this.PluginPath);
            // When the folder is missing it is created and null is returned without caching, so
            // the next call scans again; callers must handle null, as the replace-module lookups
            // do with an empty array.
            if (!PluginFolder.Exists)
            {
                PluginFolder.Create();
                return null;
            }

            PluginInfo[] ArrayPluginInfo = null;
            ArrayList ArrayResult = new ArrayList();

            // 載入設定檔
            DataSet DS = new DataSet();
            DataTable DT = null;
            // The config file is optional; without it DT stays null and every DLL in the folder is
            // considered. Only the first table read from the XML is used.
            if (File.Exists(ConfigFilePath))
            {
                DS.ReadXml(ConfigFilePath);
                DT = DS.Tables[0];
            }

            // 檢查每個dll是否實作IPlugin interface
            foreach (FileInfo file in PluginFolder.GetFiles())
            {
                // The extension check ignores case, so "Report.DLL" and "report.dll" both pass;
                // any other file in the folder is skipped.
                if (!file.Extension.Equals(".dll", StringComparison.OrdinalIgnoreCase))
                    continue;

                if (DT != null)
                {// 未載入的模組
                    // Single quotes in the file name are doubled because the name sits inside a
                    // quoted DataTable.Select literal; a file named O'x.dll gives the filter
                    // DllFileName = 'O''x.dll'.
                    DataRow[] DRS = DT.Select("DllFileName = '" + file.Name.Replace("'", "''") + "'");
                    if (DRS.Length > 0)
                    {
                        // Only the first matching row decides whether the DLL is skipped. A DLL
                        // with no row in the config file is always loaded.
                        if ((bool)DRS[0]["IsNotLoad"])
                        {
                            continue;
                        }
                    }
                }

                string strDllFileName = file.FullName;
                if (File.Exists(strDllFileName))
                {
                    Assembly AssemblyPlugin = null;
                    try
                    {
                        // Load failures are swallowed: AssemblyPlugin stays null and the scan
                        // moves on to the next file.
                        AssemblyPlugin = Assembly.LoadFile(strDllFileName);
                    }
                    catch
                    {
                    }

                    if (AssemblyPlugin != null)
                    {
                        Type[] AssemblyTypeList = AssemblyPlugin.GetTypes();
                        foreach (Type AssemblyType in AssemblyTypeList)
                        {
                            // GetInterface matches by the interface's name string, so a type
                            // counts when it implements any interface named IPlugin; one IPlugin
                            // type gives one PluginInfo.
                            if (AssemblyType.GetInterface("IPlugin") != null)
                            {
                                PluginInfo PluginInfo = new PluginInfo();
                                // The record is added before SetPluginInfo fills it, so an IPlugin
                                // type keeps its entry with default values even when no matching
                                // IPluginEx type is found.
                                ArrayResult.Add(PluginInfo);
                                PluginInfo.ObjectType = AssemblyType;
                                // The whole assembly is passed, not the IPlugin type: the text,
                                // right and replacement data come from a separate IPluginEx type
                                // in the same DLL, picked by SetPluginInfo.
                                SetPluginInfo(AssemblyPlugin, PluginInfo);
                            }
                        }
                    }
                }
            }

            // Order follows GetFiles and then GetTypes. The array is cached even when it is empty,
            // so an empty folder stays empty for later calls.
            ArrayPluginInfo = (PluginInfo[])ArrayResult.ToArray(typeof(PluginInfo));
            _PluginInfoList = ArrayPluginInfo;
            return ArrayPluginInfo;
        }

        /// <summary>
        /// 設定PluginInfo之內容。
        /// </summary>
        /// <param name="assem">模組資訊。</param>
        /// <param name="pluginInfo">模組物件。</param>
        /// <returns>無。</returns>
        private void SetPluginInfo(Assembly assem, PluginInfo pluginInfo)
        {
            // Pairs the given IPlugin type with one IPluginEx type from the same assembly and
            // copies the data read from that instance into pluginInfo.
            Type[] AssemblyTypeList = assem.GetTypes();
            foreach (Type AssemblyType in AssemblyTypeList)
            {
                if (AssemblyType.GetInterface("IPluginEx") != null)
                {
                    // Each interface below is read from its own new instance created with no
                    // constructor arguments, so state set on one instance is not seen by the
                    // others. The cast needs the found type to implement this namespace's
                    // IPluginEx, not just an interface with that name.
                    IPluginEx pluginEx = (IPluginEx)assem.CreateInstance(
                                                AssemblyType.FullName,
                                                false,
                                                System.Reflection.BindingFlags.ExactBinding,
                                                null,
                                                null,
                                                null,
                                                null);
                    if (pluginEx == null)
                        continue;

                    // IPluginEx2 ties a descriptive type to one IPlugin type: when MappingType
                    // differs from pluginInfo.ObjectType this type is skipped and the scan tries
                    // the next one. A type without IPluginEx2 is accepted for any IPlugin type, so
                    // with IPlugin types A and B and IPluginEx types mapping to A and B, each
                    // PluginInfo gets its own text.
                    if (AssemblyType.GetInterface("IPluginEx2") != null)
                    {
                        IPluginEx2 pluginEx2 = (IPluginEx2)assem.CreateInstance(
                                AssemblyType.FullName,
                                false,
                                System.Reflection.BindingFlags.ExactBinding,
                                null,
                                null,
                                null,
                                null);
                        if (pluginEx2 != null)
                        {
                            if (!pluginInfo.ObjectType.Equals(pluginEx2.MappingType()))
                            {
                                continue;
                            }
                        }
                    }

                    // The values are copied once here; a later change in the plugin's rights is
                    // not seen until the static list is built again.
                    pluginInfo.IsHaveRight = pluginEx.IsHaveRight();
                    pluginInfo.Text = pluginEx.GetText();
                    pluginInfo.ReplaceModule = pluginEx.ReplaceModule();

                    if (AssemblyType.GetInterface("IPluginEx3") != null)
                    {
                        IPluginEx3 pluginEx3 = (IPluginEx3)assem.CreateInstance(
                                AssemblyType.FullName,
                                false,
                                System.Reflection.BindingFlags.ExactBinding,
                                null,
                                null,
                                null,
                                null);
                        if (pluginEx3 != null)
                        {
                            // Left empty when the type has no IPluginEx3 or its instance is null.
                            pluginInfo.ParentText = pluginEx3.ParentNodeText();
                        }
                    }
                    if (AssemblyType.GetInterface("IPluginExModuleID") != null)
                    {
                        IPluginExModuleID pluginExModuleID = (IPluginExModuleID)assem.CreateInstance(
                                AssemblyType.FullName,
                                false,
                                System.Reflection.BindingFlags.ExactBinding,
                                null,
                                null,
                                null,
                                null);
                        if (pluginExModuleID != null)
                        {
                            // The ID is normalised through GetPluginModuleID, so "AB" is stored as
                            // "Plugin_AB".
                            pluginInfo.ModuleID = PluginManager.GetPluginModuleID(pluginExModuleID.GetModuleID());
                        }
                    }
                    // Stops at the first accepted IPluginEx type, so a later one in GetTypes order
                    // cannot overwrite these fields.
                    break;
                }
            }
        }

        /// <summary>
        /// 取得單一模組功能物件。
        /// </summary>
        /// <param name="interfaceName">模組介面名稱。</param>
        /// <returns>模組功能物件。</returns>
        public object GetPluginFunction(string interfaceName)
        {
            // No cache here: each call reads the config file and walks the folder again, and each
            // DLL with a match yields a new object.
            DirectoryInfo PluginFolder = new DirectoryInfo(this.PluginPath);

            // 載入設定檔
            DataSet DS = new DataSet();
            DataTable DT = null;
            if (File.Exists(ConfigFilePath))
            {
                DS.ReadXml(ConfigFilePath);
                DT = DS.Tables[0];
            }
            object obj = null;
            // 檢查每個dll是否實作IPlugin interface
            foreach (FileInfo file in PluginFolder.GetFiles())
            {
                if (!file.Extension.Equals(".dll", StringComparison.OrdinalIgnoreCase))
                    continue;

                if (DT != null)
                {// 未載入的模組
                    DataRow[] DRS = DT.Select("DllFileName = '" + file.Name.Replace("'", "''") + "'");
                    if (DRS.Length > 0)
                    {
                        if ((bool)DRS[0]["IsNotLoad"])
                        {
                            continue;
                        }
                    }
                }
                string strDllFileName = file.FullName;
                if (File.Exists(strDllFileName))
                {
                    Assembly AssemblyPlugin = null;
                    try
                    {
                        AssemblyPlugin = Assembly.LoadFile(strDllFileName);
                    }
                    catch
                    {
                    }

                    if (AssemblyPlugin != null)
                    {
                        Type[] AssemblyTypeList = AssemblyPlugin.GetTypes();
                        foreach (Type AssemblyType in AssemblyTypeList)
                        {
                            // interfaceName is matched by name string as in GetPluginTypeList, so
                            // any interface with that name counts.
                            if (AssemblyType.GetInterface(interfaceName) != null)
                            {
                                obj = AssemblyPlugin.CreateInstance(
                                        AssemblyType.FullName,
                                        false,
                                        System.Reflection.BindingFlags.ExactBinding,
                                        null,
                                        null,
                                        null,
                                        null);
                                // The break ends only the type loop; the file loop goes on, so a
                                // later DLL with a match replaces obj and the result comes from
                                // the last such DLL in GetFiles order. A later DLL with no match
                                // leaves obj unchanged, and null means no DLL matched.
                                break;
                            }
                        }
                    }
                }
            }
            return obj;
        }
        /// <summary>
        /// 取得單一模組功能物件。
        /// </summary>
        /// <param name="interfaceName">模組介面名稱。</param>
        /// <param name="mappingID">對應系統編號。</param>
        /// <returns>模組功能物件。</returns>
        public object GetPluginFunction(string interfaceName, string mappingID)
        {
            // Like the one-argument overload, but returns only an instance whose MappingID
            // property equals mappingID, and stops at the first such instance.
            DirectoryInfo PluginFolder = new DirectoryInfo(this.PluginPath);

            // 載入設定檔
            DataSet DS = new DataSet();
            DataTable DT = null;
            if (File.Exists(ConfigFilePath))
            {
                DS.ReadXml(ConfigFilePath);
                DT = DS.Tables[0];
            }
            object obj = null;
            // 檢查每個dll是否實作IPlugin interface
            foreach (FileInfo file in PluginFolder.GetFiles())
            {
                if (!file.Extension.Equals(".dll", StringComparison.OrdinalIgnoreCase))
                    continue;

                if (DT != null)
                {// 未載入的模組
                    DataRow[] DRS = DT.Select("DllFileName = '" + file.Name.Replace("'", "''") + "'");
                    if (DRS.Length > 0)
                    {
                        if ((bool)DRS[0]["IsNotLoad"])
                        {
                            continue;
                        }
                    }
                }
                string strDllFileName = file.FullName;
                if (File.Exists(strDllFileName))
                {
                    Assembly AssemblyPlugin = null;
                    try
                    {
                        AssemblyPlugin = Assembly.LoadFile(strDllFileName);
                    }
                    catch
                    {
                    }

                    if (AssemblyPlugin != null)
                    {
                        Type[] AssemblyTypeList = AssemblyPlugin.GetTypes();
                        foreach (Type AssemblyType in AssemblyTypeList)
                        {
                            // The interface type is kept so MappingID can be looked up on it
                            // before the concrete type.
                            Type interfaceType = AssemblyType.GetInterface(interfaceName);
                            if (interfaceType != null)
                            {
                                obj = AssemblyPlugin.CreateInstance(
                                        AssemblyType.FullName,
                                        false,
                                        System.Reflection.BindingFlags.ExactBinding,
                                        null,
                                        null,
                                        null,
                                        null);
                                // MappingID is read through the interface when it declares that
                                // property, as IPluginCheckDataBySetting does; otherwise the
                                // concrete type is searched.
                                PropertyInfo IDInfo = interfaceType.GetProperty("MappingID");
                                if (IDInfo == null)
                                    IDInfo = obj.GetType().GetProperty("MappingID");
                                if (IDInfo != null)
                                {
                                    string thisMappingID = IDInfo.GetValue(obj, null)?.ToString();
                                    // Both sides are trimmed and compared case-sensitively: " A1 "
                                    // matches "A1" but not "a1". A null property value never
                                    // matches, and a null mappingID throws here once a candidate
                                    // has the property.
                                    if (mappingID.Trim().Equals(thisMappingID?.Trim()))
                                    {
                                        // The first match ends the whole scan, so DLLs after it
                                        // are never loaded by this call.
                                        return obj;
                                    }
                                }
                                // A candidate whose MappingID differs, or that has no MappingID
                                // property, is dropped, so the method returns null unless some
                                // candidate matches.
                                obj = null;
                            }
                        }
                        if (obj != null)
                        {
                            return obj;
                        }
                    }
                }
            }
            return obj;
        }

        /// <summary>
        /// 取得特定基礎類別的物件參考
        /// </summary>
        /// <param name="BaseClassName">基礎類別的名稱</param>
        /// <returns>具有該基礎類別的物件參考</returns>
        public object GetBaseType(string BaseClassName)
        {
            // 取得Plugin內所有的DLL檔
            DirectoryInfo SourceFolder = new DirectoryInfo(this.PluginPath);

            // 載入設定檔
            DataSet DS = new DataSet();
            DataTable DT = null;
            if (File.Exists(ConfigFilePath))
            {
                DS.ReadXml(ConfigFilePath);
                DT = DS.Tables[0];
            }
            object obj = null;
            // 如果是選擇已轉入的DLL檔，而且確為DLL檔的話...
            foreach (FileSystemInfo info in SourceFolder.GetFileSystemInfos())
            {
                // 如果是資料夾 
                if (!(info is FileInfo)) continue;
                if (!info.Extension.Equals(".dll", StringComparison.OrdinalIgnoreCase))
                    continue;

                if (DT != null)
                {
                    DataRow[] DRS = DT.Select("DllFileName = '" + info.Name.Replace("'", "''") + "'");
                    if (DRS.Length > 0)
                    {
                        if ((bool)DRS[0]["IsNotLoad"])
                        {
                            continue;
                        }
                    }
                }

                string strDllFileName = info.FullName;
                if (File.Exists(strDllFileName))
                {
                    Assembly AssemblyPlugin = null;
                    try
                    {
                        AssemblyPlugin = Assembly.LoadFile(strDllFileName);
                    }
                    catch (Exception)
                    {
                        AssemblyPlugin = null;
                    }

                    // 如果載入成功的話...
                    if (AssemblyPlugin != null)
                    {
                        // 取得模組的型別
                        Type[] AssemblyTypeList = AssemblyPlugin.GetTypes();
                        foreach (Type AssemblyType in AssemblyTypeList)
                        {
                            // 如果有和指定的基礎類別相符的話
                            if (AssemblyType.BaseType != null && AssemblyType.BaseType.Name == BaseClassName)
                            {
                                // 設定傳回值
                                obj = AssemblyPlugin.CreateInstance(AssemblyType.FullName);
                                // As in GetPluginFunction, only the type loop ends; the result
                                // comes from the last DLL in scan order that holds a match.
                                break;
                            }
                        }
                    }
                }
            }
            return obj;
        }
        /// <summary>
        /// 取得特定基礎類別的物件參考
        /// </summary>
        /// <param name="BaseClassName">基礎類別的名稱</param>
        /// <returns>具有該基礎類別的物件參考</returns>
        public object GetBaseType(string BaseClassName, string mappingID)
        {
            // 取得Plugin內所有的DLL檔
            DirectoryInfo SourceFolder = new DirectoryInfo(this.PluginPath);

            // 載入設定檔
            DataSet DS = new DataSet();
            DataTable DT = null;
            if (File.Exists(ConfigFilePath))
            {
                DS.ReadXml(ConfigFilePath);
                DT = DS.Tables[0];
            }
            object obj = null;

            // 如果是選擇已轉入的DLL檔，而且確為DLL檔的話...
            foreach (FileSystemInfo info in SourceFolder.GetFileSystemInfos())
            {
                // 如果是資料夾 
                if (!(info is FileInfo)) continue;
                if (!info.Extension.Equals(".dll", StringComparison.OrdinalIgnoreCase))
                    continue;

                if (DT != null)
                {
                    DataRow[] DRS = DT.Select("DllFileName = '" + info.Name.Replace("'", "''") + "'");
                    if (DRS.Length > 0)
                    {
                        if ((bool)DRS[0]["IsNotLoad"])
                        {
                            continue;
                        }
                    }
                }

                string strDllFileName = info.FullName;
                if (File.Exists(strDllFileName))
                {
                    Assembly AssemblyPlugin = null;
                    try
                    {
                        AssemblyPlugin = Assembly.LoadFile(strDllFileName);
                    }
                    catch (Exception)
                    {
                        AssemblyPlugin = null;
                    }

                    // 如果載入成功的話...
                    if (AssemblyPlugin != null)
                    {
                        // 取得模組的型別
                        Type[] AssemblyTypeList = AssemblyPlugin.GetTypes();
                        foreach (Type AssemblyType in AssemblyTypeList)
                        {
                            // 如果有和指定的基礎類別相符的話
                            if (AssemblyType.BaseType != null && AssemblyType.BaseType.Name == BaseClassName)
                            {
                                // 設定傳回值
                                obj = AssemblyPlugin.CreateInstance(AssemblyType.FullName);
                                // With an empty or whitespace mappingID the first match in scan
                                // order is returned at once, unlike the one-argument overload,
                                // which ends with the last one.
                                if (string.IsNullOrWhiteSpace(mappingID))
                                {
                                    return obj;
                                }
                                // Looked up on the concrete type only, not on any interface it
                                // implements.
                                PropertyInfo IDInfo = AssemblyType.GetProperty("MappingID");
                                if (IDInfo != null)
                                {
                                    string thisMappingID = IDInfo.GetValue(obj, null)?.ToString();
                                    if (mappingID.Trim().Equals(thisMappingID?.Trim()))
                                    {
                                        return obj;
                                    }
                                    // A candidate with a different MappingID clears obj, while one
                                    // with no MappingID property leaves its instance there. The
                                    // value returned after the scan is what the last matched
                                    // candidate left: its instance when it has no MappingID, null
                                    // when its MappingID differed.
                                    obj = null;
                                }
                            }
                        }
                    }
                }
            }
            return obj;
        }

        /// <summary>
        /// 取得特定型態並直接初始化物件。
        /// </summary>
        /// <param name="fullClassName">基礎類別的全名</param>
        /// <param name="args">初始化參數陣列</param>
        /// <returns>具有該基礎類別的物件參考</returns>
        public object GetInstance(string fullClassName, object[] args, Dictionary<string, object> properties)
        {
            // 取得Plugin內所有的DLL檔
            DirectoryInfo SourceFolder = new DirectoryInfo(this.PluginPath);

            // 載入設定檔
            DataSet DS = new DataSet();
            DataTable DT = null;
            if (File.Exists(ConfigFilePath))
            {
                DS.ReadXml(ConfigFilePath);
                DT = DS.Tables[0];
            }
            object obj = null;

            // 如果是選擇已轉入的DLL檔，而且確為DLL檔的話...
            foreach (FileSystemInfo info in SourceFolder.GetFileSystemInfos())
            {
                // 如果是資料夾 
                if (!(info is FileInfo)) continue;
                if (!info.Extension.Equals(".dll", StringComparison.OrdinalIgnoreCase))
                    continue;

                if (DT != null)
                {
                    DataRow[] DRS = DT.Select("DllFileName = '" + info.Name.Replace("'", "''") + "'");
                    if (DRS.Length > 0)
                    {
                        if ((bool)DRS[0]["IsNotLoad"])
                        {
                            continue;
                        }
                    }
                }
                string strDllFileName = info.FullName;
                if (File.Exists(strDllFileName))
                {
                    Assembly AssemblyPlugin = null;
                    try
                    {
                        AssemblyPlugin = Assembly.LoadFile(strDllFileName);
                    }
                    catch
                    {
                    }

                    // 如果載入成功的話...
                    if (AssemblyPlugin != null)
                    {
                        // 取得模組的型別
                        Type[] AssemblyTypeList = AssemblyPlugin.GetTypes();
                        foreach (Type AssemblyType in AssemblyTypeList)
                        {
                            // The full name must match exactly, namespace included, and only
                            // concrete classes qualify, so interfaces, structs and abstract
                            // classes are passed over.
                            if (AssemblyType.FullName == fullClassName && AssemblyType.IsClass && !AssemblyType.IsAbstract)
                            {
                                // args picks the constructor by the count and types of its
                                // elements; null or an empty array asks for the parameterless one.
                                obj = AssemblyPlugin.CreateInstance(
                                        AssemblyType.FullName,
                                        false,
                                        BindingFlags.Default,
                                        null,
                                        args,
                                        null,
                                        null);

                                // Each key names a public property of the created type and is set
                                // after construction; keys with no such property are skipped
                                // silently.
                                if (properties != null)
                                {
                                    foreach (string key in properties.Keys)
                                    {
                                        PropertyInfo propInfo = AssemblyType.GetProperty(key);
                                        if (propInfo != null)
                                        {
                                            propInfo.SetValue(obj, properties[key], null);
                                        }
                                    }
                                }
                                // Only the type loop ends: when several DLLs define the same full
                                // name each is instantiated, and the one from the last DLL scanned
                                // is returned.
                                break;
                            }
                        }
                    }
                }
            }
            return obj;
        }

        /// <summary>
        /// 使用指定 SQLControlID 指定取代取得模組瓶類別物件。
        /// </summary>
        /// <param name="replaceType">指定 SQLControlID。</param>
        /// <param name="parameterTypes">傳入參數類型。</param>
        /// <param name="parameterValues">傳入的參數</param>
        /// <returns>取得物件。</returns>
        public object GetInstanceByReplaceModule(Type replaceType, Type[] parameterTypes, object[] parameterValues)
        {
            object obj = null;
            // GetPluginTypeList returns null when the folder was missing; no form replaces it then.
            PluginInfo[] infoList = GetPluginTypeList() ?? new PluginInfo[0];
            foreach (PluginInfo info in infoList)
            {
                // Ordinal, case-sensitive comparison against the full type name, and only the
                // first match in the cached list is used; entries whose ReplaceModule was left
                // empty never match a non-empty name.
                if (info.ReplaceModule.Equals(replaceType.FullName))
                {
                    // GetConstructor looks for a public instance constructor whose parameter types
                    // equal parameterTypes exactly and in order.
                    ConstructorInfo ci = info.ObjectType.GetConstructor(parameterTypes);
                    // The cast to Form requires the replacing plugin type to derive from Form,
                    // although the value is returned as object.
                    obj = (Form)ci.Invoke(parameterValues);
                    break;
                }
            }
            // Null when no cached plugin replaces the given type, including when the plugin folder
            // was missing.
            return obj;
        }

        /// <summary>
        /// 使用指定 SQLControlID 指定取代取得模組瓶類別物件。
        /// </summary>
        /// <param name="FullName">指定 SQLControlID。</param>
        /// <param name="parameterTypes">傳入參數類型。</param>
        /// <param name="parameterValues">傳入的參數</param>
        /// <returns>取得物件。</returns>
        public object GetInstanceByReplaceModule(string FullName, Type[] parameterTypes, object[] parameterValues)
        {
            object obj = null;
            PluginInfo[] infoList = GetPluginTypeList() ?? new PluginInfo[0];
            foreach (PluginInfo info in infoList)
            {
                // Same lookup as the Type overload with the name supplied directly; passing
                // typeof(X).FullName gives the same result.
                if (info.ReplaceModule.Equals(FullName))
                {
                    ConstructorInfo ci = info.ObjectType.GetConstructor(parameterTypes);
                    obj = (Form)ci.Invoke(parameterValues);
                    break;
                }
            }
            return obj;
        }

        /// <summary>
        /// 準備模組系統編號的命名方法。
        /// </summary>
        /// <param name="value">程式模組指定的內容</param>
        public static string GetPluginModuleID(string value)
        {
            // The prefix check ignores case, so "plugin_ab" is returned unchanged while "ab"
            // becomes "Plugin_ab"; a null value throws.
            if (!value.StartsWith("Plugin_", StringComparison.OrdinalIgnoreCase))
                value = "Plugin_" + value;
            return value;
        }

        /// <summary>
        /// 取得模組類別清單。
        /// </summary>
        /// <returns>模組物件清單。</returns>
        public PluginOptionInfo[] GetPluginOptionList()
        {
            // Cached statically like the plugin type list; the two caches are built and kept
            // separately.
            if (_PluginOptionInfoList != null)
            {
                return _PluginOptionInfoList;
            }
            // 載入dll類別
            DirectoryInfo PluginFolder = new DirectoryInfo(this.PluginPath);
            // A missing folder is created and null is returned without caching, so the next call
            // scans again.
            if (!PluginFolder.Exists)
            {
                PluginFolder.Create();
                return null;
            }

            ArrayList ArrayResult = new ArrayList();

            // 載入設定檔
            DataSet DS = new DataSet();
            DataTable DT = null;
            if (File.Exists(ConfigFilePath))
            {
                DS.ReadXml(ConfigFilePath);
                DT = DS.Tables[0];
            }

            // 檢查每個dll是否實作IPlugin interface
            foreach (FileInfo file in PluginFolder.GetFiles())
            {
                if (!file.Extension.Equals(".dll", StringComparison.OrdinalIgnoreCase))
                    continue;

                if (DT != null)
                {// 未載入的模組
                    DataRow[] DRS = DT.Select("DllFileName = '" + file.Name.Replace("'", "''") + "'");
                    if (DRS.Length > 0)
                    {
                        if ((bool)DRS[0]["IsNotLoad"])
                        {
                            continue;
                        }
                    }
                }

                string strDllFileName = file.FullName;
                if (File.Exists(strDllFileName))
                {
                    Assembly AssemblyPlugin = null;
                    try
                    {
                        AssemblyPlugin = Assembly.LoadFile(strDllFileName);
                    }
                    catch
                    {
                    }

                    if (AssemblyPlugin != null)
                    {
                        Type[] AssemblyTypeList = AssemblyPlugin.GetTypes();
                        foreach (Type AssemblyType in AssemblyTypeList)
                        {
                            // Every IPluginExOption type gives one entry, so one DLL can supply
                            // many options; unlike GetPluginTypeList, options are not paired with
                            // IPlugin types.
                            if (AssemblyType.GetInterface("IPluginExOption") != null)
                            {
                                PluginOptionInfo PluginOptionInfo = new PluginOptionInfo();
                                // The entry is added before the instance is created, so a null
                                // instance still leaves an entry holding the PluginOptionInfo
                                // defaults.
                                ArrayResult.Add(PluginOptionInfo);
                                IPluginExOption pluginExOption = (IPluginExOption)AssemblyPlugin.CreateInstance(
                                                            AssemblyType.FullName,
                                                            false,
                                                            System.Reflection.BindingFlags.ExactBinding,
                                                            null,
                                                            null,
                                                            null,
                                                            null);
                                if (pluginExOption != null)
                                {
                                    PluginOptionInfo.OptionText = pluginExOption.GetOptionText();
                                    PluginOptionInfo.OptionType = pluginExOption.GetOptionType();
                                    PluginOptionInfo.OptionName = pluginExOption.GetOptionName();
                                    PluginOptionInfo.OptionParent = pluginExOption.GetOptionParent();
                                    PluginOptionInfo.OptionControlType = pluginExOption.GetControlType();
                                    PluginOptionInfo.OptionDescription = pluginExOption.GetDescription();
                                    PluginOptionInfo.OptionDisplayIndex = pluginExOption.GetDisplayIndex();
                                    // The dictionary reference is stored as returned by the plugin
                                    // instance.
                                    PluginOptionInfo.OptionComboList = pluginExOption.GetComboList();
                                }
                            }
                        }
                    }
                }
            }

            // Entries stay in scan order; the display index values are stored but not used to sort
            // here.
            PluginOptionInfo[] ArrayPluginOptionInfo = (PluginOptionInfo[])ArrayResult.ToArray(typeof(PluginOptionInfo));
            _PluginOptionInfoList = ArrayPluginOptionInfo;
            return ArrayPluginOptionInfo;
        }

    }
}

namespace PluginManager
{
    /// <summary>
    /// 標示外加模組功能類別（GetPluginTypeList 只列出實作此介面的類別）。
    /// </summary>
    public interface IPlugin
    {
    }
}

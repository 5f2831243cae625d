namespace PluginManager
{
    /// <summary>
    /// 依設定控制項檔名以及驗證器名稱隱藏系統修改的功能。
    /// </summary>
    public interface IPluginCheckDataBySetting
    {
        // 取得模組對應的系統編號。
        string MappingID { get; }
        // 系統控制項檔名。
        string SystemFileName();
        // 模組控制項檔名。
        string PluginFileName();
        // 系統控制項驗證器檔名。
        string SystemValidatorName();
        // 模組控制項驗證器檔名。
        string PluginValidatorName();
    }
}

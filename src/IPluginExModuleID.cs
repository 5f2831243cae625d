namespace PluginManager
{
    /// <summary>
    /// 取得模組名稱類別（依ELLIPSE系統模組名稱為主，
    /// 並在模組集合類別之後直接寫入程式模組名稱，
    /// 再SYS021中需要設定模組的程式名稱）。
    /// </summary>
    public interface IPluginExModuleID
    {
        /// <summary>
        /// 取得模組名稱類別（依ELLIPSE系統模組名稱為主，
        /// 並在模組集合類別之後直接寫入程式模組名稱，
        /// 再SYS021中需要設定模組的程式名稱）。
        /// </summary>
        /// <returns></returns>
        string GetModuleID();
    }
}

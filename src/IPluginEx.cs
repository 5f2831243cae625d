namespace PluginManager
{
    /// <summary>
    /// 回覆FrmSYS_Main功能名稱列，使用者介面模組功能名稱集合。
    /// </summary>
    public interface IPluginEx
    {
        /// <summary>
        ///  取得帳號是否可以使用此模組。
        /// </summary>
        /// <returns></returns>
        bool IsHaveRight();

        /// <summary>
        /// 取得外加模組益發選項的名稱。
        /// </summary>
        /// <returns></returns>
        string GetText();

        /// <summary>
        /// 取得系統模組名稱。
        /// 用來提供模組取代預設系統模組報表功能。
        /// </summary>
        /// <returns></returns>
        string ReplaceModule();
    }
}

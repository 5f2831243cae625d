using System.Collections.Generic;

namespace PluginManager
{
    /// <summary>
    /// Implemented by a module to describe one setting shown on an options page;
    /// PluginManager.GetPluginOptionList needs a public parameterless constructor and copies each
    /// value into a PluginOptionInfo. GetOptionParent names the tab that holds the control,
    /// GetControlType picks the control kind from the codes listed below, and GetDisplayIndex
    /// orders the controls, smaller values first. GetComboList supplies the combo entries for a
    /// COMBO control.
    /// </summary>
    public interface IPluginExOption
    {
        /// <summary>
        /// 取得選項顯示文字。
        /// <remarks>
        /// <para>選項文字，提供TreeView顯示用的文字字詞。</para>
        /// </remarks>
        /// </summary>
        /// <returns>選項顯示文字。</returns>
        string GetOptionText();

        /// <summary>
        /// 取得模組名稱型態。
        /// <para>註：模組所依附的主模組類別。</para>
        /// </summary>
        /// <returns>選項型態類別。</returns>
        string GetOptionType();

        /// <summary>
        /// 取得選項名稱。
        /// <para>註：指定選項代號，近能使用英文或數字的組合。</para>
        /// </summary>
        /// <returns>選項名稱。</returns>
        string GetOptionName();

        /// <summary>
        /// 取得選項佈局內容位置。
        /// <para>註：佈局內容頁籤名稱。</para>
        /// </summary>
        /// <returns>選項所在類別名稱。</returns>
        string GetOptionParent();

        /// <summary>
        /// 取得佈局內容標籤控制項型態。
        /// <para>註：取得控制項型態。</para>
        /// <para>可用控制項說明列表：</para>
        /// <list type="table">
        /// <item><term>TC：文字方塊。</term></item>
        /// <item><term>CB：勾選方塊。</term></item>
        /// <item><term>COMBO：下拉式選單。</term></item>
        /// <item><term>DATE：日期時間選擇元件。</term></item>
        /// <item><term>INT：整數輸入方塊。</term></item>
        /// <item><term>LABEL：標籤文字顯示。</term></item>
        /// </list>
        /// </summary>
        /// <returns>控制項型態。</returns>
        string GetControlType();

        /// <summary>
        /// 取得佈局內容標籤控制項標籤描述。
        /// <para>註：取得控制項標籤描述。</para>
        /// </summary>
        /// <returns>標籤描述。</returns>
        string GetDescription();

        /// <summary>
        /// 取得佈局內容標籤顯示排序。
        /// <para>註：取得控制項標籤精細佈局序列號碼，
        /// 小若順序顯示在前段；控制項高度自動微調，以防遮蓋發生。
        /// </para>
        /// </summary>
        /// <returns>標籤顯示排序。</returns>
        decimal GetDisplayIndex();

        /// <summary>
        /// 取得選項下拉選單內容對應。
        /// <para>註：下拉式選單對應切換值與屬性。</para>
        /// </summary>
        /// <returns>標籤顯示排序。</returns>
        Dictionary<int, string> GetComboList();
    }
}

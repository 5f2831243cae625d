using System;

namespace PluginManager
{
    /// <summary>
    /// 回覆使用者介面功能層級所依附的類別（型態）。
    /// </summary>
    public interface IPluginEx2
    {
        /// <summary>
        /// 取得使用者介面功能層級所依附的類別（型態）。
        /// </summary>
        /// <returns></returns>
        Type MappingType();
    }
}

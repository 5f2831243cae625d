namespace PluginManager
{
    /// <summary>
    /// 模組功能條列於編號節點之下。
    /// </summary>
    public interface IPluginEx3
    {
        /// <summary>
        /// 指定模組功能條列於編號節點之下。
        /// </summary>
        /// <returns></returns>
        string ParentNodeText();
    }
}

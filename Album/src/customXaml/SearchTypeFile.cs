/*
 * A window whose only added member closes it on request.
 */
using System.Windows;

namespace Album.customXaml
{
    /// <summary>
    /// 按文件类型搜索窗口
    /// </summary>
    public class SearchTypeFile : Window
    {
        public void closeWindow()
        {
            this.Close();
        }
    }
}

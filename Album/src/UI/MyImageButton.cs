using System.Windows.Controls;

namespace Album.UI
{
    /// <summary>
    /// 图片按钮
    /// </summary>
    public class MyImageButton : Button
    {
    }
}

/*
 * Shows the notice that a board file is loading; its whole look comes from XAML.
 */
using System.Windows.Controls;

namespace JalteLor
{
    /// <summary>
    /// 打开白板文件时的加载提示
    /// </summary>
    public partial class ControlHmfLoading : UserControl
    {
        public ControlHmfLoading()
        {
            InitializeComponent();
        }
    }
}

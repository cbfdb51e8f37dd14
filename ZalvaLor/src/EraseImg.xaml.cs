/*
 * Code-behind for a user control whose content comes from its XAML; the constructor only loads
 * that markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalvaLor
{
    /// <summary>
    /// EraseImg.xaml 的交互逻辑
    /// </summary>
    public partial class EraseImg : UserControl
    {
        public EraseImg()
        {
            InitializeComponent();
        }
    }
}

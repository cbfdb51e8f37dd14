/*
 * Code-behind for a user control whose constructor only loads its XAML through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalvaLor
{
    /// <summary>
    /// TouchPathImg.xaml 的交互逻辑
    /// </summary>
    public partial class TouchPathImg : UserControl
    {
        public TouchPathImg()
        {
            InitializeComponent();
        }
    }
}

/*
 * A user control that holds a selection: the selected strokes and their paths, the pictures, the
 * grids and the bounding rectangle. It raises delSelected when its delete element gets a mouse or
 * touch press.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Shapes;

namespace ZalvaLor
{
    /// <summary>
    /// SelectionControl.xaml 的交互逻辑
    /// </summary>
    public partial class SelectionControl : UserControl
    {
        public List<Path> m_list = new List<Path>();
        public StrokeCollection selectSc = new StrokeCollection();
        public Rect SelectRect;
        public List<ImgClass> img_list = new List<ImgClass>();
        public List<ExcelGrid> excelGridList = new List<ExcelGrid>();
        public int moveGridDevNum = 0;
        public SelectionControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// delSelected passes add and remove through to this private event, and both press handlers
        /// invoke it.
        /// </summary>
        private event DelSelectedEvent ch;
        public event DelSelectedEvent delSelected
        {
            add
            {
                ch += value;
            }
            remove
            {
                ch -= value;
            }

        }
        public delegate void DelSelectedEvent();
        private void allDel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the routed event handled stops it from bubbling to the canvas under the
            // control.
            e.Handled = true;
            ch();
        }

        private void allDel_TouchDown(object sender, TouchEventArgs e)
        {
            e.Handled = true;
            ch();
        }
    }

}

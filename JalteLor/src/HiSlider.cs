using System.Windows;
using System.Windows.Controls;

namespace JalteLor
{
    /// <summary>
    /// 从滚动条控件（Slider）调用新增的自定义操作（MyProperty）
    /// </summary>
    public class HiSlider : Slider
    {
        /// <summary>
        /// This is an int dependency property that defaults to 0, so it can be bound or styled from
        /// XAML.
        /// </summary>
        public static readonly DependencyProperty MyPropertyProperty =       //从界面中调用操作
            DependencyProperty.Register("MyProperty", typeof(int),       //操作类型
            typeof(HiSlider), new PropertyMetadata(0));     //初始值

        static HiSlider()
        {
            // WPF looks up the default template by the HiSlider type, not Slider, so a style for
            // HiSlider must exist: the application resources (App.xaml) hold it.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HiSlider),   //显示控件样式
                new FrameworkPropertyMetadata(typeof(HiSlider)));
        }

        public int MyProperty
        {
            get
            {
                return (int)GetValue(MyPropertyProperty);    //获取
            }
            set
            {
                SetValue(MyPropertyProperty, value);     //设置
            }
        }
    }
}

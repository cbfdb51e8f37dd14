/*
 * A radio button that adds image-source and corner-radius dependency properties for its template
 * to bind to. When the template is applied, it looks up the parts named textBlock and border,
 * stores them in public fields and then raises Applied. Handlers of that event can therefore use
 * both parts. Before that point both fields are null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Album.UI
{
    /// <summary>
    /// 图片单选按钮：模板应用后触发 Applied，此时 textBlock、border 可用
    /// </summary>
    public partial class MyImageRadioButton : RadioButton
    {
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(MyImageRadioButton));

        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(MyImageRadioButton));

        public event EventHandler Applied;

        public TextBlock textBlock;

        public Border border;

        public MyImageRadioButton()
        {
            InitializeComponent();
        }

        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            textBlock = (TextBlock)GetTemplateChild("textBlock");
            border = (Border)GetTemplateChild("border");
            // Applied is raised only after both fields are assigned. A part missing from the
            // template leaves its field null rather than throwing, because casting null succeeds.
            if (Applied != null)
            {
                Applied(this, EventArgs.Empty);
            }
        }
    }
}

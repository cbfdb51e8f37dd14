/*
 * Defines a second WPF Button subclass with the same pattern as FButton but a smaller set of
 * properties: pressed and hover colors, a single icon with width and height, visibility for the
 * icon and for the content, and an animation switch. It has no corner radius, no decorations and
 * no pressed icon. Its properties are registered with RoundButton as owner, so they are separate
 * from FButton's even where the names match, and their names drop the F prefix. The static
 * constructor ties the control to a style keyed by RoundButton, and the class only stores values
 * for that style to bind to.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GardeFenControl
{
    /// <summary>
    /// 带图标的Button控件
    /// </summary>
    public class RoundButton : Button
    {
        #region Public Var

        #region 可编辑属性

        /// <summary>
        /// The hex string is parsed once at type initialization. The resulting brush is the default
        /// shared by every RoundButton that does not set its own value, so mutating it in place
        /// would affect them all.
        /// </summary>
        public static readonly DependencyProperty PressedBackgroundProperty = DependencyProperty.Register("PressedBackground", typeof(Brush), typeof(RoundButton), new PropertyMetadata((Brush)new BrushConverter().ConvertFrom("#05AFB7")));
        /// <summary>
        /// Brushes.White is a framework-supplied static brush used as the default pressed
        /// foreground.
        /// </summary>
        public static readonly DependencyProperty PressedForegroundProperty = DependencyProperty.Register("PressedForeground", typeof(Brush), typeof(RoundButton), new PropertyMetadata(Brushes.White));
        /// <summary>
        /// Uses the same parse-once, shared-default pattern for both hover brushes.
        /// </summary>
        public static readonly DependencyProperty MouseOverBackgroundProperty = DependencyProperty.Register("MouseOverBackground", typeof(Brush), typeof(RoundButton), new PropertyMetadata((Brush)new BrushConverter().ConvertFrom("#D8DDE7")));
        public static readonly DependencyProperty MouseOverForegroundProperty = DependencyProperty.Register("MouseOverForeground", typeof(Brush), typeof(RoundButton), new PropertyMetadata((Brush)new BrushConverter().ConvertFrom("#7F8FA4")));
        /// <summary>
        /// Null metadata leaves the icon null until one is assigned.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(RoundButton), null);
        /// <summary>
        /// The defaults are written as 30.0 because WPF requires the default's type to match the
        /// registered double. An int literal would throw during type initialization.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty = DependencyProperty.Register("ImageWidth", typeof(double), typeof(RoundButton), new PropertyMetadata(30.0, null));
        public static readonly DependencyProperty ImageHeightProperty = DependencyProperty.Register("ImageHeight", typeof(double), typeof(RoundButton), new PropertyMetadata(30.0, null));
        /// <summary>
        /// Both start as Visible. Collapsed removes the element from layout, while Hidden keeps its
        /// space.
        /// </summary>
        public static readonly DependencyProperty ImageVisibilityProperty = DependencyProperty.Register("ImageVisibility", typeof(Visibility), typeof(RoundButton), new PropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty ContentVisibilityProperty = DependencyProperty.Register("ContentVisibility", typeof(Visibility), typeof(RoundButton), new PropertyMetadata(Visibility.Visible));
        /// <summary>
        /// Defaults to true. The class never reads it; only a style or trigger bound to it gives it
        /// an effect.
        /// </summary>
        public static readonly DependencyProperty AllowsAnimationProperty = DependencyProperty.Register("AllowsAnimation", typeof(bool), typeof(RoundButton), new PropertyMetadata(true));


        /// <summary>
        /// 按下之后的Border的背景色
        /// </summary>
        public Brush PressedBackground
        {
            // The accessors only forward to the dependency property. Bindings and XAML bypass
            // them, so extra logic placed here would not run for those paths.
            set { SetValue(PressedBackgroundProperty, value); }
            get { return (Brush)GetValue(PressedBackgroundProperty); }
        }

        /// <summary>
        /// 按下之后的Content前景色
        /// </summary>
        public Brush PressedForeground
        {
            set { SetValue(PressedForegroundProperty, value); }
            get { return (Brush)GetValue(PressedForegroundProperty); }
        }

        /// <summary>
        /// 鼠标停留时Border的背景色
        /// </summary>
        public Brush MouseOverBackground
        {
            set { SetValue(MouseOverBackgroundProperty, value); }
            get { return (Brush)GetValue(MouseOverBackgroundProperty); }
        }

        /// <summary>
        /// 鼠标停留时Content的前景色
        /// </summary>
        public Brush MouseOverForeground
        {
            set { SetValue(MouseOverForegroundProperty, value); }
            get { return (Brush)GetValue(MouseOverForegroundProperty); }
        }


        /// <summary>
        /// 图标
        /// </summary>
        public ImageSource ImageSource
        {
            set { SetValue(ImageSourceProperty, value); }
            // Inside this class, ImageSource names both this property and its type. In the cast,
            // C# resolves the name to the type.
            get { return (ImageSource)GetValue(ImageSourceProperty); }
        }

        /// <summary>
        /// 图标宽度
        /// </summary>
        public double ImageWidth
        {
            set { SetValue(ImageWidthProperty, value); }
            get { return (double)GetValue(ImageWidthProperty); }
        }

        /// <summary>
        /// 图标高度
        /// </summary>
        public double ImageHeight
        {
            set { SetValue(ImageHeightProperty, value); }
            get { return (double)GetValue(ImageHeightProperty); }
        }


        /// <summary>
        /// 图标显示可见性
        /// </summary>
        public Visibility ImageVisibility
        {
            set { SetValue(ImageVisibilityProperty, value); }
            get { return (Visibility)GetValue(ImageVisibilityProperty); }
        }

        /// <summary>
        /// Content可见性
        /// </summary>
        public Visibility ContentVisibility
        {
            set { SetValue(ContentVisibilityProperty, value); }
            get { return (Visibility)GetValue(ContentVisibilityProperty); }
        }


        /// <summary>
        /// 是否允许动画
        /// </summary>
        public bool AllowsAnimation
        {
            set { SetValue(AllowsAnimationProperty, value); }
            get { return (bool)GetValue(AllowsAnimationProperty); }
        }


        #endregion

        #region Enum
        #endregion

        #region Const/Readonly Var

        #endregion

        #endregion

        #region Private Var

        #region 不可编辑属性

        #endregion

        #region Const/Readonly Var

        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// 构造函数
        /// </summary>
        static RoundButton()
        {
            // Makes WPF look up a style keyed by typeof(RoundButton) in the theme resources
            // instead of Button's style. This runs once, before the first instance is created.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RoundButton), new FrameworkPropertyMetadata(typeof(RoundButton)));
        }
        #endregion


        #region Public Function
        #endregion

        #region Event
        #endregion

        #region protect function
        #endregion

        #region private function
        #endregion

        #region command
        #endregion

    }
}

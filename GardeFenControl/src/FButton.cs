/*
 * Defines a WPF Button subclass that adds dependency properties for pressed and hover colors, an
 * animation switch, a corner radius, text decorations, a normal and a pressed icon with their
 * size, and separate visibility for the icon and for the content. The static constructor points
 * the default style key at this type, so the control's look comes from a style keyed by FButton
 * rather than from the plain Button look. The class itself reads none of these values. Each CLR
 * property only forwards to GetValue or SetValue, and a value takes effect only where a style or
 * template binds to it.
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
    public class FButton : Button
    {
        #region Public Var

        #region 可编辑属性

        /// <summary>
        /// The hex string is parsed once by BrushConverter when the type is initialized. That one
        /// Brush object becomes the default shared by every FButton that does not set its own
        /// value, so changing that brush in place would change all such buttons at once.
        /// </summary>
        public static readonly DependencyProperty PressedBackgroundProperty = DependencyProperty.Register("PressedBackground", typeof(Brush), typeof(FButton), new PropertyMetadata((Brush)new BrushConverter().ConvertFrom("#05AFB7")));
        /// <summary>
        /// Brushes.White is a static brush from the framework, used here as the default pressed
        /// foreground.
        /// </summary>
        public static readonly DependencyProperty PressedForegroundProperty = DependencyProperty.Register("PressedForeground", typeof(Brush), typeof(FButton), new PropertyMetadata(Brushes.White));
        /// <summary>
        /// Follows the same pattern as PressedBackground: a brush parsed once and shared as the
        /// default by all instances, for both hover properties.
        /// </summary>
        public static readonly DependencyProperty MouseOverBackgroundProperty = DependencyProperty.Register("MouseOverBackground", typeof(Brush), typeof(FButton), new PropertyMetadata((Brush)new BrushConverter().ConvertFrom("#D8DDE7")));
        public static readonly DependencyProperty MouseOverForegroundProperty = DependencyProperty.Register("MouseOverForeground", typeof(Brush), typeof(FButton), new PropertyMetadata((Brush)new BrushConverter().ConvertFrom("#7F8FA4")));
        /// <summary>
        /// Defaults to true. Nothing in this class checks the flag, so switching it off only
        /// matters to a style or trigger that reads it.
        /// </summary>
        public static readonly DependencyProperty AllowsAnimationProperty = DependencyProperty.Register("AllowsAnimation", typeof(bool), typeof(FButton), new PropertyMetadata(true));
        /// <summary>
        /// CornerRadius(2.0) gives all four corners the same radius of 2 device-independent units.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(FButton), new PropertyMetadata(new CornerRadius(2.0)));
        /// <summary>
        /// A null default means no decorations are applied until a collection is assigned.
        /// </summary>
        public static readonly DependencyProperty ContentDecorationsProperty = DependencyProperty.Register("ContentDecorations", typeof(TextDecorationCollection), typeof(FButton), new PropertyMetadata(null));
        /// <summary>
        /// Passing null metadata gives no explicit default and no change callback, so both icon
        /// properties start as null until set.
        /// </summary>
        public static readonly DependencyProperty FImageSourceProperty = DependencyProperty.Register("FImageSource", typeof(ImageSource), typeof(FButton), null);
        public static readonly DependencyProperty FPressedImageSourceProperty = DependencyProperty.Register("FPressedImageSource", typeof(ImageSource), typeof(FButton), null);
        /// <summary>
        /// The default must be the double 30.0 and not the int 30. WPF checks that a default
        /// matches the registered type, and a mismatch would throw when the type is initialized.
        /// The null second argument means no change callback, for both width and height.
        /// </summary>
        public static readonly DependencyProperty FImageWidthProperty = DependencyProperty.Register("FImageWidth", typeof(double), typeof(FButton), new PropertyMetadata(30.0, null));
        public static readonly DependencyProperty FImageHeightProperty = DependencyProperty.Register("FImageHeight", typeof(double), typeof(FButton), new PropertyMetadata(30.0, null));
        /// <summary>
        /// Both visibility properties start as Visible. Collapsed frees the layout space while
        /// Hidden keeps it, so a bound template can show the icon only, the text only, or both.
        /// </summary>
        public static readonly DependencyProperty FImageVisibilityProperty = DependencyProperty.Register("FImageVisibility", typeof(Visibility), typeof(FButton), new PropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty FContentVisibilityProperty = DependencyProperty.Register("FContentVisibility", typeof(Visibility), typeof(FButton), new PropertyMetadata(Visibility.Visible));


        /// <summary>
        /// 按下之后的Border的背景色
        /// </summary>
        public Brush PressedBackground
        {
            // Each wrapper only calls SetValue or GetValue. XAML setters and bindings go through
            // the registered property directly, so any logic added inside these accessors would be
            // skipped by them.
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
        /// 是否支持交互动画
        /// </summary>
        public bool AllowsAnimation
        {
            set { SetValue(AllowsAnimationProperty, value); }
            // GetValue returns object, so the boxed value is unboxed here. Boolean is the same
            // type as bool.
            get { return (Boolean)GetValue(AllowsAnimationProperty); }
        }

        /// <summary>
        /// Border的圆弧度
        /// </summary>
        public CornerRadius CornerRadius
        {
            set { SetValue(CornerRadiusProperty, value); }
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
        }

        /// <summary>
        /// 文本装饰
        /// </summary>
        public TextDecorationCollection ContentDecorations
        {
            set { SetValue(ContentDecorationsProperty, value); }
            get { return (TextDecorationCollection)GetValue(ContentDecorationsProperty); }
        }

        /// <summary>
        /// 图标
        /// </summary>
        public ImageSource FImageSource
        {
            set { SetValue(FImageSourceProperty, value); }
            get { return (ImageSource)GetValue(FImageSourceProperty); }
        }

        /// <summary>
        /// 按下时的图标
        /// </summary>
        public ImageSource FPressedImageSource
        {
            set { SetValue(FPressedImageSourceProperty, value); }
            get { return (ImageSource)GetValue(FPressedImageSourceProperty); }
        }

        /// <summary>
        /// 图标宽度
        /// </summary>
        public double FImageWidth
        {
            set { SetValue(FImageWidthProperty, value); }
            get { return (double)GetValue(FImageWidthProperty); }
        }

        /// <summary>
        /// 图标高度
        /// </summary>
        public double FImageHeight
        {
            set { SetValue(FImageHeightProperty, value); }
            get { return (double)GetValue(FImageHeightProperty); }
        }


        /// <summary>
        /// 图标显示可见性
        /// </summary>
        public Visibility FImageVisibility
        {
            set { SetValue(FImageVisibilityProperty, value); }
            get { return (Visibility)GetValue(FImageVisibilityProperty); }
        }

        /// <summary>
        /// Content可见性
        /// </summary>
        public Visibility FContentVisibility
        {
            set { SetValue(FContentVisibilityProperty, value); }
            get { return (Visibility)GetValue(FContentVisibilityProperty); }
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
        static FButton()
        {
            // Overriding the default style key makes WPF look up a style keyed by typeof(FButton)
            // in the theme resources. Without it, the control would keep Button's key and look
            // like an ordinary Button. A static constructor runs once, before the first FButton is
            // created.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FButton), new FrameworkPropertyMetadata(typeof(FButton)));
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

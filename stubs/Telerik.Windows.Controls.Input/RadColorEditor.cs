// Replaces Telerik.Windows.Controls.RadColorEditor (Telerik UI for WPF, assembly Telerik.Windows.Controls.Input):
// a small colour picker built in code, with a swatch, red/green/blue sliders (the colour modes panel) and a
// hexadecimal input box (#RRGGBB or #AARRGGBB).
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls.ColorEditor;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// The colour modes panel here is only three red, green and blue sliders, and there is no
    /// colour field to pick from; Telerik's RadColorEditor offers further colour models such as
    /// HSV, HLS and CMYK in that panel, beside a colour field.
    /// </summary>
    public class RadColorEditor : Control
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register("SelectedColor", typeof(Color),
            typeof(RadColorEditor), new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((RadColorEditor)d).OnSelectedColorChanged((Color)e.NewValue)));

        public static readonly DependencyProperty ActiveSectionsProperty = DependencyProperty.Register("ActiveSections", typeof(ActiveSectionTypes),
            typeof(RadColorEditor), new FrameworkPropertyMetadata(ActiveSectionTypes.All, (d, e) => ((RadColorEditor)d).ShowSections()));

        private readonly Border swatch = new Border { Height = 40, Margin = new Thickness(4), BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1) };
        private readonly StackPanel sliders = new StackPanel();
        private readonly Slider red = NewSlider(), green = NewSlider(), blue = NewSlider();
        private readonly TextBox hex = new TextBox { Margin = new Thickness(4) };
        private bool updating;

        public event EventHandler<ColorChangeEventArgs> SelectedColorChanged;

        public RadColorEditor()
        {
            sliders.Children.Add(red);
            sliders.Children.Add(green);
            sliders.Children.Add(blue);
            StackPanel panel = new StackPanel();
            panel.Children.Add(swatch);
            panel.Children.Add(sliders);
            panel.Children.Add(hex);
            FrameworkElementFactory root = new FrameworkElementFactory(typeof(ContentPresenter));
            root.SetValue(ContentPresenter.ContentProperty, panel);
            Template = new ControlTemplate(typeof(RadColorEditor)) { VisualTree = root };

            foreach (Slider s in new[] { red, green, blue })
            {
                s.ValueChanged += (o, e) =>
                {
                    if (!updating)
                    {
                        Color c = SelectedColor;
                        SelectedColor = Color.FromArgb(c.A, (byte)red.Value, (byte)green.Value, (byte)blue.Value);
                    }
                };
            }
            hex.KeyDown += (o, e) => { if (e.Key == Key.Enter) ApplyHex(); };
            hex.LostFocus += (o, e) => ApplyHex();
            red.Foreground = Brushes.Red;
            green.Foreground = Brushes.Green;
            blue.Foreground = Brushes.Blue;
            ShowColor(SelectedColor);
            ShowSections();
        }

        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public ActiveSectionTypes ActiveSections
        {
            get { return (ActiveSectionTypes)GetValue(ActiveSectionsProperty); }
            set { SetValue(ActiveSectionsProperty, value); }
        }

        private static Slider NewSlider()
        {
            return new Slider { Minimum = 0, Maximum = 255, SmallChange = 1, LargeChange = 16, IsSnapToTickEnabled = true, TickFrequency = 1, Margin = new Thickness(4, 2, 4, 2) };
        }

        private void ApplyHex()
        {
            try
            {
                string text = hex.Text.Trim();
                SelectedColor = (Color)ColorConverter.ConvertFromString(text.StartsWith("#") ? text : "#" + text);
            }
            catch (FormatException)
            {
                ShowColor(SelectedColor);
            }
        }

        private void OnSelectedColorChanged(Color color)
        {
            ShowColor(color);
            SelectedColorChanged?.Invoke(this, new ColorChangeEventArgs(color));
        }

        private void ShowColor(Color color)
        {
            updating = true;
            swatch.Background = new SolidColorBrush(color);
            red.Value = color.R;
            green.Value = color.G;
            blue.Value = color.B;
            hex.Text = color.ToString();
            updating = false;
        }

        private void ShowSections()
        {
            sliders.Visibility = (ActiveSections & ActiveSectionTypes.ColorModesPanel) != 0 ? Visibility.Visible : Visibility.Collapsed;
            hex.Visibility = (ActiveSections & ActiveSectionTypes.HexadecimalInput) != 0 ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}

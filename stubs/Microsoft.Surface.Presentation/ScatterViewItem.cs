// Replaces Microsoft.Surface.Presentation.Controls.ScatterViewItem (Surface SDK): a ContentControl that
// moves, scales and rotates with WPF manipulation (touch) events, as far as CanMove, CanScale and CanRotate
// allow, and reports each step and the end through ContainerManipulationDelta/ContainerManipulationCompleted.
// One finger stays mouse input (WPF promotes a touch to mouse events only while no manipulation takes it), so
// mouse handlers run by touch too; a second finger starts the manipulation, which the first finger joins.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Microsoft.Surface.Presentation.Controls
{
    /// <summary>
    /// Moves, scales and rotates an item only through WPF manipulation events, using a Border
    /// template and a rotation about its middle. Both event argument classes here are plain
    /// EventArgs with no members. In the Surface SDK they are routed event arguments that carry the
    /// horizontal, vertical, rotational and scale changes.
    /// </summary>
    public class ContainerManipulationDeltaEventArgs : EventArgs
    {
    }

    public class ContainerManipulationCompletedEventArgs : EventArgs
    {
    }

    public class ScatterViewItem : ContentControl
    {
        public static readonly DependencyProperty CenterProperty = DependencyProperty.Register("Center", typeof(Point),
            typeof(ScatterViewItem), new FrameworkPropertyMetadata(new Point(double.NaN, double.NaN), (d, e) => ((ScatterViewItem)d).Place()));

        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(double),
            typeof(ScatterViewItem), new FrameworkPropertyMetadata(0d, (d, e) => ((ScatterViewItem)d).rotate.Angle = (double)e.NewValue));

        public static readonly DependencyProperty CanMoveProperty = DependencyProperty.Register("CanMove", typeof(bool),
            typeof(ScatterViewItem), new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty CanRotateProperty = DependencyProperty.Register("CanRotate", typeof(bool),
            typeof(ScatterViewItem), new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty CanScaleProperty = DependencyProperty.Register("CanScale", typeof(bool),
            typeof(ScatterViewItem), new FrameworkPropertyMetadata(true));

        private static readonly ControlTemplate template = CreateTemplate();
        private readonly RotateTransform rotate = new RotateTransform();

        public event EventHandler<ContainerManipulationDeltaEventArgs> ContainerManipulationDelta;
        public event EventHandler<ContainerManipulationCompletedEventArgs> ContainerManipulationCompleted;

        public ScatterViewItem()
        {
            Template = template;
            RenderTransformOrigin = new Point(0.5, 0.5);
            RenderTransform = rotate;
            SizeChanged += (s, e) => Place();
        }

        /// <summary>Requested position of the item's middle in the ScatterView.</summary>
        public Point Center
        {
            get { return (Point)GetValue(CenterProperty); }
            set { SetValue(CenterProperty, value); }
        }

        /// <summary>Where the item's middle actually is in the ScatterView.</summary>
        public Point ActualCenter
        {
            get
            {
                double left = Canvas.GetLeft(this), top = Canvas.GetTop(this);
                return new Point((double.IsNaN(left) ? 0 : left) + CurrentWidth / 2, (double.IsNaN(top) ? 0 : top) + CurrentHeight / 2);
            }
        }

        /// <summary>Rotation in degrees, kept within 0..360.</summary>
        public double Orientation
        {
            get { return (double)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public bool CanMove
        {
            get { return (bool)GetValue(CanMoveProperty); }
            set { SetValue(CanMoveProperty, value); }
        }

        public bool CanRotate
        {
            get { return (bool)GetValue(CanRotateProperty); }
            set { SetValue(CanRotateProperty, value); }
        }

        public bool CanScale
        {
            get { return (bool)GetValue(CanScaleProperty); }
            set { SetValue(CanScaleProperty, value); }
        }

        private double CurrentWidth { get { return double.IsNaN(Width) ? ActualWidth : Width; } }
        private double CurrentHeight { get { return double.IsNaN(Height) ? ActualHeight : Height; } }

        private static ControlTemplate CreateTemplate()
        {
            // A Border that paints Background, holding the content.
            FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            return new ControlTemplate(typeof(ScatterViewItem)) { VisualTree = border };
        }

        private void Place()
        {
            Point center = Center;
            // An item whose Center is left unset is not placed, so it sits at the canvas origin
            // with orientation 0; the Surface ScatterView gives such items a random position and
            // orientation instead.
            if (double.IsNaN(center.X) || double.IsNaN(center.Y))
            {
                return;
            }
            Canvas.SetLeft(this, center.X - CurrentWidth / 2);
            Canvas.SetTop(this, center.Y - CurrentHeight / 2);
        }

        protected override void OnTouchDown(TouchEventArgs e)
        {
            base.OnTouchDown(e);
            TouchDevice first = TouchesOver.FirstOrDefault(t => t != e.TouchDevice);
            // One finger or the mouse never moves the item here, because manipulation starts only
            // with a second touch; the Surface ScatterViewItem can be dragged with one finger or
            // with the mouse.
            if (first != null && !IsManipulationEnabled)
            {
                // WPF adds this touch to the manipulation after this event; the first one is added here.
                IsManipulationEnabled = true;
                Manipulation.AddManipulator(this, first);
                first.Deactivated += FirstTouchUp;
            }
        }

        private void FirstTouchUp(object sender, EventArgs e)
        {
            ((TouchDevice)sender).Deactivated -= FirstTouchUp;
            Manipulation.RemoveManipulator(this, (TouchDevice)sender);
        }

        protected override void OnManipulationStarting(ManipulationStartingEventArgs e)
        {
            base.OnManipulationStarting(e);
            e.ManipulationContainer = ItemsControl.ItemsControlFromItemContainer(this) ?? (IInputElement)Parent;
            e.Mode = ManipulationModes.All;
            e.Handled = true;
        }

        protected override void OnManipulationDelta(ManipulationDeltaEventArgs e)
        {
            base.OnManipulationDelta(e);
            ManipulationDelta delta = e.DeltaManipulation;
            Point center = ActualCenter;
            if (CanScale && delta.Scale.X > 0)
            {
                Width = CurrentWidth * delta.Scale.X;
                Height = CurrentHeight * delta.Scale.X;
            }
            if (CanRotate && delta.Rotation != 0)
            {
                Orientation = ((Orientation + delta.Rotation) % 360 + 360) % 360;
            }
            if (CanMove)
            {
                center.X += delta.Translation.X;
                center.Y += delta.Translation.Y;
            }
            Center = center;
            Place();
            e.Handled = true;
            ContainerManipulationDelta?.Invoke(this, new ContainerManipulationDeltaEventArgs());
        }

        protected override void OnManipulationCompleted(ManipulationCompletedEventArgs e)
        {
            base.OnManipulationCompleted(e);
            e.Handled = true;
            IsManipulationEnabled = false;
            ContainerManipulationCompleted?.Invoke(this, new ContainerManipulationCompletedEventArgs());
        }
    }
}

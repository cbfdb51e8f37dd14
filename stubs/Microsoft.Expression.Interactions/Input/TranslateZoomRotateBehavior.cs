// Replaces Microsoft.Expression.Interactivity.Input.TranslateZoomRotateBehavior of the Blend SDK
// (Microsoft.Expression.Interactions.dll): lets touch move, scale and rotate the attached element, and
// the left mouse button drag it. The element's RenderTransform becomes a MatrixTransform (origin at the
// element's top left) that WPF manipulation events and the drag update; the callers read that matrix
// back when the gesture is over.
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace Microsoft.Expression.Interactivity.Input
{
    public class TranslateZoomRotateBehavior : Behavior<FrameworkElement>
    {
        // Deceleration (DIP/ms², degrees/ms²) of the inertia phase at a friction of 0.5.
        private const double BaseTranslateDeceleration = 0.002;
        private const double BaseRotateDeceleration = 0.0005;

        public TranslateZoomRotateBehavior()
        {
            SupportedGestures = ManipulationModes.All;
            TranslateFriction = 0d;
            RotationalFriction = 0d;
        }

        /// <summary>Keeps the element inside the bounds of its parent.</summary>
        public bool ConstrainToParentBounds { get; set; }

        /// <summary>0 lets a flicked element glide on, 1 stops it when the fingers lift.</summary>
        public double TranslateFriction { get; set; }

        /// <summary>0 lets a flicked element keep turning, 1 stops it when the fingers lift.</summary>
        public double RotationalFriction { get; set; }

        /// <summary>The gestures that act on the element.</summary>
        public ManipulationModes SupportedGestures { get; set; }

        // Where the mouse was last during a drag, in the parent's coordinates.
        private Point lastMousePosition;

        protected override void OnAttached()
        {
            base.OnAttached();
            FrameworkElement element = AssociatedObject;
            if (!(element.RenderTransform is MatrixTransform) || element.RenderTransform.IsFrozen)
            {
                element.RenderTransform = new MatrixTransform(element.RenderTransform.Value);
            }
            element.RenderTransformOrigin = new Point(0, 0);
            element.IsManipulationEnabled = true;
            element.ManipulationStarting += OnManipulationStarting;
            element.ManipulationInertiaStarting += OnManipulationInertiaStarting;
            element.ManipulationDelta += OnManipulationDelta;
            element.MouseLeftButtonDown += OnMouseLeftButtonDown;
            element.MouseMove += OnMouseMove;
            element.MouseLeftButtonUp += OnMouseLeftButtonUp;
        }

        protected override void OnDetaching()
        {
            FrameworkElement element = AssociatedObject;
            element.ManipulationStarting -= OnManipulationStarting;
            element.ManipulationInertiaStarting -= OnManipulationInertiaStarting;
            element.ManipulationDelta -= OnManipulationDelta;
            element.MouseLeftButtonDown -= OnMouseLeftButtonDown;
            element.MouseMove -= OnMouseMove;
            element.MouseLeftButtonUp -= OnMouseLeftButtonUp;
            element.IsManipulationEnabled = false;
            base.OnDetaching();
        }

        private UIElement Container
        {
            get { return (VisualTreeHelper.GetParent(AssociatedObject) as UIElement) ?? AssociatedObject; }
        }

        private void OnManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            e.ManipulationContainer = Container;
            e.Mode = SupportedGestures;
            e.Handled = true;
        }

        private void OnManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {
            e.TranslationBehavior.DesiredDeceleration = Deceleration(TranslateFriction, BaseTranslateDeceleration);
            e.RotationBehavior.DesiredDeceleration = Deceleration(RotationalFriction, BaseRotateDeceleration);
            e.ExpansionBehavior.DesiredDeceleration = Deceleration(TranslateFriction, BaseTranslateDeceleration);
            e.Handled = true;
        }

        private static double Deceleration(double friction, double baseValue)
        {
            friction = Math.Max(0.01, Math.Min(0.99, friction));
            return baseValue * friction / (1 - friction);
        }

        private void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            e.Handled = true;
            if (e.IsInertial && TranslateFriction >= 1 && RotationalFriction >= 1)
            {
                e.Complete();
                return;
            }
            FrameworkElement element = AssociatedObject;
            MatrixTransform transform = (MatrixTransform)element.RenderTransform;
            Matrix matrix = transform.Matrix;

            // The manipulation origin is given in the container; the matrix works in the space
            // of the element's layout slot, so the layout offset is taken off first.
            Vector layoutOffset = VisualTreeHelper.GetOffset(element);
            Point origin = e.ManipulationOrigin - layoutOffset;
            ManipulationDelta delta = e.DeltaManipulation;
            ManipulationModes modes = SupportedGestures;
            bool inertialRotation = !e.IsInertial || RotationalFriction < 1;
            bool inertialTranslation = !e.IsInertial || TranslateFriction < 1;

            if ((modes & ManipulationModes.Rotate) != 0 && inertialRotation)
            {
                matrix.RotateAt(delta.Rotation, origin.X, origin.Y);
            }
            if ((modes & ManipulationModes.Scale) != 0 && inertialTranslation)
            {
                double scale = (delta.Scale.X + delta.Scale.Y) / 2;
                if (scale > 0)
                {
                    matrix.ScaleAt(scale, scale, origin.X, origin.Y);
                }
            }
            if (inertialTranslation)
            {
                double dx = (modes & ManipulationModes.TranslateX) != 0 ? delta.Translation.X : 0;
                double dy = (modes & ManipulationModes.TranslateY) != 0 ? delta.Translation.Y : 0;
                matrix.Translate(dx, dy);
            }

            if (ConstrainToParentBounds)
            {
                matrix = Constrain(element, matrix, layoutOffset);
            }
            transform.Matrix = matrix;
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (AssociatedObject.CaptureMouse())
            {
                lastMousePosition = e.GetPosition(Container);
                e.Handled = true;
            }
        }

        // A drag only moves the element, along the axes the gestures allow.
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            FrameworkElement element = AssociatedObject;
            if (!element.IsMouseCaptured)
            {
                return;
            }
            Point position = e.GetPosition(Container);
            Vector delta = position - lastMousePosition;
            lastMousePosition = position;
            MatrixTransform transform = (MatrixTransform)element.RenderTransform;
            Matrix matrix = transform.Matrix;
            matrix.Translate((SupportedGestures & ManipulationModes.TranslateX) != 0 ? delta.X : 0,
                (SupportedGestures & ManipulationModes.TranslateY) != 0 ? delta.Y : 0);
            if (ConstrainToParentBounds)
            {
                matrix = Constrain(element, matrix, VisualTreeHelper.GetOffset(element));
            }
            transform.Matrix = matrix;
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            AssociatedObject.ReleaseMouseCapture();
        }

        // Shifts the matrix so that the element's transformed bounds stay inside its parent;
        // an element larger than the parent keeps its top left corner inside.
        private Matrix Constrain(FrameworkElement element, Matrix matrix, Vector layoutOffset)
        {
            FrameworkElement parent = VisualTreeHelper.GetParent(element) as FrameworkElement;
            if (parent == null)
            {
                return matrix;
            }
            Rect bounds = new Rect(element.RenderSize);
            bounds.Transform(matrix);
            bounds.Offset(layoutOffset);
            double dx = 0, dy = 0;
            if (bounds.Right > parent.ActualWidth)
            {
                dx = parent.ActualWidth - bounds.Right;
            }
            if (bounds.Left + dx < 0)
            {
                dx = -bounds.Left;
            }
            if (bounds.Bottom > parent.ActualHeight)
            {
                dy = parent.ActualHeight - bounds.Bottom;
            }
            if (bounds.Top + dy < 0)
            {
                dy = -bounds.Top;
            }
            matrix.Translate(dx, dy);
            return matrix;
        }
    }
}

/*
 * Interpolates a rectangle with attached properties, so a binding or storyboard can drive a zoom
 * by animating one number. Setting NewValue takes a starting rectangle from OldCenter and OldScale
 * and stores it in PreviousValue. Every later change to Progress then recomputes AnimatedValue as
 * a linear blend from PreviousValue toward NewValue. OldCenter and OldScale are read only at the
 * moment NewValue changes, so they must be set before it.
 */
using System.Windows;

namespace TelreRex.Client.Resources
{
    public class ZoomAnimationHelper
    {
        /// <summary>
        /// Target rectangle. Its change callback runs only when the value actually differs, so
        /// assigning an equal rectangle does not take a new starting snapshot.
        /// </summary>
        public static readonly DependencyProperty NewValueProperty =
            DependencyProperty.RegisterAttached("NewValue", typeof(Rect), typeof(ZoomAnimationHelper),
                new PropertyMetadata(default(Rect), OnNewValueChanged));
        /// <summary>
        /// These two values are read only when NewValue changes. The point becomes the starting
        /// rectangle's top-left corner and the size becomes its width and height.
        /// </summary>
        public static readonly DependencyProperty OldScaleProperty =
            DependencyProperty.RegisterAttached("OldScale", typeof(Size), typeof(ZoomAnimationHelper), 
                new PropertyMetadata(default(Size)));
        public static readonly DependencyProperty OldCenterProperty =
            DependencyProperty.RegisterAttached("OldCenter", typeof(Point), typeof(ZoomAnimationHelper), 
                new PropertyMetadata(default(Point)));
        public static readonly DependencyProperty PreviousValueProperty =
            DependencyProperty.RegisterAttached("PreviousValue", typeof(Rect), typeof(ZoomAnimationHelper),
                new PropertyMetadata(default(Rect), OnPreviousValueChanged));
        /// <summary>
        /// Blend factor: 0 gives PreviousValue and 1 gives NewValue. It is not clamped, so values
        /// outside 0..1 extrapolate past either end.
        /// </summary>
        public static readonly DependencyProperty ProgressProperty =
            DependencyProperty.RegisterAttached("Progress", typeof(double), typeof(ZoomAnimationHelper), 
                new PropertyMetadata(0.0, OnProgressChanged));
        /// <summary>
        /// Output rectangle, written by UpdateAnimatedValue and meant to be read or bound by
        /// consumers.
        /// </summary>
        public static readonly DependencyProperty AnimatedValueProperty =
            DependencyProperty.RegisterAttached("AnimatedValue", typeof(Rect), typeof(ZoomAnimationHelper),
                new PropertyMetadata(default(Rect)));
        
        /// <summary>
        /// Progress is not reset here. If it is already 1, AnimatedValue jumps straight to the new
        /// rectangle.
        /// </summary>
        private static void OnNewValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var oldCenter = GetOldCenter(d);
            var oldScale = GetOldScale(d);

            // Snapshots the starting rectangle. Without this the blend would start from whatever
            // PreviousValue held before.
            SetPreviousValue(d, new Rect(oldCenter, oldScale));

            UpdateAnimatedValue(d);
        }

        /// <summary>
        /// Also runs on every Progress change. It reads all three inputs fresh each time, so the
        /// result always reflects their current values.
        /// </summary>
        private static void UpdateAnimatedValue(DependencyObject d)
        {
            var newValue = GetNewValue(d);
            var progress = GetProgress(d);
            var prevValue = GetPreviousValue(d);

            // For example, previous (0,0,100,100), new (100,0,200,100) and progress 0.5 give
            // (50,0,150,100).
            var x = prevValue.X + ((newValue.X - prevValue.X) * progress);
            var y = prevValue.Y + ((newValue.Y - prevValue.Y) * progress);
            var width = prevValue.Width + ((newValue.Width - prevValue.Width) * progress);
            var height = prevValue.Height + ((newValue.Height - prevValue.Height) * progress);

            // Extrapolated sizes can go negative. WPF's Rect constructor rejects a negative width
            // or height, so they are floored at zero.
            width = System.Math.Max(0d, width);
            height = System.Math.Max(0d, height);

            var animatedValue = new Rect(x, y, width, height);

            SetAnimatedValue(d, animatedValue);

        }

        private static void OnProgressChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UpdateAnimatedValue(d);
        }

        private static void OnPreviousValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }

        public static void SetNewValue(DependencyObject element, Rect value)
        {
            element.SetValue(NewValueProperty, value);
        }

        public static Rect GetNewValue(DependencyObject element)
        {
            return (Rect)element.GetValue(NewValueProperty);
        }


        public static void SetOldScale(DependencyObject element, Size value)
        {
            element.SetValue(OldScaleProperty, value);
        }

        public static Size GetOldScale(DependencyObject element)
        {
            return (Size)element.GetValue(OldScaleProperty);
        }

        public static void SetOldCenter(DependencyObject element, Point value)
        {
            element.SetValue(OldCenterProperty, value);
        }

        public static Point GetOldCenter(DependencyObject element)
        {
            return (Point)element.GetValue(OldCenterProperty);
        }

        public static void SetPreviousValue(DependencyObject element, Rect value)
        {
            element.SetValue(PreviousValueProperty, value);
        }

        public static Rect GetPreviousValue(DependencyObject element)
        {
            return (Rect)element.GetValue(PreviousValueProperty);
        }

        public static void SetProgress(DependencyObject element, double value)
        {
            element.SetValue(ProgressProperty, value);
        }

        public static double GetProgress(DependencyObject element)
        {
            return (double)element.GetValue(ProgressProperty);
        }

        public static void SetAnimatedValue(DependencyObject element, Rect value)
        {
            element.SetValue(AnimatedValueProperty, value);
        }

        public static Rect GetAnimatedValue(DependencyObject element)
        {
            return (Rect)element.GetValue(AnimatedValueProperty);
        }
    }
}

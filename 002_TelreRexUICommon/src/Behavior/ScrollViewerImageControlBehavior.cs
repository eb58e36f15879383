/*
 * Manages a UserControl's height limits around an image, driven entirely by attached-property
 * change callbacks. When an image is present, MinHeight is set to the height matching MinWidth at
 * the image's aspect ratio. Once the control's actual height sits at that minimum, MaxHeight is
 * fixed there and the scroll viewer height at that moment is remembered. When the scroll viewer
 * later grows past both that remembered height and MinHeight, MaxHeight is raised to the scroll
 * viewer height.
 */
using System;
using Microsoft.Xaml.Behaviors;
using System.Windows;
using Catel.Windows.Controls;

namespace TelreRex.UICommon.Behavior
{
    public class ScrollViewerImageControlBehavior : Behavior<UserControl>
    {
        /// <summary>
        /// Scroll viewer height recorded whenever ImageSizeIsMinimum changes. The field is static,
        /// so a single value is shared by every element that uses these properties.
        /// </summary>
        private static double _scrollViewerSavedHeight = 0;
        /// <summary>
        /// Set to true when the control is fixed at its minimum height and to false when the cap is
        /// raised. Its callback records the scroll viewer height, but only on an actual change of
        /// value.
        /// </summary>
        public static readonly DependencyProperty ImageSizeIsMinimumProperty =
            DependencyProperty.RegisterAttached("ImageSizeIsMinimum", typeof(bool), typeof(ScrollViewerImageControlBehavior), new PropertyMetadata(false, ImageSizeIsMinimumChanged));
        public static bool GetImageSizeIsMinimum(DependencyObject obj)
        {
            return (bool)obj.GetValue(ImageSizeIsMinimumProperty);
        }

        public static void SetImageSizeIsMinimum(DependencyObject obj, bool value)
        {
            obj.SetValue(ImageSizeIsMinimumProperty, value);
        }

        public static readonly DependencyProperty ScrollViewerActualHeightProperty =
            DependencyProperty.RegisterAttached("ScrollViewerActualHeight", typeof(double), typeof(ScrollViewerImageControlBehavior), new PropertyMetadata(0d, ScrollViewerActualHeightChanged));

        public static double GetScrollViewerActualHeight(DependencyObject obj)
        {
            return (double)obj.GetValue(ScrollViewerActualHeightProperty);
        }

        public static void SetScrollViewerActualHeight(DependencyObject obj, double value)
        {
            obj.SetValue(ScrollViewerActualHeightProperty, value);
        }

        /// <summary>
        /// The image width and height have no callbacks, so they must be set before HasImage turns
        /// true or before the next scroll viewer height change for them to take effect.
        /// </summary>
        public static readonly DependencyProperty ImageActualHeightProperty =
            DependencyProperty.RegisterAttached("ImageActualHeight", typeof(double), typeof(ScrollViewerImageControlBehavior), new PropertyMetadata(0d));
        public static double GetImageActualHeight(DependencyObject obj)
        {
            return (double)obj.GetValue(ImageActualHeightProperty);
        }

        public static void SetImageActualHeight(DependencyObject obj, double value)
        {
            obj.SetValue(ImageActualHeightProperty, value);
        }

        public static readonly DependencyProperty ImageActualWidthProperty =
            DependencyProperty.RegisterAttached("ImageActualWidth", typeof(double), typeof(ScrollViewerImageControlBehavior), new PropertyMetadata(0d));
        public static double GetImageActualWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(ImageActualWidthProperty);
        }

        public static void SetImageActualWidth(DependencyObject obj, double value)
        {
            obj.SetValue(ImageActualWidthProperty, value);
        }

        public static readonly DependencyProperty HasImageProperty =
            DependencyProperty.RegisterAttached("HasImage", typeof(bool), typeof(ScrollViewerImageControlBehavior), new PropertyMetadata(false, HasImageChanged));
        public static bool GetHasImage(DependencyObject obj)
        {
            return (bool)obj.GetValue(HasImageProperty);
        }

        public static void SetHasImage(DependencyObject obj, bool value)
        {
            obj.SetValue(HasImageProperty, value);
        }

        private static void HasImageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not UserControl associatedObject)
                return;
            // Turning HasImage on computes MinHeight and may fix the control at it right away.
            // Turning it off sets MinHeight to 1 and leaves MaxHeight untouched.
            if (GetHasImage(associatedObject))
            {
                SetMinImageHeight(associatedObject);
                ImageMinimumSizeInitialization(associatedObject);
            }
            else associatedObject.MinHeight = 1;
        }

        private static void ImageSizeIsMinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            _scrollViewerSavedHeight = GetScrollViewerActualHeight(d);
        }

        /// <summary>
        /// The lock check runs first. When it switches ImageSizeIsMinimum to true, the current
        /// height becomes the saved height, so the comparison that follows cannot raise the cap in
        /// the same call.
        /// </summary>
        private static void ScrollViewerActualHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not UserControl associatedObject)
                return;
            ImageMinimumSizeInitialization(associatedObject);
            ScrollViewerAndImageHeightComparison(associatedObject);
        }

        /// <summary>
        /// Example: after a lock at a scroll viewer height of 400 with MinHeight 180, a report of
        /// 500 sets MaxHeight to 500. Clearing the flag then saves 500 as the new reference height.
        /// </summary>
        private static void ScrollViewerAndImageHeightComparison(FrameworkElement associatedObject)
        {
            var actualHeight = GetScrollViewerActualHeight(associatedObject);
            if (actualHeight > _scrollViewerSavedHeight && actualHeight > associatedObject.MinHeight && associatedObject.MinHeight != 0)
            {
                associatedObject.MaxHeight = actualHeight;
                SetImageSizeIsMinimum(associatedObject, false);
            }
        }

        /// <summary>
        /// Example: MinWidth 320 and an image of 1920 by 1080 give a ratio of about 1.78, so
        /// MinHeight becomes 180. If either image dimension is zero, MinHeight is left unchanged.
        /// </summary>
        private static void SetMinImageHeight(FrameworkElement associatedObject)
        {
            var imageHeight = GetImageActualHeight(associatedObject);
            var imageWidth = GetImageActualWidth(associatedObject);
            if (imageHeight != 0 && imageWidth != 0)
                associatedObject.MinHeight = Math.Round(associatedObject.MinWidth / (imageWidth / imageHeight));
        }

        /// <summary>
        /// Fixes MaxHeight at MinHeight only when the current actual height equals MinHeight, which
        /// the double.Epsilon tolerance effectively turns into exact equality.
        /// </summary>
        private static void ImageMinimumSizeInitialization(FrameworkElement associatedObject)
        {
            var imageHeight = GetImageActualHeight(associatedObject);
            var imageWidth = GetImageActualWidth(associatedObject);
            if (imageHeight != 0 && imageWidth != 0 && associatedObject.MinHeight != 0 && Math.Abs(associatedObject.ActualHeight - associatedObject.MinHeight) < double.Epsilon)
            {
                associatedObject.MaxHeight = associatedObject.MinHeight;
                SetImageSizeIsMinimum(associatedObject, true);
            }
        }
    }
}

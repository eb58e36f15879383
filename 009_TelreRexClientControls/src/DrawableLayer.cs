/*
 * Provides an element that hands all its drawing to a bound IDrawable. The element re-renders when
 * the Drawable property is replaced, through AffectsRender. It also re-renders whenever the
 * current drawable raises ReDraw. ReDraw may be raised off the UI thread, so invalidation goes
 * through the dispatcher.
 */
using Catel.Windows.Threading;
using TelreRex.Client.ViewModels;
using System;
using System.Windows;
using System.Windows.Media;

namespace TelreRex.Client.Controls
{
    public class DrawableLayer : FrameworkElement
    {
        public static readonly DependencyProperty DrawableProperty = DependencyProperty.Register(
        nameof(Drawable), typeof(IDrawable), typeof(DrawableLayer),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnDrawableChanged));

        /// <summary>
        /// A static callback required by the registration, which forwards to the instance handler.
        /// </summary>
        private static void OnDrawableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DrawableLayer)d).OnDrawableChanged(e);
        }

        public IDrawable Drawable
        {
            get { return (IDrawable)GetValue(DrawableProperty); }
            set { SetValue(DrawableProperty, value); }
        }

        /// <summary>
        /// Unhooking the old drawable stops a replaced drawable from still triggering redraws of
        /// this layer, or from keeping the layer alive through its event.
        /// </summary>
        private void OnDrawableChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is IDrawable prevDrawable)
                prevDrawable.ReDraw -= OnReDraw;

            if (e.NewValue is IDrawable currentDrawable)
                currentDrawable.ReDraw += OnReDraw;
        }

        private void OnReDraw(object sender, EventArgs e)
        {
            // InvalidateVisual must run on the element's dispatcher thread.
            Dispatcher.BeginInvokeIfRequired(InvalidateVisual);
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            if (Drawable is null)
                return;

            // The drawable receives the element's current size and DPI, so it can scale to device
            // pixels.
            var dpi = VisualTreeHelper.GetDpi(this);
            Drawable?.Render(dc, new Size(ActualWidth, ActualHeight), dpi);
        }
    }
}

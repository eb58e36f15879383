using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace TelreRex.Client.Controls
{
    /// <summary>
    /// A card-like button that grows a little while the mouse is over it (049's map cards).
    /// </summary>
    public class AnimatedCardButton : Button
    {
        private readonly ScaleTransform _scale = new(1, 1);

        public AnimatedCardButton()
        {
            RenderTransformOrigin = new Point(0.5, 0.5);
            RenderTransform = _scale;
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            Animate(1.1);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            Animate(1);
        }

        private void Animate(double to)
        {
            var animation = new DoubleAnimation(to, TimeSpan.FromMilliseconds(150));
            _scale.BeginAnimation(ScaleTransform.ScaleXProperty, animation);
            _scale.BeginAnimation(ScaleTransform.ScaleYProperty, animation);
        }
    }
}

/*
 * Keeps the visual values a user last set on a map element so new elements of the same kind start
 * with them. CacheVisualProperties is given an element and its property-change event and stores
 * the new value of the property named in that event. SetVisualProperties copies every stored value
 * onto a new element and skips any property that has never changed. The camera and pin subclasses
 * add their colours and then call the base, so angle and scale are still handled; the transition
 * cache uses angle and scale only.
 */
using System.ComponentModel;

namespace TelreRex.ObjectMap.ViewModels
{
    public abstract class VisualPropertiesCache<TElement> : IVisualPropertiesCache<TElement> where TElement : IObjectMapElement
    {
        /// <summary>
        /// Null means the property has never changed, so SetVisualProperties leaves the element's
        /// own value in place.
        /// </summary>
        protected double? _angle = null;
        protected double? _scale = null;

        public virtual void CacheVisualProperties(TElement element, PropertyChangedEventArgs e)
        {
            // nameof gives the plain property name, so an event for "Scale" stores the element's
            // current Scale.
            if (e.PropertyName == nameof(element.Scale))
            {
                _scale = element.Scale;
            }

            if (e.PropertyName == nameof(element.Angle))
            {
                _angle = element.Angle;
            }
        }

        public virtual void SetVisualProperties(TElement element)
        {
            // The pattern match skips null, so only values that were actually cached overwrite the
            // element's values.
            if (_angle is double angle)
            {
                element.Angle=angle;
            }

            if (_scale is double scale)
            {
                element.Scale = scale;
            }
        }
    }

    public class CameraVisualPropertiesCache : VisualPropertiesCache<ObjectMapCamera>
    {
        private System.Windows.Media.Color? _color = null;
        private System.Windows.Media.Color? _backgroundColor = null;

        public override void CacheVisualProperties(ObjectMapCamera camera, PropertyChangedEventArgs e)
        {
            // A single event names a single property, so else-if loses nothing here.
            if (e.PropertyName == nameof(camera.Color))
            {
                _color = camera.Color;
            }
            else if(e.PropertyName == nameof(camera.BackgroundColor))
            {
                _backgroundColor = camera.BackgroundColor;
            }
            // The base call runs after the colour check so that Angle and Scale events on cameras
            // are also cached.
            base.CacheVisualProperties(camera, e);
        }

        public override void SetVisualProperties(ObjectMapCamera camera)
        {
            if (_color is System.Windows.Media.Color color)
            {
                camera.Color = color;
            }

            if (_backgroundColor is System.Windows.Media.Color backgroundColor)
            {
                camera.BackgroundColor = backgroundColor;
            }

            // Colours are applied first and the base then sets angle and scale.
            base.SetVisualProperties(camera);
        }
    }

    public class PinVisualPropertiesCache : VisualPropertiesCache<ObjectMapPin>
    {
        private System.Windows.Media.Color? _backgroundColor = null;
        private System.Windows.Media.Color? _textColor = null;

   
        public override void CacheVisualProperties(ObjectMapPin pin, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(pin.BackgroundColor))
            {
                _backgroundColor = pin.BackgroundColor;
            }
            else if(e.PropertyName == nameof(pin.TextColor))
            {
                _textColor = pin.TextColor;
            }

            // Passes the event on so the pin's angle and scale are cached too.
            base.CacheVisualProperties(pin, e);
        }

        public override void SetVisualProperties(ObjectMapPin pin)
        {
            if (_backgroundColor is System.Windows.Media.Color color)
            {
                pin.BackgroundColor = color;
            }

            if(_textColor is System.Windows.Media.Color textColor)
            {
                pin.TextColor = textColor;
            }

            base.SetVisualProperties(pin);
        }
    }

    /// <summary>
    /// Transitions need nothing beyond the angle and scale the base class already caches.
    /// </summary>
    public class TransitionVisualPropertiesCache : VisualPropertiesCache<ObjectMapTransition>
    {}
}

/*
 * Immutable pan/tilt speed, zoom speed and panel-expanded preferences, serialized through
 * DataContract on the private fields instead of the read-only properties, with value equality over
 * all three fields.
 */
using System.Runtime.Serialization;

namespace TelreRex.Client.SDK
{
    /// <summary>
    /// PTZ控制器用户偏好设置信息体
    /// </summary>
    [DataContract(Namespace="")]
    public class PtzUserPreferences
    {
        /// <summary>
        /// DataMember sits on the fields because the properties have no setters;
        /// DataContractSerializer fills these fields directly without running the constructor.
        /// </summary>
        [DataMember]
        private int _panTiltSpeed;
        [DataMember]
        private int _zoomSpeed;
        [DataMember]
        private bool _isControlsExpanded;

        public int PanTiltSpeed => _panTiltSpeed;
        public int ZoomSpeed => _zoomSpeed;
        public bool IsControlsExpanded => _isControlsExpanded;

        public PtzUserPreferences(int panTiltSpeed, int zoomSpeed, bool isControlsExpanded = false)
        {
            _panTiltSpeed = panTiltSpeed;
            _zoomSpeed = zoomSpeed;
            _isControlsExpanded = isControlsExpanded;
        }

        protected bool Equals(PtzUserPreferences other)
        {
            return _panTiltSpeed == other._panTiltSpeed &&
                   _zoomSpeed == other._zoomSpeed &&
                   _isControlsExpanded == other._isControlsExpanded;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // Requires an exact runtime type match, so a subclass instance never equals a base
            // instance.
            if (obj.GetType() != this.GetType())
                return false;
            return Equals((PtzUserPreferences) obj);
        }

        public override int GetHashCode()
        {
            var hashCode = _panTiltSpeed;
            // Example: speeds 2 and 3 and not expanded give (2*397)^3 = 793, then (793*397)^0 =
            // 314821; large values wrap around silently.
            hashCode = (hashCode * 397) ^ _zoomSpeed;
            hashCode = (hashCode * 397) ^ _isControlsExpanded.GetHashCode();
            return hashCode;
        }
    }
}

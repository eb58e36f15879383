using System.Runtime.Serialization;

namespace TelreRex.ObjectMap
{
	/// <summary>
	/// A corner of a camera's zone, in pixels from the camera, that tells when it is moved.
	/// </summary>
	[DataContract(Namespace = "", Name = "NotifyPoint")]
	public class NotifyPoint : NotifyObject
	{
		[DataMember(Name = "X")]
		private double _x;

		[DataMember(Name = "Y")]
		private double _y;

		private bool _isMiddle;

		public NotifyPoint(double x, double y)
		{
			_x = x;
			_y = y;
		}

		public double X
		{
			get => _x;
			set => SetProperty(ref _x, value);
		}

		public double Y
		{
			get => _y;
			set => SetProperty(ref _y, value);
		}

		/// <summary>
		/// A point offered halfway between two corners; dragging it makes it a corner.
		/// </summary>
		public bool IsMiddle
		{
			get => _isMiddle;
			set => SetProperty(ref _isMiddle, value);
		}
	}
}

using System.Runtime.Serialization;
using System.Windows;

namespace TelreRex.ObjectMap
{
	/// <summary>
	/// Base of the elements placed on a map: position relative to the map image (0..1 on each
	/// axis), icon scale and direction angle.
	/// </summary>
	[DataContract(Namespace = "")]
	public abstract class ObjectMapElement : NotifyObject, IObjectMapElement
	{
		[DataMember(Name = "Position")]
		private Point _position;

		[DataMember(Name = "Scale")]
		private double _scale = 1;

		[DataMember(Name = "Angle")]
		private double _angle;

		public Point Position
		{
			get => _position;
			private set => SetProperty(ref _position, value);
		}

		public double Scale
		{
			get => _scale;
			set => SetProperty(ref _scale, value);
		}

		public double Angle
		{
			get => _angle;
			set => SetProperty(ref _angle, value);
		}

		public void MoveToRelativePosition(Point relativePosition) => Position = relativePosition;

		/// <summary>
		/// The icon keeps its size against the map when the map is drawn at another size.
		/// </summary>
		public void ReformatScale(double oldWidth, double oldHeight, double newWidth, double newHeight)
		{
			if (oldWidth > 0 && oldHeight > 0)
				Scale *= Math.Min(newWidth / oldWidth, newHeight / oldHeight);
		}
	}
}

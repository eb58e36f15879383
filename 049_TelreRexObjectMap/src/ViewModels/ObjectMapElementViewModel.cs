using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using Catel.Data;
using Catel.MVVM;

namespace TelreRex.ObjectMap.ViewModels
{
	/// <summary>
	/// View model of an element on a map: the element and the pixel size of the map's picture that
	/// its relative position is laid out on.
	/// </summary>
	public abstract class ObjectMapElementViewModel : ViewModelBase
	{
		/// <summary>
		/// The element's relative position; derived view models map it to their model.
		/// </summary>
		public static readonly PropertyData PositionProperty = RegisterProperty<Point>("Position");

		public static readonly PropertyData ImageWidthProperty = RegisterProperty<ObjectMapElementViewModel, int>(x => x.ImageWidth);

		public static readonly PropertyData ImageHeightProperty = RegisterProperty<ObjectMapElementViewModel, int>(x => x.ImageHeight);

		protected ObjectMapElementViewModel(IObjectMapElement element)
		{
			Element = element ?? throw new ArgumentNullException(nameof(element));
			MoveCommand = new Command<Point>(Move);
			SetScaleCommand = new Command<double>(factor => Element.Scale *= factor);
			AngleDragCommand = new Command<double>(angle => Element.Angle = angle * 180 / Math.PI);
		}

		/// <summary>
		/// Moves the element by a drag's change, in pixels of the map's picture.
		/// </summary>
		public Command<Point> MoveCommand { get; }

		/// <summary>
		/// Multiplies the element's scale (the corner thumbs of the editor).
		/// </summary>
		public Command<double> SetScaleCommand { get; }

		/// <summary>
		/// Turns the element to the angle, in radians, of the rotation thumb.
		/// </summary>
		public Command<double> AngleDragCommand { get; }

		private void Move(Point change)
		{
			if (ImageWidth > 0 && ImageHeight > 0)
				Element.MoveToRelativePosition(new Point(Element.Position.X + change.X / ImageWidth, Element.Position.Y + change.Y / ImageHeight));
		}

		public IObjectMapElement Element { get; }

		public int ImageWidth
		{
			get => GetValue<int>(ImageWidthProperty);
			private set => SetValue(ImageWidthProperty, value);
		}

		public int ImageHeight
		{
			get => GetValue<int>(ImageHeightProperty);
			private set => SetValue(ImageHeightProperty, value);
		}

		/// <summary>
		/// Where the map view places the element, in pixels of the map's picture.
		/// </summary>
		public double Left => Element.Position.X * ImageWidth;

		public double Top => Element.Position.Y * ImageHeight;

		public void InitializeFromImage(int width, int height)
		{
			ImageWidth = width;
			ImageHeight = height;
			RaisePlacementChanged();
		}

		protected override Task InitializeAsync()
		{
			if (Element is INotifyPropertyChanged element)
				element.PropertyChanged += OnElementPropertyChanged;
			return base.InitializeAsync();
		}

		protected override Task CloseAsync()
		{
			if (Element is INotifyPropertyChanged element)
				element.PropertyChanged -= OnElementPropertyChanged;
			return base.CloseAsync();
		}

		private void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(IObjectMapElement.Position))
				RaisePlacementChanged();
		}

		private void RaisePlacementChanged()
		{
			RaisePropertyChanged(nameof(Left));
			RaisePropertyChanged(nameof(Top));
		}
	}
}

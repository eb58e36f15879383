using System.Runtime.Serialization;
using System.Windows.Media;
using TelreRex.Client.SDK;

namespace TelreRex.ObjectMap
{
	/// <summary>
	/// An input or output pin of a camera placed on a map.
	/// </summary>
	[DataContract(Namespace = "", Name = "ObjectMapPin")]
	public class ObjectMapPin : ObjectMapElement, IMarked
	{
		[DataMember(Name = "Name")]
		private string _name;

		[DataMember(Name = "Marker")]
		private Marker _marker;

		[DataMember(Name = "State")]
		private bool? _state;

		[DataMember(Name = "IsOut")]
		private bool _isOut;

		[DataMember(Name = "BackgroundColor")]
		private Color _backgroundColor = Colors.White;

		[DataMember(Name = "TextColor")]
		private Color _textColor = Colors.Black;

		[DataMember(Name = "NameIsVisible")]
		private bool _nameIsVisible = true;

		public ObjectMapPin(string name, Marker marker, bool? state, bool isOut)
		{
			_name = name;
			_marker = marker;
			_state = state;
			_isOut = isOut;
		}

		public string Name => _name;

		public Marker Marker => _marker;

		public bool? State => _state;

		public bool IsOut => _isOut;

		public Color BackgroundColor
		{
			get => _backgroundColor;
			set => SetProperty(ref _backgroundColor, value);
		}

		public Color TextColor
		{
			get => _textColor;
			set => SetProperty(ref _textColor, value);
		}

		public bool NameIsVisible
		{
			get => _nameIsVisible;
			set => SetProperty(ref _nameIsVisible, value);
		}
	}
}

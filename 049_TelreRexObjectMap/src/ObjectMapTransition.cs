using System.Runtime.Serialization;
using System.Windows.Media;

namespace TelreRex.ObjectMap
{
	/// <summary>
	/// A link on a map to another map; invalid once that map is deleted.
	/// </summary>
	[DataContract(Namespace = "", Name = "ObjectMapTransition")]
	public class ObjectMapTransition : ObjectMapElement
	{
		[DataMember(Name = "NextMapID")]
		private string _nextMapID;

		[DataMember(Name = "NextMapName")]
		private string _nextMapName;

		[DataMember(Name = "Color")]
		private Color _color = Colors.DodgerBlue;

		[DataMember(Name = "IsValid")]
		private bool _isValid = true;

		public ObjectMapTransition(ObjectMap nextMap)
		{
			_nextMapID = nextMap.ID;
			_nextMapName = nextMap.Name;
		}

		public string NextMapID => _nextMapID;

		public string NextMapName
		{
			get => _nextMapName;
			private set => SetProperty(ref _nextMapName, value);
		}

		public Color Color
		{
			get => _color;
			set => SetProperty(ref _color, value);
		}

		public bool IsValid
		{
			get => _isValid;
			private set => SetProperty(ref _isValid, value);
		}

		public void MakeInvalid() => IsValid = false;

		public void UpdateName(string name) => NextMapName = name;
	}
}

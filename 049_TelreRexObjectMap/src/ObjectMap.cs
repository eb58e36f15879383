using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Media.Imaging;
using Catel.IoC;
using Catel.Services;
using TelreRex.Client.SDK;

namespace TelreRex.ObjectMap
{
	/// <summary>
	/// A site map: a picture with the cameras, pins and links to other maps placed on it. The
	/// picture is decoded only while a view uses the map (Increment, DecrementUsing).
	/// </summary>
	[DataContract(Namespace = "", Name = "ObjectMap")]
	public class ObjectMap : NotifyObject
	{
		[DataMember(Name = "ID")]
		private string _id;

		[DataMember(Name = "Name")]
		private string _name;

		[DataMember(Name = "ImageData")]
		private BinaryData _imageData;

		[DataMember(Name = "Cameras")]
		private ObservableCollection<ObjectMapCamera> _cameras = new();

		[DataMember(Name = "Pins")]
		private ObservableCollection<ObjectMapPin> _pins = new();

		[DataMember(Name = "Transitions")]
		private ObservableCollection<ObjectMapTransition> _transitions = new();

		private BitmapSource _image;
		private int _usings;

		/// <summary>
		/// A new map named so, with the picture read from the file at imagePath.
		/// </summary>
		public ObjectMap(string name, string imagePath)
		{
			_id = Guid.NewGuid().ToString();
			_name = name;
			_imageData = new BinaryData { Bytes = File.ReadAllBytes(imagePath) };
		}

		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			_cameras ??= new();
			_pins ??= new();
			_transitions ??= new();
		}

		public string ID => _id;

		public string Name
		{
			get => _name;
			set => SetProperty(ref _name, value);
		}

		public BitmapSource Image
		{
			get => _image;
			private set => SetProperty(ref _image, value);
		}

		public ObservableCollection<ObjectMapCamera> Cameras => _cameras;

		public ObservableCollection<ObjectMapPin> Pins => _pins;

		public ObservableCollection<ObjectMapTransition> Transitions => _transitions;

		/// <summary>
		/// Decodes the picture once; later calls keep the decoded one.
		/// </summary>
		public void InitImage()
		{
			if (Image is null && _imageData?.Bytes is { Length: > 0 } bytes)
				Image = Decode(bytes);
		}

		/// <summary>
		/// Asks for a picture file and puts it in place of the map's picture; nothing changes when
		/// the user cancels.
		/// </summary>
		public async Task ChangeImageAsync()
		{
			var openFileService = ServiceLocator.Default.ResolveType<IOpenFileService>();
			var result = await openFileService.DetermineFileAsync(new DetermineOpenFileContext
			{
				Filter = "Изображения (*.jpg, *.jpeg, *.png) | *.jpg; *.jpeg; *.png"
			}).ConfigureAwait(true);
			if (!result.Result)
				return;

			var bytes = await File.ReadAllBytesAsync(result.FileName).ConfigureAwait(true);
			Image = Decode(bytes);
			_imageData = new BinaryData { Bytes = bytes };
		}

		public void Increment() => _usings++;

		/// <summary>
		/// When the last user lets the map go, the decoded picture is released.
		/// </summary>
		public void DecrementUsing()
		{
			if (_usings > 0 && --_usings == 0)
				Image = null;
		}

		private static BitmapSource Decode(byte[] bytes)
		{
			var image = new BitmapImage();
			image.BeginInit();
			image.CacheOption = BitmapCacheOption.OnLoad;
			image.StreamSource = new MemoryStream(bytes);
			image.EndInit();
			image.Freeze();
			return image;
		}
	}
}

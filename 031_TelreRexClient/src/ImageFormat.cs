/*
 * Pairs an image file format value with its display name and lets it be saved as a data contract.
 * Only the format is serialized. The name is derived from it by the same lookup in the constructor
 * and again after deserialization. Equality and hashing use the format alone.
 */
using System;
using System.Runtime.Serialization;
using JetBrains.Annotations;
using TelreRex.Client.SDK;
using TelreRex.UICommon;

namespace TelreRex.Client
{
	[UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
	[DataContract(Name = nameof(ImageFormat), Namespace = "")]
	public class ImageFormat : NotifyObject, IEquatable<ImageFormat>
	{
		#region Properties

		/// <summary>
		/// Получить или задать формат файла.
		/// </summary>
		[DataMember]
		public ImageFileFormat Format { get; set; }

		/// <summary>
		/// Получить или задать имя формата файла.
		/// </summary>
		[IgnoreDataMember]
		public string Name { get; set; }

		#endregion // Properties

		/// <summary>
		/// The first format that the settings offer (PNG): the profile's default.
		/// </summary>
		public ImageFormat() : this(ImageFileFormat.Png)
		{
		}

		public ImageFormat(ImageFileFormat format)
		{
			Format = format;
			Name = GetName(Format);
		}

		/// <summary>
		/// Maps each of the four listed formats to its upper-case label; any other value, such as
		/// an undefined number cast to the enum, throws.
		/// </summary>
		private static string GetName(ImageFileFormat fileFormat)
		{
			switch (fileFormat)
			{
				case ImageFileFormat.Jpeg:
					return "JPEG";

				case ImageFileFormat.Bmp:
					return "BMP";

				case ImageFileFormat.Gif:
					return "GIF";

				case ImageFileFormat.Png:
					return "PNG";

				default:
					throw new ArgumentOutOfRangeException(nameof(fileFormat), fileFormat, null);
			}
		}

		/// <summary>
		/// A data-contract serializer does not run constructors, so without this hook Name would
		/// stay null after loading.
		/// </summary>
		[OnDeserialized]
		private void OnDeserialized(StreamingContext streamingContext)
		{
			Name = GetName(Format);
		}

		#region IEquatable Members

		public bool Equals(ImageFormat other)
		{
			if (ReferenceEquals(null, other))
				return false;

			if (ReferenceEquals(this, other))
				return true;

			return Format == other.Format;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
				return false;

			if (ReferenceEquals(this, obj))
				return true;

			// Requires the exact runtime type, so a derived-class instance never equals a base
			// instance.
			if (obj.GetType() != this.GetType())
				return false;

			return Equals((ImageFormat)obj);
		}

		public override int GetHashCode()
		{
			return Format.GetHashCode();
		}

		#endregion // IEquatable Members
	}
}

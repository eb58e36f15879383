/*
 * Image references for analytics events. LazyGuidedImage pairs an id with eager or lazily produced
 * bytes, and GuidsCollection keeps a scene id plus a crop image id for each event.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core
{
	public class LazyGuidedImage
	{
		private readonly Lazy<byte[]>? _lazyImage;
		private readonly byte[]? _image;

        public Guid Id { get; init; }

		/// <summary>
		/// Eager bytes are used when present. Otherwise the lazy factory runs on the first read,
		/// and its result is reused after that.
		/// </summary>
		public byte[]? Image => _image ?? _lazyImage!.Value;

		public LazyGuidedImage(Guid id, Lazy<byte[]> lazyImage)
		{
			Id = id;
			_lazyImage = lazyImage;
		}

		public LazyGuidedImage(Guid id, byte[] image)
		{
			Id = id;
			_image = image;
		}
	}

	public class GuidsCollection
	{
		public Guid SceneID { get; private set; }

		private Dictionary<AnalyticsEvent, Guid> JpegCrops { get; } = new Dictionary<AnalyticsEvent, Guid>();

		/// <summary>
		/// Sets the scene id and adds or overwrites one crop id per event. Entries left over from
		/// earlier calls remain. Only the ids are read, so lazy images are not loaded.
		/// </summary>
		internal void FillCache(Guid sceneId, Dictionary<AnalyticsEvent, LazyGuidedImage> images)
		{
			SceneID = sceneId;
			foreach (var p in images)
			{
				JpegCrops[p.Key] = p.Value.Id;
			}
		}

		public Guid GetJpegCropId(AnalyticsEvent ev)
		{
			// An event that was never filled gives Guid.Empty instead of throwing.
			if (JpegCrops.TryGetValue(ev, out Guid cache))
				return cache;
			return Guid.Empty;
		}
	}
}

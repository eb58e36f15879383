/*
 * Abstract base holding the ids of an event's scene image and crop image.
 */
using System;

// ReSharper disable CheckNamespace

namespace TelreRex.Analytics.Core
{
	public abstract class ImagedEvent
	{
	    public Guid SceneImageId { get; set; }

		public Guid CropImageId { get; set; }
    }
}

/*
 * Pairs an id and a timestamp with a photo that is loaded lazily.
 */
using System;

namespace TelreRex.Analytics.Core;

public record ImageWithId(Guid Id, Lazy<Photo> Image, DateTime Timestamp);

using System;

namespace TelreRex.Analytics.Core;

/// <summary>
/// Asks for one person of the face database, with or without the person's photos.
/// </summary>
public record GetPersonDataRequest(Guid PersonID, bool WithPhotos);

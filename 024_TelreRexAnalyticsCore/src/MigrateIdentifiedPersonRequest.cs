namespace TelreRex.Analytics.Core;

/// <summary>
/// A person whose face is identified anew by another face engine (IMigrationFaceDatabase); nothing
/// here makes one.
/// </summary>
public sealed class MigrateIdentifiedPersonRequest
{
}

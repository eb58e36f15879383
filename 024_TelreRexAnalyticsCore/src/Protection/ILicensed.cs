namespace TelreRex.Analytics.Core.Protection;

/// <summary>
/// Something that a licence counts: a module, an option or a report of an engine.
/// </summary>
public interface ILicensed
{
    string Engine { get; }

    Type ModuleType { get; }
}

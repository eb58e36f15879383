namespace TelreRex.Client.Services;

/// <summary>
/// The page about the new version (ad/index.html beside the program), shown once per version.
/// </summary>
public interface IAdService
{
    Uri Path { get; }

    Task ShowAsync();
}

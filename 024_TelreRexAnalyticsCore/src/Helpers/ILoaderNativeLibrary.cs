/*
 * Declares loading, freeing and checking a native library, each reporting the result as a bool.
 */
namespace TelreRex.Analytics.Core.Helpers;

public interface ILoaderNativeLibrary
{
    bool IsLibraryLoaded();

    bool LoadNativeLibrary(string fileName);

    bool FreeNativeLibrary();
}

/*
 * Internal contract to load and free native libraries, naming a runtime folder and a load order.
 */
namespace TelreRex.Codec;

internal interface ILoaderNativeLibrary
{
    public string RuntimeFolder { get; }

    public IEnumerable<string> LibraryLoadOrder { get; }

    IntPtr LoadNativeLibrary(string fileName, uint flag);

    bool FreeNativeLibrary(IntPtr handle);
}

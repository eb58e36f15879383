/*
 * Lists the accessible virtual tests, returns a compressed sample image for a string id, and
 * rechecks the files list.
 */
using TelreRex.Analytics.Core.Services;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core;

public interface IVirtualTestsDescriptionReader
{
    IReadOnlyList<VirtualTestInfo> AccessibleTests { get; }

    CompressedImage GetSample(string id);
    void CheckFilesListChanges();
}

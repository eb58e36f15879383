/*
 * Provides a frame snapshot as a WPF BitmapSource.
 */
using System.Windows.Media.Imaging;
using TelreRex.Play.Rendering;

namespace TelreRex.Client.ViewModels
{
    public interface ISnapshotable
    {
        Snapshot<BitmapSource> GetFrameSnapshot();
    }
}

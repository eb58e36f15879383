/*
 * Camera view model for a virtual map element, which starts out marked as connected, enabled and
 * having a signal.
 */
namespace TelreRex.ObjectMap.ViewModels
{
    public class ObjectMapVirtualCameraViewModel: ObjectMapCameraViewModel
    {
        public ObjectMapVirtualCameraViewModel(IObjectMapElement camera) : base(camera)
        {
            IsServerConnect = true;
            IsEnabled = true;
            IsNoSignal = false;
        }
    }
}

/*
 * Temperature sensor view model for archived display. It never subscribes to server events,
 * returns itself as its archived view model, and forwards CloseViewModelAsync to the base class.
 */
using TelreRex.Client.SDK;
using System.Threading.Tasks;

namespace TelreRex.Client.ViewModels;

public class ArchiveTemperatureSensorViewModel(IGpioSensor sensor) : BaseTemperatureSensorViewModel(sensor), IArchivedSensorViewModel
{
    public override void SubscribeToServerEvents() { }

    public override void UnsubscribeFromServerEvents() { }
    
    public override IArchivedSensorViewModel? CreateArchivedViewModel() => this;

    public Task CloseViewModelAsync(bool t) => base.CloseViewModelAsync(t);
}

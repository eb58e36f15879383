using System;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// The display settings of a channel as the user's profile keeps them: shared by every cell of
    /// the channel, and stored when changed.
    /// </summary>
    public class VideoCellProfileDisplaySettings : VideoCellDisplaySettings
    {
        private readonly Marker _marker;
        private readonly IChannelDisplaySettingsService _service;

        public VideoCellProfileDisplaySettings(Marker marker, IChannelDisplaySettingsService service)
        {
            _marker = marker ?? throw new ArgumentNullException(nameof(marker));
            _service = service ?? throw new ArgumentNullException(nameof(service));

            var settings = _service.FindSource(_marker);
            Load(settings.Brightness, settings.Contrast);
            _service.SettingsChanged += OnSettingsChanged;
        }

        protected override void OnChanged()
        {
            _service.AddOrUpdate(_marker, Brightness, Contrast);
        }

        private void OnSettingsChanged(object sender, ChannelDisplaySettings settings)
        {
            if (settings.Channel == _marker && (settings.Brightness != Brightness || settings.Contrast != Contrast))
                Load(settings.Brightness, settings.Contrast);
        }

        public override void Dispose()
        {
            _service.SettingsChanged -= OnSettingsChanged;
        }
    }
}

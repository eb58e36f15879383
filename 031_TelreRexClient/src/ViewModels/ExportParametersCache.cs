/*
 * Remembers the export range and audio flag last saved; audio starts as true.
 */
using System;

namespace TelreRex.Client.ViewModels;

public class ExportParametersCache
{
    public TimeSpan DefaultDuration { get; }
    
    private DateTime? _exportPanelStartTime;
    private DateTime? _exportPanelEndTime;
    private bool _exportAudio;

    public ExportParametersCache(TimeSpan defaultDuration)
    {
        DefaultDuration = defaultDuration;
        _exportAudio = true;
    }

    public (DateTime startTime, DateTime endTime, bool audio) GetOrDefault(DateTime pos)
    {
        // The saved range is used only when both ends are set; otherwise pos plus DefaultDuration,
        // so 10:00 with five minutes gives 10:00 to 10:05.
        if (_exportPanelStartTime.HasValue && _exportPanelEndTime.HasValue)
            return (_exportPanelStartTime.Value, _exportPanelEndTime.Value, _exportAudio);
        return (pos, pos + DefaultDuration, _exportAudio);
    }

    public void Save(DateTime? startTime, DateTime? endTime, bool exportAudio)
    {
        _exportPanelStartTime = startTime;
        _exportPanelEndTime = endTime;
        _exportAudio = exportAudio;
    }
}

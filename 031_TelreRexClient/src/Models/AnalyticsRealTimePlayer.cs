using TelreRex.ClientCore.ViewModels;

namespace TelreRex.Client.Models;

/// <summary>
/// The player of an analytics channel's own video (a socket cell).
/// </summary>
public class AnalyticsRealTimePlayer(AnalyticsPlayerVideoProcessing processing) : RealTimePlayer(processing);

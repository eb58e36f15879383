/*
 * Keeps a per-cell video overlay in step with the analytics modules enabled on a server channel,
 * and draws what those modules produce. Setting a channel subscribes once to the link service's
 * analyzing-change event. Each change rebuilds the detector list: detectors for modules that were
 * removed are detached and disposed, while detectors for newly known modules are created, tracked,
 * given matching settings and activated if the cell service lists their module. Drawables combines
 * the detectors' drawables with short-lived event drawables, and every change to those event
 * drawables is queued on the captured dispatcher. A detector's IsActive changes are written back
 * to the cell service, and Dispose detaches everything.
 */
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.ClientCore.ViewModels;
using TelreRex.Play;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace TelreRex.Client.ViewModels;

public class AnalyticsOverlay : BaseAnalyticsOverlay, IDisposable
{
    private readonly string _cellID;
    private readonly List<IDrawable> _additionalDrawables = [];
    /// <summary>
    /// This is a deferred LINQ query, so each enumeration reflects the current ActiveDetectors and
    /// _additionalDrawables rather than their contents when the constructor ran.
    /// </summary>
    private IEnumerable<IDrawable> _drawables => ActiveDetectors.Select(x => x.Drawable).Concat(_additionalDrawables);

    public ObservableCollection<IActiveDetector> ActiveDetectors { get; } = [];
    /// <summary>
    /// Captured when the object is constructed, so the overlay must be created on the thread that
    /// owns its drawables; the later BeginInvoke and Invoke calls marshal work back to that thread.
    /// </summary>
    private Dispatcher Dispatcher { get; } = Dispatcher.CurrentDispatcher;
    private IAnalyticsLinkService AnalyticsLinkService { get; }
    private IAnalyticsDetectorTypeFactory AnalyticsDetectorTypeFactory { get; }
    private IVideoCellAnalyticsModulesService AnalyticsModulesService { get; }

    public AnalyticsOverlay(IAnalyticsLinkService analyticsLinkService,
                            IAnalyticsDetectorTypeFactory analyticsDetectorTypeFactory,
                            IVideoCellAnalyticsModulesService analyticsModulesService,
                            string cellID)
    {
        AnalyticsLinkService = analyticsLinkService ?? throw new ArgumentNullException(nameof(analyticsLinkService));
        AnalyticsDetectorTypeFactory = analyticsDetectorTypeFactory ?? throw new ArgumentNullException(nameof(analyticsDetectorTypeFactory));
        AnalyticsModulesService = analyticsModulesService ?? throw new ArgumentNullException(nameof(analyticsModulesService));
        _cellID = cellID;

        Drawables = new CompositeDrawable(_drawables);
    }

    public override void SetChannel(IServerChannel channel)
    {
        Channel = channel;

        UpdateAnalyticsButtonState();

        // IsSubscribed stops the handler from being added twice when SetChannel is called
        // repeatedly. A null channel still goes through the update, which returns early, but it
        // does not subscribe.
        if (Channel != null && !IsSubscribed)
        {
            IsSubscribed = true;
            AnalyticsLinkService.IsAnalyzingChanged += AnalyticsLinkService_IsAnalyzingChanged;
        }
    }

    public override void Draw(DateTime frameTimestamp)
    {
        // Pruning of expired event drawables is queued on the dispatcher, judged by IsActual for
        // this frame's timestamp. The detector loop below runs immediately on the caller's thread.
        Dispatcher.BeginInvoke(() =>
        {
            _additionalDrawables.RemoveAll(x => x is LifetimeEventDrawable ed && !ed.IsActual(frameTimestamp));
            Redraw();
        });

        foreach (var detector in ActiveDetectors)
        {
            if (detector.IsActive)
            {
                detector.Draw(frameTimestamp);
            }
        }
    }

    public void ShowEventMessage(AnalyticsEvent ev, IDetectorSettings settings)
    {
        if (ev is TextIntegrationEvent integrationEvent)
        {
            if (!string.IsNullOrWhiteSpace(integrationEvent.Text))
            {
                Dispatcher.BeginInvoke(() =>
                {
                    // Clear also drops any pending lifetime event drawables, so only the newest
                    // text message remains. Text that is empty or whitespace changes nothing.
                    _additionalDrawables.Clear();
                    _additionalDrawables.Add(new TextEventDrawable(integrationEvent.ID, integrationEvent.Text));
                });
            }

            // Text events return here whether or not they carry text, so they never reach the
            // region-drawing path.
            return;
        }

        if (CanBeDrawn(ev))
        {
            Dispatcher.BeginInvoke(() =>
            {
                if (settings != null)
                {
                    foreach (var parameterDrawable in OverlayHelper.GetDetectorSettingsDrawables(settings))
                    {
                        // Each settings drawable shares the event's lifetime of five seconds,
                        // counted from the event's own timestamp rather than from the time it is
                        // received.
                        var parametersDrawable = new LifetimeEventDrawable(parameterDrawable, ev.Timestamp.AddSeconds(5));
                        _additionalDrawables.Add(parametersDrawable);
                    }
                }
                var eventDrawable = new LifetimeEventDrawable(new EventDrawable(ev.ID, Client.Models.Analytics.EventTypeDefaultNames.GetName(ev), GetRect(ev)), ev.Timestamp.AddSeconds(5));

                _additionalDrawables.Add(eventDrawable);
            });
        }
    }

    private static Rect GetRect(AnalyticsEvent ev)
    {
        // The region is used only when width and height are both strictly between 0 and 1. For
        // example, 0.5×0.25 passes, while 0×0.3 or 1.0×0.5 gives Rect.Empty.
        if (ev.Region.Width > 0 && ev.Region.Height > 0 && ev.Region.Width < 1 && ev.Region.Height < 1)
        {
            return ev.Region.ToWpfRect();
        }

        return Rect.Empty;
    }

    private static bool CanBeDrawn(AnalyticsEvent ev)
    {
        return ev is not ParkingEvent;
    }

    private void AnalyticsLinkService_IsAnalyzingChanged(object sender, Marker marker)
    {
        UpdateAnalyticsButtonState();
    }

    private void UpdateAnalyticsButtonState()
    {
        var channel = Channel;
        if (channel == null)
        {
            return;
        }

        var modules = AnalyticsLinkService.GetChannelModules(channel);
        var settings = AnalyticsLinkService.GetChannelSettings(channel);

        // Iterates over a copy, so detectors can be removed from the collection inside the loop.
        // Handlers are detached before Dispose.
        foreach (var activeDetector in ActiveDetectors.ToList())
        {
            if (!modules.Contains(activeDetector.DetectorType))
            {
                activeDetector.ReDraw -= Detector_ReDraw;
                activeDetector.PropertyChanged -= ActiveDetectorOnPropertyChanged;
                ActiveDetectors.Remove(activeDetector);
                activeDetector.Dispose();
            }
        }

        // Modules the factory does not know are skipped. Existing detectors are reused, so their
        // settings are applied only when they are created.
        var knownTypes = modules.Where(AnalyticsDetectorTypeFactory.IsKnown);
        foreach (var detectorType in knownTypes)
        {
            var drawer = ActiveDetectors.FirstOrDefault(x => x.DetectorType == detectorType);
            if (drawer == null)
            {
                drawer = AnalyticsDetectorTypeFactory.Create(detectorType);
                drawer.Track(channel.Marker);

                drawer.ReDraw += Detector_ReDraw;
                drawer.PropertyChanged += ActiveDetectorOnPropertyChanged;

                var analyticsDetectorSettings = settings.FirstOrDefault(x => x.Module == detectorType);
                if (analyticsDetectorSettings != null)
                {
                    drawer.AddDetectorSettings(analyticsDetectorSettings);
                }

                ActiveDetectors.Add(drawer);
            }

            // This activation pass sits inside the loop over known types, so it runs once per
            // known module and activates every detector whose type the cell service lists for this
            // cell.
            var analyticModule = AnalyticsModulesService.GetAnalyticsModule(_cellID);
            foreach (var analyticsModule in analyticModule)
            {
                var activeDetectors = ActiveDetectors.Where(x => x.DetectorType == analyticsModule);
                foreach (var active in activeDetectors)
                {
                    active.Activate();
                }
            }
        }

        Redraw();
    }

    private void ActiveDetectorOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only IsActive changes are persisted; each one adds the module to, or deletes it from,
        // this cell's entry in the modules service.
        if (e.PropertyName == nameof(IActiveDetector.IsActive))
        {
            var detector = (IActiveDetector)sender;
            if (detector.IsActive)
            {
                AnalyticsModulesService.AddModuleOnCell(detector.DetectorType, _cellID);
            }
            else
            {
                AnalyticsModulesService.DeleteModuleOnCell(detector.DetectorType, _cellID);
            }
        }
    }

    private void Detector_ReDraw(object sender, EventArgs e)
    {
        Drawables.Invalidate();
    }

    private void UnsubscribeAndClear(ICollection<IActiveDetector> detectorsCollection)
    {
        foreach (var activeDetector in detectorsCollection.ToList())
        {
            activeDetector.ReDraw -= Detector_ReDraw;
            activeDetector.PropertyChanged -= ActiveDetectorOnPropertyChanged;
            // Removal and the final Clear run synchronously on the dispatcher, so the collection
            // is changed on its owning thread even when Dispose is called from elsewhere.
            Dispatcher.Invoke(() => detectorsCollection.Remove(activeDetector));
            activeDetector.Dispose();
        }
        Dispatcher.Invoke(detectorsCollection.Clear);
    }

    public void Dispose()
    {
        AnalyticsLinkService.IsAnalyzingChanged -= AnalyticsLinkService_IsAnalyzingChanged;
        // With Channel cleared, any later UpdateAnalyticsButtonState call returns early.
        Channel = null;

        UnsubscribeAndClear(ActiveDetectors);
    }

    public void ActivateModule(AnalyticsModule module)
    {
        // Only the first detector of that type is affected. A module with no detector is a no-op,
        // but the overlay still redraws.
        var detectors = ActiveDetectors.FirstOrDefault(x => x.DetectorType == module);
        detectors?.Activate();
        Redraw();
    }

    public void DeactivateModule(AnalyticsModule module)
    {
        var detectors = ActiveDetectors.FirstOrDefault(x => x.DetectorType == module);
        detectors?.DeActivate();
        Redraw();
    }
}

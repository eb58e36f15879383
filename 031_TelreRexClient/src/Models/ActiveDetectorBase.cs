/*
 * Base for realtime analytics overlays that are switched on and off through IsActive. All
 * switching runs from OnPropertyChanged: turning on creates one event subscription, tracks the
 * marker and event types, and adds rule overlays from DetectorSettings; turning off untracks
 * everything and clears Drawables. Events reach the subclass through OnNewEventAsync, and the
 * subclass turns its Tracks into Drawables in Draw, raising ReDraw when the picture changes.
 * Track(marker) must be called before activation, because Subscribe passes Channel on with a
 * null-forgiving operator.
 */
using Catel.IoC;
using Catel.MVVM;

using TelreRex.Client.Models.Analytics;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.Client.ViewModels;

namespace TelreRex.Client.Models;

public abstract class ActiveDetectorBase : NotifyObject, IActiveDetector
{
    /// <summary>
    /// Captures the synchronization context current at construction so subclasses can marshal track
    /// updates back to it. FromCurrentSynchronizationContext throws if no context is set, so the
    /// detector must be built on a thread that has one.
    /// </summary>
    protected readonly TaskFactory UiTaskFactory = new( TaskScheduler.FromCurrentSynchronizationContext() );
    /// <summary>
    /// Shared overlay list: subclasses, rule activation and Unsubscribe all add to it or clear it,
    /// and Drawable is built from it.
    /// </summary>
    protected readonly List<IDrawable> Drawables = [];

    protected List<IEventTrack> Tracks { get; } = [];
    private bool _isActive;
    public abstract AnalyticsModule DetectorType { get; }
    public IDetectorSettings? DetectorSettings { get; set; }
    private IAnalyticsChannelProvider AnalyticsChannelProvider { get; }
    private IEventSubscription? EventSubscription { get; set; }
    private IAnalyticsEventSource EventSource { get; }
    protected IAnalyticsEventsFactory AnalyticsEventsFactory { get; }
    private Marker? Channel { get; set; }
    public Type[] AnalyticsEventTypes { get; }
    public bool IsActive { get => _isActive; private set => SetProperty( ref _isActive, value ); }
    public Command ActivateCommand { get; }
    protected bool HasChanges { get; set; }
    public IDrawable Drawable { get; }

    public event EventHandler? ReDraw;

    /// <summary>
    /// Each required service comes from the Catel dependency resolver; a missing one throws
    /// ArgumentNullException naming the property.
    /// </summary>
    protected ActiveDetectorBase( params Type[] analyticsEventTypes )
    {
        var resolver = this.GetDependencyResolver();
        var provider = resolver.Resolve<IAnalyticsChannelProvider>();
        AnalyticsChannelProvider = provider ?? throw new ArgumentNullException(nameof(AnalyticsChannelProvider));
        var source = resolver.Resolve<IAnalyticsEventSource>();
        EventSource = source ?? throw new ArgumentNullException(nameof(EventSource));
        var factory = resolver.Resolve<IAnalyticsEventsFactory>();
        AnalyticsEventsFactory = factory ?? throw new ArgumentNullException(nameof(AnalyticsEventsFactory));
        ActivateCommand = new Command( ActivateDetector );
        Drawable = new CompositeDrawable( Drawables );
        AnalyticsEventTypes = analyticsEventTypes;
        AddAllObjectTypes();
    }

    /// <summary>
    /// Registers every known object type with the provider at construction, before any subscription
    /// exists.
    /// </summary>
    private void AddAllObjectTypes()
    {
        foreach( var type in KnownObjectTypes.AllObjectTypes )
        {
            AnalyticsChannelProvider.Track( type, SourceTypeAnalytics.None );
        }
    }

    /// <summary>
    /// Detaches and disposes the subscription and asks for a redraw only when a subscription
    /// exists; Drawables are cleared either way.
    /// </summary>
    public virtual void Dispose()
    {
        if( EventSubscription != null )
        {
            EventSubscription.NewEvent -= OnNewEvent;
            EventSubscription.Dispose();
            EventSubscription = null;
            OnReDraw();
        }

        Drawables.Clear();
    }


    protected override void OnPropertyChanged( string propertyName )
    {
        base.OnPropertyChanged( propertyName );
        // The side effects of activation live here, so ActivateCommand, Activate and DeActivate
        // all reach Subscribe or Unsubscribe through the IsActive setter.
        if( propertyName == nameof( IsActive ) )
        {
            if( IsActive )
            {
                Subscribe();
                ActivateAnalyticsRule();
            }
            else
            {
                Unsubscribe();
                DeactivateAnalyticsRule();
            }
        }
    }
    public abstract void Draw( DateTime date );
    protected abstract Task OnNewEventAsync( AnalyticsEvent ev );
    protected virtual void OnReDraw()
    {
        ReDraw?.Invoke( this, EventArgs.Empty );
    }

    public void Track( Marker marker )
    {
        Channel = marker;
    }

    public void Activate()
    {
        if( !IsActive )
        {
            ActivateDetector();
        }
    }

    /// <summary>
    /// ActivateDetector toggles, so the IsActive guard means this call can only switch the detector
    /// off.
    /// </summary>
    public void DeActivate()
    {
        if( IsActive )
        {
            ActivateDetector();
        }
    }

    public void AddDetectorSettings( AnalyticsDetectorSettings settings )
    {
        DetectorSettings = settings.DetectorSettings;
    }

    private void ActivateAnalyticsRule()
    {
        foreach( var item in OverlayHelper.GetDetectorSettingsDrawables( DetectorSettings ))
        {
            Drawables.Add( item );
        }
    }

    private void DeactivateAnalyticsRule()
    {
        Drawables.RemoveAll( x => x is PolyLineDrawable overlay && overlay.Module == DetectorType );
        Drawables.RemoveAll( x => x is PolygonDrawable overlay && overlay.Module == DetectorType );
        Drawables.RemoveAll( x => x is ArrowDrawable overlay && overlay.Module == DetectorType );
    }

    private  void ActivateDetector() => IsActive = !IsActive;

    private  void Subscribe()
    {
        // The subscription is created once and kept across later deactivations; only Dispose
        // removes it.
        if( EventSubscription == null )
        {
            EventSubscription = EventSource.CreateSubscription( AnalyticsChannelProvider );
            EventSubscription.NewEvent += OnNewEvent;
        }

        Track();
       
        OnReDraw();
    }

    private void Track()
    {
        AnalyticsChannelProvider.Track( Channel!, "No name" );
        foreach( var type in AnalyticsEventTypes )
        {
            AnalyticsChannelProvider.Track( type, SourceTypeAnalytics.None );
        }
        
    }

    private void Unsubscribe()
    {
        Untrack();
        Drawables.Clear();
        OnReDraw();
    }

    private void Untrack()
    {
        AnalyticsChannelProvider.UntrackAll();
        AnalyticsChannelProvider.UntrackEventsAll();
    }

    /// <summary>
    /// Events that are not AnalyticsEvent are ignored. Every exception is caught, because an
    /// exception escaping an async void method cannot be observed by any caller and is rethrown
    /// outside it.
    /// </summary>
    private async void OnNewEvent( object? sender, MarkerEvent e )
    {
        if( e is not AnalyticsEvent ev )
        {
            return;
        }

        try
        {
            // ReSharper disable once MethodSupportsCancellation
            await OnNewEventAsync( ev ).ConfigureAwait( false );
        }
        catch( OperationCanceledException )
        {
            //ignore
        }
        catch( Exception )
        {
        }
    }
}

/*
 * Acts as one grid cell's archive player and mirrors the state of a sync play service. Play,
 * Pause, frame stepping and rewind are passed straight to the service. Changes to the service's
 * properties and position are copied back into this object's observable properties. Local changes
 * to Speed and SkipSeconds are sent to the service through OnPropertyChanged. The player is also
 * the play-state provider for its processing's audio provider, and it listens to service events
 * only between OnStarted and OnStopped.
 */
using System.ComponentModel;
using TelreRex.Play.Rendering;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

public class ArchivePlayer : PlayerBase, IPlayerModel, TelreRex.Play.Audio.IPlayStateProvider
{
    /// <summary>
    /// Starts as the stub instance so the property is never null before OnStarted sets the real
    /// source.
    /// </summary>
    private IRecordsSource _recordsSource = RecordsSourceStub.Instance;
    private DateTime _position;
    private float _speed = 1;
    private bool _isForwardDirection;
    private int _skipSeconds = -1;
    private bool _isPlaying;
    private readonly ISyncPlayService _commands;

    public IRecordsSource RecordsSource
    {
        get => _recordsSource;
        private set => SetProperty(ref _recordsSource, value);
    }

    public DateTime Position
    {
        get => _position;
        private set => SetProperty(ref _position, value);
    }

    public float Speed
    {
        get => _speed;
        private set => SetProperty(ref _speed, value);
    }

    public bool IsForwardDirection
    {
        get => _isForwardDirection;
        private set => SetProperty(ref _isForwardDirection, value);
    }

    public int SkipSeconds
    {
        get => _skipSeconds;
        private set => SetProperty(ref _skipSeconds, value);
    }

    private bool _isAlarmPlaying;
    public bool IsAlarmPlaying
    {
        get => _isAlarmPlaying;
        private set => SetProperty(ref _isAlarmPlaying, value);
    }

    public bool IsPlaying
    {
        get => _isPlaying;
        private set => SetProperty(ref _isPlaying, value);
    }

    private bool _canAlarmPlay;
    public bool CanAlarmPlay
    {
        get => _canAlarmPlay;
        private set => SetProperty(ref _canAlarmPlay, value);
    }

    /// <summary>
    /// Set by UpdateTimeGap to the service position minus the rendered frame's timestamp. For
    /// example, a service position 10.0 s and a frame at 8.5 s give 1.5 s.
    /// </summary>
    private TimeSpan _timeGap;
    public TimeSpan TimeGap
    {
        get => _timeGap;
        set => SetProperty(ref _timeGap, value);
    }

    public override Marker Marker => Channel.Marker;

    protected override IVideoProcessing VideoProcessing => ArchiveProcessing;
    private ArchiveProcessing ArchiveProcessing { get; }
    private IDisposable? _diagnosticObservation;

    public ArchivePlayer(
        ArchiveProcessing archiveProcessing,
        ISyncPlayService commands)
        : base(archiveProcessing)
    {
        ArchiveProcessing = archiveProcessing ?? throw new ArgumentNullException(nameof(archiveProcessing));
        _commands = commands ?? throw new ArgumentNullException(nameof(commands));

        // Copies the service's state once at construction. After that, OnStarted's subscriptions
        // keep the values up to date.
        IsPlaying = _commands.IsPlaying;
        IsForwardDirection = _commands.IsForwardDirection;
        Speed = _commands.Speed;
        SkipSeconds = _commands.SkipSeconds;
        CanAlarmPlay = _commands.CanAlarmPlay;
        // Lets the audio provider read this player's Position and direction when audio is switched
        // on or off.
        ArchiveProcessing.AudioProvider.Synchronizer = this;
    }

    /// <summary>
    /// Suspending is carried out as a pause on the service.
    /// </summary>
    public override void Suspend()
    {
        _commands.Pause();
    }

    public override void Unsuspend()
    {
    }

    public void SetSkipSeconds(int skipSecondsValue)
    {
        SkipSeconds = skipSecondsValue;
    }

    public void SetSpeed(float speed)
    {
        Speed = speed;
    }

    public void SetAlarmPlaying(bool value)
    {
        IsAlarmPlaying = value;
    }

    /// <summary>
    /// Works as a toggle. If another provider, or none, is the current SoundManager decoder, this
    /// cell's provider takes over. If this cell's provider is already current, the decoder is
    /// cleared to null.
    /// </summary>
    public void StartAudio() => 
        SoundManager.Decoder = SoundManager.Decoder != ArchiveProcessing.AudioProvider ? ArchiveProcessing.AudioProvider : null;

    /// <summary>
    /// Clears the decoder only when it is this cell's provider, so stopping this cell leaves
    /// another cell's audio playing.
    /// </summary>
    public void StopAudio()
    {
        if (SoundManager.Decoder == ArchiveProcessing.AudioProvider)
            SoundManager.Decoder = null;
    }

    public Snapshot<System.Windows.Media.Imaging.BitmapSource> GetFrameSnapshot()
    {
        return ArchiveProcessing.GetSnapshot();
    }

    /// <summary>
    /// Every handler attached here is detached in OnStopped. RecordsSource is taken from the
    /// processing at this point and taken again each time the processing starts.
    /// </summary>
    protected override void OnStarted(IDiagnosticTarget diagnosticTarget)
    {
        base.OnStarted(diagnosticTarget);
        RecordsSource = ArchiveProcessing.RecordsSource;

        ArchiveProcessing.Started += ArchiveVideoProcessingOnStarted;

        _commands.PropertyChanged += Commands_PropertyChanged;
            _commands.PositionChanged += CommandsOnPositionChanged;

        _diagnosticObservation = diagnosticTarget.Watch(ArchiveProcessing.Diagnostic);
    }

    protected override void OnStopped()
    {
        // StopAudio runs before base.OnStopped, so a stopped cell does not stay the SoundManager
        // decoder.
        _diagnosticObservation?.Dispose();

        _commands.PropertyChanged -= Commands_PropertyChanged;
        _commands.PositionChanged -= CommandsOnPositionChanged;

        ArchiveProcessing.Started -= ArchiveVideoProcessingOnStarted;

        StopAudio();
        base.OnStopped();
    }

    public Task FlushStorageAsync(CancellationToken cancellationToken)
    {
        return ArchiveProcessing.FlushStorageAsync(cancellationToken);
    }

    /// <summary>
    /// A Speed or SkipSeconds value copied in from the service by Commands_PropertyChanged also
    /// passes through here, so it is sent back to the service.
    /// </summary>
    protected override void OnPropertyChanged(string propertyName)
    {
        base.OnPropertyChanged(propertyName);
        if (propertyName == nameof(SkipSeconds))
            _commands.SetSkipSeconds(SkipSeconds);
        else if (propertyName == nameof(Speed))
            _commands.SetSpeed(Speed);
    }

    /// <summary>
    /// The event argument is ignored. The display position is read from the service's current
    /// Position instead.
    /// </summary>
    private void CommandsOnPositionChanged(object? sender, DateTime e)
    {
        SetDisplayPosition(_commands.Position);
    }

    /// <summary>
    /// When processing starts, the records source and alarm capability are refreshed from the
    /// processing, and then the service is asked to sync this player.
    /// </summary>
    private void ArchiveVideoProcessingOnStarted(object? sender, EventArgs args)
    {
        RecordsSource = ArchiveProcessing.RecordsSource;
        CanAlarmPlay = ArchiveProcessing.Subscription.CanAlarmPlaying;

        _commands.SyncPlayerAsync(this);
    }

    /// <summary>
    /// The property names match by name between the service and this class. A Position change only
    /// recomputes TimeGap, because Position itself is updated through PositionChanged.
    /// </summary>
    private void Commands_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(IsForwardDirection))
        {
            IsForwardDirection = _commands.IsForwardDirection;
        }
        else if (e.PropertyName == nameof(IsPlaying))
        {
            IsPlaying = _commands.IsPlaying;
        }
        else if (e.PropertyName == nameof(Speed))
        {
            Speed = _commands.Speed;
        }
        else if (e.PropertyName == nameof(SkipSeconds))
        {
            SkipSeconds = _commands.SkipSeconds;
        }
        else if (e.PropertyName == nameof(Position))
        {
            UpdateTimeGap();
        }
    }

    public void Play()
    {
        _commands.Play();
    }

    public void Pause()
    {
        _commands.Pause();
    }

    public void PlayBackward()
    {
        _commands.PlayBackward();
    }

    public void FrameBackward()
    {
        _commands.FrameBackward();
    }

    public void FrameForward()
    {
        _commands.FrameForward();
    }

    public void RewindToPosition(DateTime position)
    {
        _commands.RewindToPosition(position);
    }

    public void ResetPosition()
    {
    }

    /// <summary>
    /// Changes only the displayed position and sends no command to the service, unlike
    /// RewindToPosition.
    /// </summary>
    public void SetDisplayPosition(DateTime position)
    {
        Position = position;
    }

    private void UpdateTimeGap()
    {
        // If no frame has been rendered yet, the timestamp is null and TimeGap keeps its previous
        // value.
        DateTime? timestamp = ArchiveProcessing.RenderedFrameTimestamp;
        if (timestamp != null)
            TimeGap = _commands.Position - timestamp.Value;
    }
}

/*
 * Manages a realtime video feed for one channel over a MediaConnection, optionally paired with a
 * second DeltaConnection. Image blocks from either connection go through one DeltaMuxer. The
 * muxer's ImageMuxed event hands each resulting block, with the matching stream statistics, to the
 * base class. Changes to IsConnected, UseSubstream, Mode or LowLatencyMode resend the subscription
 * and timegap, or open and close the delta connection. In low-latency mode with AllFrames, the
 * main connection asks for key frames only while the delta connection asks for all frames.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using TelreRex.Messaging;

namespace TelreRex
{
    public class RealtimeVideoSubscription : MediaConnection
    {
        private bool _lowLatencyMode;

        private bool _isDisabled;
        private int _fps;
        private bool _useSubstream;
        private VideoStreamMode _videoMode;

        [CanBeNull]
        private DeltaConnection _deltaConnection;

        public TelreRexChannel ParentChannel { get; }

        public int Fps
        {
            get => _fps;
            private set => SetProperty(ref _fps, value);
        }
        
        public bool IsDisabled
        {
            get => _isDisabled;
            private set => SetProperty(ref _isDisabled, value);
        }

        /// <summary>
        /// Ignored on channels without a substream, so the value stays false there even though the
        /// constructor sets it to true.
        /// </summary>
        public bool UseSubstream
        {
            get => _useSubstream;
            set
            {
                if(ParentChannel.HasSubstream)
                    SetProperty(ref _useSubstream, value);
            }

        }
        
        /// <summary>
        /// Frame-on-demand is reported as supported only for servers that are not old.
        /// </summary>
        public bool IsGetFrameOnDemandSupported => !ParentChannel.Server.IsOldServer;
        
        public VideoStreamMode Mode
        {
            get => _videoMode;
            set => SetProperty(ref _videoMode, value);
        }

        /// <summary>
        /// Setting is ignored unless the channel supports low-latency mode.
        /// </summary>
        public bool LowLatencyMode
        {
            get => _lowLatencyMode;
            set
            {
                if (ParentChannel.CanLowLatencyMode)
                {
                    SetProperty(ref _lowLatencyMode, value);
                }
            }
        }

        [NotNull]
        private readonly DeltaMuxer _muxer = new DeltaMuxer();

        public RealtimeVideoSubscription([NotNull] TelreRexChannel parentChannel)
            :base(parentChannel.Server)
        {
            ParentChannel = parentChannel ?? throw new ArgumentNullException(nameof(parentChannel));

            UseSubstream = true;
            
            _muxer.ImageMuxed += OnImageMuxed;

            // Only old servers get this watch on the parent channel, which re-subscribes when a
            // disabled channel becomes enabled again.
            if (ParentChannel.Server.IsOldServer)
            {
                ParentChannel.PropertyChanged += ParentChannelOnPropertyChanged;
            }
        }

        private void ParentChannelOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Acts only when the channel has just become enabled while this subscription is marked
            // disabled. It then clears the flag, resends the subscription and timegap, and
            // rebuilds or closes the delta connection.
            if (!ParentChannel.Server.IsOldServer) return;
            if (args.PropertyName != nameof(this.ParentChannel.IsEnabled)) return;
            if (!this.ParentChannel.IsEnabled) return;
            if (!this.IsDisabled) return;
            
            this.IsDisabled = false;
            this.SubscribeMainAndSetTimegap();
            this.UpdateDeltaConnection();
        }

        private void OnImageMuxed(object sender, TelreRexImageBlock block)
        {
            var streamStatistics = block.IsSubstream
                ? ParentChannel.SubStreamStatistics
                : ParentChannel.MainStreamStatistics;

            // IsSignalLost is overwritten for every muxed block and is true only when the block's
            // Detector equals 2.
            ParentChannel.IsSignalLost = block.Detector == 2;

            // Calls the base OnNewBlock directly, because this class overrides OnNewBlock to feed
            // the muxer and calling the override would loop back into it.
            base.OnNewBlock(block, streamStatistics);
        }

        internal override void OnNewMessage(TelreRexMessage message)
        {
            if (message is TelreRexImageBlock imageBlock)
            {
                // Image blocks are routed into the muxer and are not forwarded to the base message
                // handler.
                OnNewBlock(imageBlock, null);
                return;
            }

            if (message is ResourceSignal signal)
            {
                IsDisabled = signal.IsRemoved; 
            }
            
            base.OnNewMessage(message);
        }

        internal override void OnNewBlock(TelreRexImageBlock block, TelreRexStreamStatistics streamStatistics)
        {
            _muxer.ProcessFrame(block);
        }

        public override async Task ConnectAsync(CancellationToken cancellationToken)
        {
            // The base connect and the delta connection run concurrently, and both must finish
            // before this method completes.
            var connectTask = base.ConnectAsync(cancellationToken);

            if (LowLatencyMode && Mode == VideoStreamMode.AllFrames)
            {
                var ensureDeltaConnectionTask = ReconnectDeltaStreamAsync(cancellationToken);

                await Task.WhenAll(connectTask, ensureDeltaConnectionTask).ConfigureAwait(false);
            }
            else
            {
                await connectTask.ConfigureAwait(false);
            }
        }

        protected override void Close(CloseReason reason, Exception exception)
        {
            // Removing a handler that was never added has no effect, so this line also runs safely
            // for servers that are not old.
            ParentChannel.PropertyChanged -= ParentChannelOnPropertyChanged;

            CloseDeltaConnection();

            base.Close(reason, exception);
        }

        private Task ReconnectDeltaStreamAsync(CancellationToken cancellationToken)
        {
            // Close does not clear the field; if the replaced connection raises Disconnected, the
            // identity check in DeltaConnection_Disconnected ignores it.
            CloseDeltaConnection();
            return CreateDeltaConnection(cancellationToken);
        }

        private void CloseDeltaConnection()
        {
            _deltaConnection?.Close();
        }

        private async Task CreateDeltaConnection(CancellationToken cancellationToken)
        {
            _deltaConnection = new DeltaConnection(this);
            _deltaConnection.Disconnected += DeltaConnection_Disconnected;
            
            // The timegap request is sent only after the delta connection has connected.
            await _deltaConnection.ConnectAsync(cancellationToken);
            
            _deltaConnection.SendRequest(new SetTimegapCommand(ParentChannel.ChannelID, VideoStreamMode.AllFrames));

        }

        internal void OnNewDeltaMessage(TelreRexMessage message)
        {
            if (message is TelreRexImageBlock imageBlock)
            {
                OnNewBlock(imageBlock, null);
            }

        }

        private void DeltaConnection_Disconnected(object sender, DisconnectedEventArgs e)
        {
            var deltaConnection = (DeltaConnection) sender;
            deltaConnection.Disconnected -= DeltaConnection_Disconnected;
            
            // A stale connection, such as one already replaced by a reconnect, only has its
            // handler removed.
            if (deltaConnection != _deltaConnection)
                return;

            _deltaConnection = null;
            // Turning LowLatencyMode off raises OnPropertyChanged, which sets the main
            // connection's timegap back to the selected Mode when connected.
            LowLatencyMode = false;
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            void UpdateDeltaConnectionAndSetTimegap()
            {
                UpdateDeltaConnection();
                if (IsConnected)
                    SetTimegap(LowLatencyMode ? VideoStreamMode.KeyFramesOnly : _videoMode);
            }

            void CheckIsConnectedAndSubscribe()
            {
                if (IsConnected)
                    SubscribeMainAndSetTimegap();
            }

            // The base notification runs first, then the protocol is updated for the changed
            // property.
            base.OnPropertyChanged(propertyName);

            switch (propertyName)
            {
                case nameof(IsConnected):
                case nameof(UseSubstream):
                    CheckIsConnectedAndSubscribe();
                    break;
                case nameof(LowLatencyMode):
                    UpdateDeltaConnectionAndSetTimegap();
                    break;
                case nameof(Mode):
                    // A Mode change both resubscribes and re-evaluates the delta connection, since
                    // the delta stream is kept only in AllFrames.
                    CheckIsConnectedAndSubscribe();
                    UpdateDeltaConnectionAndSetTimegap();
                    break;
            }
        }

        private void UpdateDeltaConnection()
        {
            // The delta stream is kept only when all three conditions hold; otherwise any open
            // delta connection is closed.
            if (LowLatencyMode && IsConnected && Mode == VideoStreamMode.AllFrames)
            {
                ReconnectDeltaStreamAsync(System.Threading.CancellationToken.None);
            }
            else
            {
                CloseDeltaConnection();
            }
        }

        private void SubscribeMainAndSetTimegap()
        {
            SendRequest(new SubscribeVideoCommand(ParentChannel.ChannelID)
            {
                EnableSubstream = UseSubstream, Mode = Mode
            });
                
            // In low-latency mode the main connection stays on key frames only, while the delta
            // connection requests all frames.
            SetTimegap(LowLatencyMode ? VideoStreamMode.KeyFramesOnly : _videoMode);
        }

        private void SetTimegap(VideoStreamMode mode)
        {
            SendRequest(new SetTimegapCommand(ParentChannel.ChannelID, mode));
        }

        public void RequestOneFrame()
        {
            // Unlike the frame-on-demand timer, this passes UseSubstream unchanged as the stream
            // flag.
            SendRequest(new GetImageCommand(ParentChannel.ChannelID, this.UseSubstream));
        }
    }
}

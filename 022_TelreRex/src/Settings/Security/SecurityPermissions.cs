using JetBrains.Annotations;

namespace TelreRex.Settings.Security
{
    /// <summary>
    /// A user's four rights on the server, its log, a channel or an audio input: the rights granted
    /// (Can*), whether the user's level reaches each right at all (Is*Accessible), and whether each
    /// may be edited now (CanSet*). An edit that is not allowed is ignored.
    /// </summary>
    public abstract class SecurityPermissions : NotifyObject
    {
        private bool _canConnect;
        private bool _canSetup;
        private bool _canPlayArchive;
        private bool _canControl;
        private bool _isConnectAccessible;
        private bool _isSetupAccessible;
        private bool _isReadArchiveAccessible;
        private bool _isControlAccessible;
        private bool _canSetConnect;
        private bool _canSetSetup;
        private bool _canSetReadArchive;
        private bool _canSetControl;

        protected SecurityPermissions([NotNull] ITelreRexAccessSettings accessLevels, [NotNull] UserSecurityPermissionsSettings context)
        {
            AccessLevels = accessLevels ?? throw new ArgumentNullException(nameof(accessLevels));
            Context = context ?? throw new ArgumentNullException(nameof(context));
        }

        [NotNull]
        public ITelreRexAccessSettings AccessLevels { get; }

        [NotNull]
        protected UserSecurityPermissionsSettings Context { get; }

        public bool CanConnect
        {
            get => _canConnect;
            set { if (CanSetConnect) SetProperty(ref _canConnect, value, nameof(CanConnect)); }
        }

        public bool CanSetup
        {
            get => _canSetup;
            set { if (CanSetSetup) SetProperty(ref _canSetup, value, nameof(CanSetup)); }
        }

        public bool CanPlayArchive
        {
            get => _canPlayArchive;
            set { if (CanSetReadArchive) SetProperty(ref _canPlayArchive, value, nameof(CanPlayArchive)); }
        }

        public bool CanControl
        {
            get => _canControl;
            set { if (CanSetControl) SetProperty(ref _canControl, value, nameof(CanControl)); }
        }

        public bool IsConnectAccessible { get => _isConnectAccessible; protected set => SetProperty(ref _isConnectAccessible, value, nameof(IsConnectAccessible)); }

        public bool IsSetupAccessible { get => _isSetupAccessible; protected set => SetProperty(ref _isSetupAccessible, value, nameof(IsSetupAccessible)); }

        public bool IsReadArchiveAccessible { get => _isReadArchiveAccessible; protected set => SetProperty(ref _isReadArchiveAccessible, value, nameof(IsReadArchiveAccessible)); }

        public bool IsControlAccessible { get => _isControlAccessible; protected set => SetProperty(ref _isControlAccessible, value, nameof(IsControlAccessible)); }

        public virtual bool CanSetConnect { get => _canSetConnect; protected set => SetProperty(ref _canSetConnect, value, nameof(CanSetConnect)); }

        public virtual bool CanSetSetup { get => _canSetSetup; protected set => SetProperty(ref _canSetSetup, value, nameof(CanSetSetup)); }

        public virtual bool CanSetReadArchive { get => _canSetReadArchive; protected set => SetProperty(ref _canSetReadArchive, value, nameof(CanSetReadArchive)); }

        public virtual bool CanSetControl { get => _canSetControl; protected set => SetProperty(ref _canSetControl, value, nameof(CanSetControl)); }

        /// <summary>
        /// The rights granted from the start.
        /// </summary>
        protected void Init(bool canConnect, bool canSetup, bool canPlayArchive, bool canControl)
        {
            _canConnect = canConnect;
            _canSetup = canSetup;
            _canPlayArchive = canPlayArchive;
            _canControl = canControl;
        }

        /// <summary>
        /// Changes the given rights whether or not they may be edited; null leaves a right as it is.
        /// </summary>
        protected void SetWithoutChecks(bool? canConnect, bool? canSetup, bool? canPlayArchive, bool? canControl)
        {
            if (canConnect.HasValue)
                SetProperty(ref _canConnect, canConnect.Value, nameof(CanConnect));
            if (canSetup.HasValue)
                SetProperty(ref _canSetup, canSetup.Value, nameof(CanSetup));
            if (canPlayArchive.HasValue)
                SetProperty(ref _canPlayArchive, canPlayArchive.Value, nameof(CanPlayArchive));
            if (canControl.HasValue)
                SetProperty(ref _canControl, canControl.Value, nameof(CanControl));
        }

        protected bool Equals(SecurityPermissions other)
            => CanConnect == other.CanConnect && CanSetup == other.CanSetup && CanPlayArchive == other.CanPlayArchive && CanControl == other.CanControl;

        public override bool Equals(object obj)
            => obj is SecurityPermissions other && obj.GetType() == GetType() && Equals(other);

        public override int GetHashCode() => HashCode.Combine(CanConnect, CanSetup, CanPlayArchive, CanControl);
    }
}

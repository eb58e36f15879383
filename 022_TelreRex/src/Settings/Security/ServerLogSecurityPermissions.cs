/*
 * Computes a user's permissions for a video server's connection log from the user's deny settings
 * and a server permissions object. Setup and control are fixed to false, leaving connect and
 * archive playback. Update derives what is accessible and settable from the context's user level,
 * this object's thresholds and the server's thresholds and permissions. Constructing and cloning
 * both subscribe to the server permissions, so every server change reruns Update.
 */
using JetBrains.Annotations;
using System.ComponentModel;

namespace TelreRex.Settings.Security
{
    /// <summary>
    /// Разрешения пользователя TelreRex для работы с журналом подключений к видеосерверу данного типа.
    /// </summary>
    public class ServerLogSecurityPermissions : SecurityPermissions
    {        
        /// <summary>
        /// Kept so the change handler can recompute from the server permissions it is subscribed
        /// to.
        /// </summary>
        [NotNull] private readonly ServerSecurityPermissions _serverPermissions;

        public override bool CanSetSetup
        {
            get { return false; }
            // The empty setter drops every assignment, including the false passed to Init, so
            // reads always return false.
            protected set { }
        }

        public override bool CanSetControl
        {
            get { return false; }
            protected set {}
        }

        internal ServerLogSecurityPermissions([NotNull] TelreRexUser.DenyAccess userDeny, [NotNull] ServerSecurityPermissions serverPermissions,
            [NotNull] UserSecurityPermissionsSettings context): base(serverPermissions.AccessLevels, context)
        {
            _serverPermissions = serverPermissions;
            // Setup and control go in as false; connect and archive playback start as whatever the
            // user's deny settings allow.
            Init(!DirectConnectedServerSecurityChecker.IsServerLogConnectDeniedFor(userDeny), false,
                !DirectConnectedServerSecurityChecker.IsServerLogPlayArchiveDeniedFor(userDeny), false);

            serverPermissions.PropertyChanged += ServerPermissionsOnPropertyChanged;
            // Called once here because the handler only runs on later changes.
            Update(serverPermissions);
        }

        /// <summary>
        /// При изменении разрешений сервера данного видеосервера обновляет собственные разрешения 
        /// </summary>
        private void ServerPermissionsOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Update(_serverPermissions);
        }

        /// <summary>
        /// Конструктор клонирования разрешений
        /// </summary>
        private ServerLogSecurityPermissions([NotNull] ServerLogSecurityPermissions original, 
            [NotNull] ServerSecurityPermissions serverPermissions,
            [NotNull] UserSecurityPermissionsSettings context) : base(serverPermissions.AccessLevels, context)
        {
            _serverPermissions = serverPermissions;

            // The copy keeps the user's current connect and archive choices instead of recomputing
            // them from deny settings.
            Init(original.CanConnect, false, original.CanPlayArchive, false);

            serverPermissions.PropertyChanged += ServerPermissionsOnPropertyChanged;
            Update(serverPermissions);        
        }

        /// <summary>
        /// Обновляет свойства на основе уровня доступа пользователя и разрешений используемого видеосервера
        /// </summary>
        /// <param name="serverPermissions">Разрешения удаленного сервера, при помощи которого осуществляется доступ к VPR серверу</param>
        internal void Update(ServerSecurityPermissions serverPermissions)
        {
            // Both thresholds must be met: with a Write threshold of 2 and a server Read threshold
            // of 3, a user at level 2 gets false and one at level 3 gets true.
            IsConnectAccessible = Context.UserAccessLevel >= AccessLevels.Write
                                  && Context.UserAccessLevel >= serverPermissions.AccessLevels.Read;
            IsReadArchiveAccessible = IsConnectAccessible && Context.UserAccessLevel >= AccessLevels.Play;

            // Even if the server allows connecting, a server without setup permission leaves log
            // connect unchangeable.
            CanSetConnect = IsConnectAccessible && serverPermissions.CanConnect && serverPermissions.CanSetup;
            // Includes the current CanConnect, so switching log connect off also locks the archive
            // setting.
            CanSetReadArchive = CanSetConnect && IsReadArchiveAccessible && CanConnect
                                && serverPermissions.CanPlayArchive;
        }

        public ServerLogSecurityPermissions Clone([NotNull] ServerSecurityPermissions serverPermissions,
            [NotNull] UserSecurityPermissionsSettings context)
        {
            return new ServerLogSecurityPermissions(this, serverPermissions, context);
        }
    }
}

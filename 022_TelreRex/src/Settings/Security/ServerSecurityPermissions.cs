using JetBrains.Annotations;
using System.ComponentModel;

namespace TelreRex.Settings.Security
{
    /// <summary>
    /// Группа прав пользователя на доступ к настройкам видеосервера определеннного типа
    /// </summary>
    public class ServerSecurityPermissions : SecurityPermissions
    {        
        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        /// <param name="accessLevels">Порог прав доступа к группам разрешений</param>
        /// <param name="denyAccess">Запрет конкретного пользователя</param>
        internal ServerSecurityPermissions([NotNull] ITelreRexAccessSettings accessLevels, TelreRexUser.DenyAccess denyAccess, 
            [NotNull] UserSecurityPermissionsSettings context) : base(accessLevels, context)
        {
            // Each right is granted unless the user's deny settings forbid it; the access
            // thresholds below only decide which rights are accessible and editable.
            Init(!DirectConnectedServerSecurityChecker.IsServerConnectDeniedFor(denyAccess),
                !DirectConnectedServerSecurityChecker.IsServerSetupDeniedFor(denyAccess),
                !DirectConnectedServerSecurityChecker.IsServerPlayArchiveDeniedFor(denyAccess),
                !DirectConnectedServerSecurityChecker.IsServerControlDeniedFor(denyAccess));
            Update();

            // ReSharper disable once RedundantLambdaParameterType
            AccessLevels.PropertyChanged += (object sender, PropertyChangedEventArgs e) => Update();
        }

        private ServerSecurityPermissions([NotNull] ITelreRexAccessSettings accessLevels, ServerSecurityPermissions original,
            [NotNull] UserSecurityPermissionsSettings context) : base(accessLevels, context)
        {
            // The clone copies the granted rights but evaluates accessibility against the new
            // access levels and context.
            Init(original.CanConnect, original.CanSetup, original.CanPlayArchive, original.CanControl);
            Update();
            
            // ReSharper disable once RedundantLambdaParameterType
            AccessLevels.PropertyChanged += (object sender, PropertyChangedEventArgs e) => Update();
        }

        /// <summary>
        /// Пробрасывает изменение разрешения на чтение архива, чтобы изменить разрешение на управление камерами в случае,
        /// если чтение архива запрещается
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            if (propertyName == nameof(CanConnect))
            {
                // Withdrawing connect also withdraws setup, archive playback and camera control,
                // because they depend on connect.
                if (!CanConnect)
                    SetWithoutChecks(null, false, false, false);
                Update();
            }

            if (propertyName == nameof(CanPlayArchive))
            {
                // Withdrawing archive playback also withdraws camera control, because control
                // depends on playback. Passing null leaves connect, setup and play unchanged.
                if (!CanPlayArchive)
                    SetWithoutChecks(null, null, null, false);
                // This runs before base notification so that listeners see the updated
                // CanSetControl.
                UpdateCanSetControl();
            }
            
            base.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Обновляет свойства на основе запрета доступа конкретному пользователю и разрешений используемого видеосервера
        /// </summary>
        internal void Update()
        {
            // Each level builds on the previous one: setup and archive need connect, and control
            // needs archive. For example, a user who is below Play never gets control, even when
            // the user is above the PTZ threshold.
            IsConnectAccessible = Context.UserAccessLevel >= AccessLevels.Read;
            IsSetupAccessible = IsConnectAccessible && Context.UserAccessLevel >= AccessLevels.Write;
            IsReadArchiveAccessible = IsConnectAccessible && Context.UserAccessLevel >= AccessLevels.Play;
            IsControlAccessible = IsReadArchiveAccessible && Context.UserAccessLevel >= AccessLevels.PTZ;

            // Editability also depends on the currently granted rights: setup and archive can be
            // edited only while connect is granted.
            CanSetConnect = IsConnectAccessible;
            CanSetSetup = IsSetupAccessible && CanConnect;
            CanSetReadArchive = IsReadArchiveAccessible && CanConnect;
            UpdateCanSetControl();
        }

        /// <summary>
        /// Обновляет доступность разрешения на управление камерой
        /// </summary>
        private void UpdateCanSetControl()
        {
            // Called from Update and whenever CanPlayArchive changes, so revoking playback
            // immediately makes control non-editable.
            CanSetControl = IsControlAccessible && CanPlayArchive && CanConnect;
        }

        /// <summary>
        /// Клонирует объект
        /// </summary>
        /// <param name="accessLevels">Уровни доступа других компонентов</param>
        /// <param name="context">Контекст, содержащий уровень доступа текущего пользователя, при изменении которого обновится <see cref="SecurityPermissions.AvailablePermissions"/></param>
        public ServerSecurityPermissions Clone([NotNull] ITelreRexAccessSettings accessLevels,
            [NotNull] UserSecurityPermissionsSettings context)
        {
            return new ServerSecurityPermissions(accessLevels, this, context);
        }
    }
}

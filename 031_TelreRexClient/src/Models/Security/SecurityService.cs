/*
 * Base for permission checks. A subclass supplies a SecurityModel through GetSettingsAsync, and
 * the permission properties answer from the entry for the logged-in user. The model is loaded on a
 * pool thread at construction, and again whenever a subclass calls ActualizeSettings. After each
 * load, and once after the first login, every command tag raises CanExecuteChanged so commands can
 * requery. Until the first load completes, SecurityModel is null.
 */
using TelreRex.Client.SDK;
using TelreRex.UICommon;
using System;
using System.Linq;
using JetBrains.Annotations;

namespace TelreRex.Client.Models.Security
{
    public abstract class SecurityService : ISecurityService, IDisposable
    {
        [NotNull]
        private IAuthenticationService AuthenticationService { get; }

        protected SecurityService(IAuthenticationService authenticationService)
        {
            AuthenticationService = authenticationService ?? throw new ArgumentNullException(nameof(authenticationService));

            // Hooked only while logged out; OnLoggedIn unhooks itself, so it reacts to the first
            // login only.
            if (!AuthenticationService.IsLoggedIn)
            {
                AuthenticationService.LoggedIn += OnLoggedIn;
            }
            ActualizeSettings();
        }
        private void OnLoggedIn(object sender, EventArgs e)
        {
            AuthenticationService.LoggedIn -= OnLoggedIn;
            RaiseCanExecuteChangedOnAllTags();
        }

        protected void ActualizeSettings()
        {
            async System.Threading.Tasks.Task ActualizeSettingsAsync()
            {
                var securityModel = await GetSettingsAsync().ConfigureAwait(false);
                SecurityModel = securityModel;
                RaiseCanExecuteChangedOnAllTags();
            }

            // Task.Run moves the load off the caller's thread; the task is handed to TaskWatcher
            // with a message for the failure case.
            TaskWatcher.Watch(System.Threading.Tasks.Task.Run(ActualizeSettingsAsync), "ActualizeSettingsAsync is failed!");
        }
        private static void RaiseCanExecuteChangedOnAllTags()
        {
            // The cast requires every entry in AllTags to be a SecurityCommandTag.
            foreach (var tag in SecurityCommandsTags.AllTags)
            {
                ((SecurityCommandTag) tag).RaiseCanExecuteChanged();
            }
        }

        public bool CanExportSnapshots => CurrentUser.ExportSnapshots;

        public bool CanExportVideo => CurrentUser.ExportVideo;

        public bool CanExportReport => CurrentUser.ExportReport;

        public bool CanEditProfile => CurrentUser.EditProfile;

        public bool CanLogin => CurrentUser.Login;

        public bool NeedWatermark => SecurityModel.CommonSecuritySettings.NeedWatermark;

        public bool BlockTabConnections => SecurityModel.CommonSecuritySettings.BlockTabConnections;

        /// <summary>
        /// Recomputed on each read, so every permission property looks the user up again with the
        /// current login.
        /// </summary>
        protected SecurityUser CurrentUser => FillUserSettings(SecurityModel);

        protected SecurityModel SecurityModel { get; set; }

        protected abstract System.Threading.Tasks.Task<SecurityModel> GetSettingsAsync();

        private SecurityUser FillUserSettings(SecurityModel model)
        {
            return FindOrCreateCurrentUser(model);
        }

        private SecurityUser FindOrCreateCurrentUser(SecurityModel model)
        {
            if (!AuthenticationService.IsLoggedIn)
            {
                // When not logged in, all permissions are denied and the model is not consulted.
                return SecurityUser.CreateNonePermissions("unknown"); // unknown user
            }

            var userName = AuthenticationService.LoginName;

            var user = model.SecurityUsers.FirstOrDefault(user => userName == user.Name);
            // Names are matched exactly, and the first match wins; a logged-in user missing from
            // the list gets all permissions, so login "op" against a list holding only "admin"
            // gets full rights.
            return user ?? SecurityUser.CreateAllPermissions(userName);
        }

        public virtual void Dispose()
        {
            // Removing a handler that was never added has no effect, so this works whether or not
            // the login already happened.
            AuthenticationService.LoggedIn -= OnLoggedIn;
        }
    }
}

/*
 * Supplies security settings from the system settings storage under the LocalSecurity section.
 * Whenever the storage reports an outside change, it reloads them through the base
 * ActualizeSettings.
 */
using System;
using Catel;
using JetBrains.Annotations;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models.Security
{
    public class LocalSecurityService : SecurityService
    {
        private const string SectionName = "LocalSecurity";

        [NotNull]
        private ISystemSettingsStorage SettingsStorage { get; }

        public LocalSecurityService(
            [NotNull] ISystemSettingsStorage settingsStorage,
            [NotNull] IAuthenticationService authenticationService) : base(authenticationService)
        {
            SettingsStorage = settingsStorage ?? throw new ArgumentNullException(nameof(settingsStorage));
            SettingsStorage.SettingsChangedFromOutside += OnSettingsChangedFromOutside;
        }
        private void OnSettingsChangedFromOutside(object sender, EventArgs e)
        {
            ActualizeSettings();
        }

        protected override System.Threading.Tasks.Task<SecurityModel> GetSettingsAsync()
        {
            try
            {
                // First read falls back to SecurityModel.Default; any exception from it is
                // swallowed and a second read is tried.
                var settings = SettingsStorage.Deserialize(SectionName, SecurityModel.Default);
                return System.Threading.Tasks.Task.FromResult(settings);
            }
            catch
            {
                // ignored
            }
            // The second read falls back to an empty SecurityModel. The reads are synchronous, so
            // an exception here leaves the method directly rather than through the task.
            var model = SettingsStorage.Deserialize(SectionName, () => new SecurityModel());
            return System.Threading.Tasks.Task.FromResult(model);
        }

        public override void Dispose()
        {
            // Unhooked before the base cleanup so no outside change triggers a reload during
            // disposal.
            SettingsStorage.SettingsChangedFromOutside -= OnSettingsChangedFromOutside;
            base.Dispose();
        }
    }
}

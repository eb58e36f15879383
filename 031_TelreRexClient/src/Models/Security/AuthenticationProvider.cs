/*
 * Decides, from a command's Tag, whether a Catel command may run, reading the permission flags of
 * the injected ISecurityService on every call instead of caching them. Settings and
 * workspace-editing commands pass when the caller signals edit mode, and otherwise depend on the
 * profile-edit flag. Export, relogin and shutdown commands each follow a single flag, and commands
 * with any other tag pass. Element-level access checks always pass.
 */
using System.Windows;
using Catel.MVVM;
using TelreRex.Client.ViewModels;

namespace TelreRex.Client.Models.Security;

public class AuthenticationProvider : IAuthenticationProvider
{
    private ISecurityService SecurityService { get; }

    public AuthenticationProvider(ISecurityService securityService)
    {
        SecurityService = securityService ?? throw new ArgumentNullException(nameof(securityService));
    }

    public bool CanCommandBeExecuted(ICatelCommand command, object commandParameter)
    {
        var tag = command.Tag;
        if (tag == SecurityCommandsTags.AppSettingsCommandTag)
        {
            // The parameter counts only when it is a bool or an IWidgetViewModel; null or any
            // other value leaves it false, so CanEditProfile decides. Example: a widget already in
            // edit mode gives true even when CanEditProfile is false.
            var commandParam = false;
            if (commandParameter is bool b)
            {
                commandParam = b;
            }
            else if (commandParameter is IWidgetViewModel widgetViewModel)
            {
                commandParam = widgetViewModel.IsInEditMode;
            }

            return commandParam || SecurityService.CanEditProfile;
        }

        if (tag == SecurityCommandsTags.EditWorkspaceCommandTag)
        {
            // Same rule as the settings tag: a true bool or a widget in edit mode wins, otherwise
            // CanEditProfile decides.
            var commandParam = false;
            if (commandParameter is bool b)
            {
                commandParam = b;
            }
            else if (commandParameter is IWidgetViewModel widgetViewModel)
            {
                commandParam = widgetViewModel.IsInEditMode;
            }

            return commandParam || SecurityService.CanEditProfile;
        }

        if (tag == SecurityCommandsTags.ExportVideoCommandTag)
        {
            return SecurityService.CanExportVideo;
        }

        if (tag == SecurityCommandsTags.ExportReportCommandTag)
        {
            return SecurityService.CanExportReport;
        }

        if (tag == SecurityCommandsTags.ExportSnapshotCommandTag)
        {
            return SecurityService.CanExportSnapshots;
        }

        if (tag == SecurityCommandsTags.ReloginCommandTag)
        {
            return SecurityService.CanLogin;
        }

        // Shutdown is gated by the same CanLogin flag as relogin.
        if (tag == SecurityCommandsTags.ShutdownCommandTag)
        {
            return SecurityService.CanLogin;
        }

        // Tags not matched above are not restricted.
        return true;
    }

    /// <summary>
    /// Returns true for every element and tag, so this provider hides no UI element.
    /// </summary>
    public bool HasAccessToUIElement(FrameworkElement element, object tag, object authenticationTag)
    {
        return true;
    }
}

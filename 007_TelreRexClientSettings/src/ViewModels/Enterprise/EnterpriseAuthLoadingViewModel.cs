using Catel.MVVM;

namespace TelreRex.ClientSettings.ViewModels.Enterprise;

/// <summary>
/// Shown while the enterprise sign-in or the session start runs.
/// </summary>
internal class EnterpriseAuthLoadingViewModel : ViewModelBase
{
}

using Catel.MVVM;
using TelreRex.Client.SDK;

namespace TelreRex.Reports.ViewModels.Base
{
    /// <summary>
    /// Base of the report view models that collect channels: the channel tree's add command and
    /// drops call AddChannel, which each report checks with CanAddChannel. The link service and the
    /// analytics module name what the report reads from the analytics servers.
    /// </summary>
    public abstract class BaseReportViewModel : ViewModelBase
    {
        protected BaseReportViewModel(IAnalyticsLinkService linkService, AnalyticsModule module)
        {
            LinkService = linkService ?? throw new ArgumentNullException(nameof(linkService));
            Module = module ?? throw new ArgumentNullException(nameof(module));
        }

        protected IAnalyticsLinkService LinkService { get; }

        protected AnalyticsModule Module { get; }

        protected abstract bool CanAddChannel(IServerChannel channel);

        protected abstract void AddChannel(IServerChannel channel);
    }
}

using WixToolset.Mba.Core;

namespace TelreRex.Analytics.SetupBootstrap.Models
{
    /// <summary>
    /// A package as the overview lists it: its name and what the plan will do to it.
    /// </summary>
    public class Package
    {
        public Package(string displayName, RequestState requestedState)
        {
            DisplayName = displayName;
            RequestedState = requestedState;
        }

        public string DisplayName { get; }

        public RequestState RequestedState { get; }
    }
}

/*
 * Stores the server's "adapters" value as a raw int, notifying Adapters on change, and exposes it
 * cast to NetworkAdaptersRestriction.
 */
namespace TelreRex
{
    public class TelreRexNetDeny : NotifyObject
    {
        private int _adapters;

        [ServerSetting("adapters")]
        private int AdaptersInternal
        {
            get => _adapters;
            set => SetProperty(ref _adapters, value, nameof(Adapters));
        }

        public NetworkAdaptersRestriction Adapters => (NetworkAdaptersRestriction)AdaptersInternal;
    }
}

/*
 * Search settings for log events: adds to the base settings a server list sorted by host and a
 * command for checking a server. Checking a server unchecks it again if it is not connected, then
 * recomputes the valid calendar dates from the checked servers' markers. The calendar's valid
 * interval is the date range the input provider reports for those servers.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Data;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.Helpers;
using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.ViewModels
{
    [ValidateModel(typeof(LogEventsSearchViewModelValidator))]
    public class LogSearchSettingsViewModel : SearchSettingsViewModel
    {
        public LogSearchSettingsViewModel(IEventsSearchInputDataProvider inputDataProvider)
            : base(inputDataProvider)
        {
            ServersView = (ListCollectionView)CollectionViewSource.GetDefaultView(Servers);
            // A ListCollectionView sorts through the non-generic IComparer, which is why
            // ServerComparer implements both interfaces.
            ServersView.CustomSort = new ServerComparer();
            CheckServerCommand = new Command<ServerForSearching>(CheckServer);
            // Validation runs immediately instead of waiting for the first save; it is set again
            // in InitializeAsync.
            DeferValidationUntilFirstSaveCall = false;
        }

        [ViewModelToModel(nameof(InputDataProvider), nameof(Servers))]
        public ServerEventsSourcesCollection Servers
        {
            get => GetValue<ServerEventsSourcesCollection>(ServersProperty);
        }

        /// <summary>
        /// Orders servers by the host of their marker, delegating the comparison and any null hosts
        /// to HostComparer; a null server yields a null host.
        /// </summary>
        private class ServerComparer: IComparer<ServerForSearching>, IComparer
        {
            private readonly HostComparer _hcm = new HostComparer();

            #region Implementation of IComparer<in ServerForSearching>

            public int Compare(ServerForSearching s1, ServerForSearching s2)
            {
                return _hcm.Compare(s1?.Marker.Host, s2?.Marker.Host);
            }

            /// <summary>
            /// The casts throw InvalidCastException if the view ever contains an item that is not a
            /// ServerForSearching.
            /// </summary>
            public int Compare(object x, object y)
            {
                return Compare((ServerForSearching)x, (ServerForSearching)y);
            }

            #endregion
        }

        public Command<ServerForSearching>CheckServerCommand { get; }

        public ListCollectionView ServersView { get; }

        public static readonly PropertyData ServersProperty = RegisterProperty<LogSearchSettingsViewModel, ServerEventsSourcesCollection>(
            x => x.Servers);

        #region Overrides of SearchSettingsViewModel

        protected override Task InitializeAsync()
        {
            DeferValidationUntilFirstSaveCall = false;
            return base.InitializeAsync();
        }

        /// <summary>
        /// Only checked servers count; their markers decide the date range passed to FilterDates.
        /// </summary>
        protected override void UpdateValidDates()
        {
            var checkedServers = Servers.Where(x => x.IsChecked).Select(x => x.Marker).ToList();
            FilterDates(checkedServers);
        }

        #endregion

        /// <summary>
        /// The server is looked up by marker in Servers, so an item that is not in the collection
        /// is skipped; a found item stays checked only if it is also connected. Dates are
        /// recomputed either way.
        /// </summary>
        private void CheckServer(ServerForSearching server)
        {
            var lso = Servers.FirstOrDefault(s => s.Marker == server.Marker);
            
            if(lso != null)
                lso.IsChecked = lso.IsConnected && lso.IsChecked;

            UpdateValidDates();
        }

        /// <summary>
        /// Makes the calendar's valid interval the archive range last computed by FilterDates, or
        /// the whole range before any servers are checked.
        /// </summary>
        protected override CalendarDateRange ActualDates => VideoArchiveDates;
    }
}

/*
 * Checks the camera network adapter settings, then asks the server whether the addresses
 * configured as IP2 and IP3 are still free. The static checks in NetworkInterfacesSettingsChecker
 * run first, and only if they pass is the server version checked and any request sent. Each
 * address becomes a Request that is handed to the base class through SendRequestAsync. The
 * overrides here validate each ScanFreeIpResult, match it to the pending Request whose Ip equals
 * both its first and last address, and turn it into the single free address it reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Messaging;

namespace TelreRex
{
    class CamerasNetworkInterfacesChecker : PollBasedRequestResponseInteractionBase<
        CamerasNetworkInterfacesChecker.Request,
        ScanFreeIpResult,
        IPAddress>,
        ICamerasNetworkInterfacesChecker
    {
        protected override ISerializableCommand GetResultCommand { get; } = new GetJsonCommand("PingResult");

        public CamerasNetworkInterfacesChecker(TelreRexServer server)
            : base(server, TimeSpan.FromSeconds(1))
        {
        }

        public async Task<bool> CheckNetworkInterfacesAsync(INetworkInterfaceErrorsReporter reporter, System.Threading.CancellationToken cancellationToken)
        {
            var settings = _server.GetNetworkSettings();
            // A settings failure returns false before the version check, so invalid settings are
            // reported even on a server version that would throw NotSupportedException below.
            if (!NetworkInterfacesSettingsChecker.AreCamerasAdaptersSettingsCorrect(
                    settings.PrimaryAdapter,
                    settings.CamerasFirstAdapter,
                    settings.CamerasSecondAdapter,
                    settings.ClientsSecondAdapter,
                    reporter))
            {
                return false;
            }
            
            if(!TelreRexServerFeatures.IsDiscoveredOnvifCamerasSupported(_server.Version))
                throw new NotSupportedException();

            // An empty or unparseable IP2 or IP3 yields null, and that interface is skipped
            // without any report because the onError callbacks do nothing.
            IPAddress? ip2 = ParseOrNull(_server.Settings.IP2, () => { });
            IPAddress? ip3 = ParseOrNull(_server.Settings.IP3, () => { });
            var result = true;
            
            // The bool & operator does not short-circuit, so the IP3 check still runs after IP2
            // turns out busy and both busy interfaces get reported; the two checks run one after
            // another, not concurrently.
            if (ip2 != null)
                result &= await CheckIsAddressBusyAsync(ip2, 0, reporter, cancellationToken);

            if(ip3 != null)
                result &= await CheckIsAddressBusyAsync(ip3, 1, reporter, cancellationToken);

            return result;
        }

        private async Task<bool> CheckIsAddressBusyAsync(IPAddress ip, int index, INetworkInterfaceErrorsReporter reporter, CancellationToken cancellationToken)
        {
            var message = new CheckNetworkInterfaceCommand(index);
            var request = new Request
            {
                Ip = ip,
                TaskCompletionSource = new TaskCompletionSource<IPAddress>()
            };
            
            var resultAddress = await SendRequestAsync(request, message, cancellationToken);
            // The request covers a one-address range, so the answer is either that address or
            // null; null or any other address counts as busy and is reported with the interface
            // index, 0 for IP2 and 1 for IP3.
            if (resultAddress == null || !resultAddress.Equals(ip))
            {
                reporter.AddressIsBusy(index);
                return false;
            }

            return true;
        }
        
        static IPAddress? ParseOrNull(string s, Action onError)
        {
            if (string.IsNullOrEmpty(s))
                return null;

            if (IPAddress.TryParse(s, out var result))
                return result;

            onError();
            return null;
        }

        protected override bool IsResponseValid(ScanFreeIpResult response)
        {
            return !response.IsInvalid;
        }

        protected override Request? FindRequestFor(ScanFreeIpResult response, IReadOnlyList<Request> requests)
        {
            // A response matches only when its first and last address both equal the requested Ip,
            // i.e. a single-address range.
            return requests.FirstOrDefault(request =>
                request.Ip.Equals(response.FirstIPAddress) &&
                request.Ip.Equals(response.LastIPAddress));
        }

        protected override IPAddress CreateResult(ScanFreeIpResult response)
        {
            // FirstOrDefault gives null for an empty list, which CheckIsAddressBusyAsync treats as
            // busy.
            return response.FreeAddresses.FirstOrDefault();
        }

        internal class Request : IRequest
        {
            public IPAddress Ip { get; set; } = null!;
            public TaskCompletionSource<IPAddress> TaskCompletionSource { get; set; } = null!;
            public CancellationTokenRegistration CancellationTokenRegistration { get; set; }
        }
    }
}

/*
 * Asks the server which addresses in an IP range are free and returns them through a task.
 * ScanToFreeAddressesAsync builds a ScanFreeIpCommand and a matching Request and hands both to the
 * base class's SendRequestAsync. FindRequestFor links each valid ScanFreeIpResult back to the
 * pending Request with the same first address, last address and prefix length. CreateResult passes
 * the response's FreeAddresses list on unchanged.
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
    class FreeIpAddressesScanner : PollBasedRequestResponseInteractionBase<
        FreeIpAddressesScanner.Request,
        ScanFreeIpResult,
        IReadOnlyList<IPAddress>>,
        IFreeIpAddressesScanner
    {
        protected override ISerializableCommand GetResultCommand { get; } = new GetJsonCommand("PingResult");

        readonly object _syncRoot = new object();
        readonly List<Request> _requests = new List<Request>();

        
        public FreeIpAddressesScanner(TelreRexServer server)
            : base(server, TimeSpan.FromSeconds(1))
        {
        }
        
        /// <summary>
        /// The method is not async, so on an unsupported server version the NotSupportedException
        /// reaches the caller directly instead of through the returned task.
        /// </summary>
        public Task<IReadOnlyList<IPAddress>> ScanToFreeAddressesAsync(IPAddress firstIp, IPAddress lastIp, int prefixLength, CancellationToken cancellationToken)
        {
            if(!TelreRexServerFeatures.IsDiscoveredOnvifCamerasSupported(_server.Version))
                throw new NotSupportedException();

            var message = new ScanFreeIpCommand(firstIp, lastIp, prefixLength);

            // The request stores the same range and prefix length as the command, because
            // FindRequestFor relies on these three values to recognise the answer.
            var request = new Request
            {
                FirstIp = firstIp, 
                LastIp = lastIp,
                PrefixLength = prefixLength,
                TaskCompletionSource = new TaskCompletionSource<IReadOnlyList<IPAddress>>()
            };
            
            return SendRequestAsync(request, message, cancellationToken);
        }

        protected override bool IsResponseValid(ScanFreeIpResult response)
        {
            return !response.IsInvalid;
        }

        protected override Request? FindRequestFor(ScanFreeIpResult response, IReadOnlyList<Request> requests)
        {
            // FirstOrDefault takes the first match, so a response cannot tell apart two pending
            // scans with an identical range and prefix length.
            return requests.FirstOrDefault(request =>
                request.FirstIp.Equals(response.FirstIPAddress) &&
                request.LastIp.Equals(response.LastIPAddress) &&
                request.PrefixLength == response.PrefixLength);
        }

        protected override IReadOnlyList<IPAddress> CreateResult(ScanFreeIpResult response)
        {
            return response.FreeAddresses;
        }

        internal class Request : IRequest
        {
            public IPAddress FirstIp { get; set; } = null!;
            public IPAddress LastIp { get; set; } = null!;
            public int PrefixLength { get; set; }
            public TaskCompletionSource<IReadOnlyList<IPAddress>> TaskCompletionSource { get; set; } = null!;
            public CancellationTokenRegistration CancellationTokenRegistration { get; set; }
        }
    }
}

/*
 * Validates the static IP settings of four network adapters and reports each problem through the
 * reporter, returning false at the first stage that fails. AreAllAdaptersSettingsCorrect checks in
 * order: that each adapter's address and mask parse, that the second camera adapter is not enabled
 * without the first, that the two camera adapters differ in address and agree in mask, and that
 * adapters falling into the same network share a mask. AreCamerasAdaptersSettingsCorrect runs all
 * of that and then also requires at least one camera adapter to be installed and enabled. The
 * network comparison masks every address with the shortest mask found, so adapters are grouped as
 * if they were on the widest configured network.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Net;
using System.Numerics;

namespace TelreRex
{
    public static class NetworkInterfacesSettingsChecker
    {
        public static bool AreAllAdaptersSettingsCorrect(
            NetworkAdapterSettings primaryAdapter,
            NetworkAdapterSettings camerasFirstAdapter,
            NetworkAdapterSettings camerasSecondAdapter,
            NetworkAdapterSettings clientSecondAdapter,
            ICamerasNetworkInterfaceSettingsErrorsReporter reporter)
        {
            // The primary adapter is checked whenever it has static settings, regardless of
            // IsInstalled or IsEnabled, unlike the other adapters below.
            if (!primaryAdapter.IsDHCPEnabled)
            {
                if (!CheckIPAndMask(primaryAdapter, reporter, out _, out _))
                    return false;
            }

            if (clientSecondAdapter.IsInstalled && clientSecondAdapter.IsEnabled && !clientSecondAdapter.IsDHCPEnabled)
            {
                if (!CheckIPAndMask(clientSecondAdapter, reporter, out _, out _))
                    return false;
            }

            var camerasFirstAdapterIsConfigured = camerasFirstAdapter.IsInstalled && camerasFirstAdapter.IsEnabled;
            var camerasSecondAdapterIsConfigured = camerasSecondAdapter.IsInstalled && camerasSecondAdapter.IsEnabled;
            // Only the case of enabling the second camera adapter alone is rejected here; having
            // both camera adapters off passes this method and is caught by
            // AreCamerasAdaptersSettingsCorrect.
            if (!camerasFirstAdapterIsConfigured && camerasSecondAdapterIsConfigured)
            {
                reporter.Adapter1ShouldBeEnabledToEnableAdapter2(camerasFirstAdapter.Id, camerasSecondAdapter.Id);
                return false;
            }

            IPAddress? camerasFirstAdapterIp = null, camerasSecondAdapterIp = null;
            IPAddress? camerasFirstAdapterMask = null, camerasSecondAdapterMask = null;

            if (camerasFirstAdapterIsConfigured && !camerasFirstAdapter.IsDHCPEnabled)
            {
                if (!CheckIPAndMask(camerasFirstAdapter, reporter, out camerasFirstAdapterIp, out camerasFirstAdapterMask))
                    return false;
            }

            if (camerasSecondAdapterIsConfigured && !camerasSecondAdapter.IsDHCPEnabled)
            {
                if (!CheckIPAndMask(camerasSecondAdapter, reporter, out camerasSecondAdapterIp, out camerasSecondAdapterMask))
                    return false;
            }

            // Both addresses are non-null only when both camera adapters are configured with
            // static settings and passed CheckIPAndMask, which also guarantees both masks parsed;
            // the null-forgiving operator on the first mask relies on this.
            if(camerasFirstAdapterIp != null &&
               camerasSecondAdapterIp != null && 
               !camerasFirstAdapter.IsDHCPEnabled &&
               !camerasSecondAdapter.IsDHCPEnabled)
            {
                if (camerasFirstAdapterIp.Equals(camerasSecondAdapterIp))
                {
                    reporter.BothAdaptersHaveTheSameAddress(camerasFirstAdapter.Id, camerasSecondAdapter.Id);
                    return false;
                }
                
                if (!camerasFirstAdapterMask!.Equals(camerasSecondAdapterMask))
                {
                    reporter.AdaptersHaveDifferentMask(camerasFirstAdapter.Id, camerasSecondAdapter.Id);
                    return false;
                }
            }

            // This filter ignores IsInstalled, so the mask of an uninstalled adapter can still
            // become the shortest mask, while CalcNetAddresses later drops uninstalled adapters
            // from the grouping.
            var enabledStaticSettingsAdapters = 
                new[] { primaryAdapter, camerasFirstAdapter, camerasSecondAdapter, clientSecondAdapter }
                    .Where(a => a.IsEnabled && !a.IsDHCPEnabled)
                    .ToArray();

            var shortestMask = FindShortestMask(enabledStaticSettingsAdapters);

            var netAddresses = CalcNetAddresses(enabledStaticSettingsAdapters, shortestMask);
            var groupsWithSameAddresses = netAddresses
                .GroupBy(item => item.NetAddress)
                .Where(g => g.Count() > 1)
                .ToArray();

            foreach (var sameAddressGroup in groupsWithSameAddresses)
            {
                var shouldBeMask = sameAddressGroup.First().Adapter.Mask;
                // Masks are compared as strings, not as parsed addresses.
                if (sameAddressGroup.Skip(1).Any(item => item.Adapter.Mask != shouldBeMask))
                {
                    reporter.MasksShouldBeTheSame(sameAddressGroup.Select(item => item.Adapter.Id).ToArray());
                    return false;
                }
            }

            return true;
        }
        
        public static bool AreCamerasAdaptersSettingsCorrect(
            NetworkAdapterSettings primaryAdapter,
            NetworkAdapterSettings camerasFirstAdapter,
            NetworkAdapterSettings camerasSecondAdapter,
            NetworkAdapterSettings clientSecondAdapter,
            ICamerasNetworkInterfaceSettingsErrorsReporter reporter)
        {
            if (!AreAllAdaptersSettingsCorrect(primaryAdapter, camerasFirstAdapter, camerasSecondAdapter, clientSecondAdapter, reporter)) 
                return false;

            var camerasFirstAdapterIsConfigured = camerasFirstAdapter.IsInstalled && camerasFirstAdapter.IsEnabled;
            var camerasSecondAdapterIsConfigured = camerasSecondAdapter.IsInstalled && camerasSecondAdapter.IsEnabled;

            // Reached only after all shared checks pass.
            if (!camerasFirstAdapterIsConfigured && !camerasSecondAdapterIsConfigured)
            {
                reporter.BothAdaptersAreDisabled(camerasFirstAdapter.Id, camerasSecondAdapter.Id);
                return false;
            }

            return true;
        }

        private class AdapterAndAddressPair
        {
            public NetworkAdapterSettings Adapter { get; }
            public IPAddress NetAddress { get; }
            
            public AdapterAndAddressPair(NetworkAdapterSettings adapter, IPAddress netAddress)
            {
                Adapter = adapter;
                NetAddress = netAddress;
            }
        }

        static IEnumerable<AdapterAndAddressPair> CalcNetAddresses(
            IEnumerable<NetworkAdapterSettings> adapters,
            IPAddress shortestMask)
        {
            // Adapters whose Ip does not parse are dropped here without a report.
            return adapters
                .Select(adapter => (adapter, ip: IPAddress.TryParse(adapter.Ip, out var address) ? address : null!))
                .Where(item => item.ip != null && item.adapter.IsInstalled)
                .Select(item => new AdapterAndAddressPair(item.adapter, CalcNetAddress(item.ip, shortestMask)));
        }

        private static IPAddress CalcNetAddress(IPAddress address, IPAddress shortestMask)
        {
            var byteArray = address.GetAddressBytes();
            // BitArray.And needs both arrays to have the same length, so the address and the mask
            // must be of the same family, 4 bytes each for IPv4. And modifies the first array in
            // place, and that array is copied back into bytes.
            var bitArray = new BitArray(byteArray).And(new BitArray(shortestMask.GetAddressBytes()));

            byte[] calcNetAddress = new byte[byteArray.Length];
            bitArray.CopyTo(calcNetAddress, 0);
            return new IPAddress(calcNetAddress);
        }

        static IPAddress FindShortestMask(IEnumerable<NetworkAdapterSettings> adapters)
        {
            return adapters
                .Select(a => IPAddress.TryParse(a.Mask, out var result) ? result : null!)
                .Where(mask => mask != null)
                .OrderBy(mask => new BitArray(mask.GetAddressBytes()).Cast<bool>().Count(item => item))
                .FirstOrDefault();
        }

        static bool CheckIPAndMask(NetworkAdapterSettings adapter, INetworkInterfaceSettingsErrorsReporter reporter, out IPAddress? ip, out IPAddress? mask)
        {
            var result = true;
            ip = null;
            mask = null;

            // For a DHCP adapter the method returns true with both outputs null.
            if (adapter.IsDHCPEnabled)
                return true;

            // The address and the mask are both checked before returning, so one adapter can
            // produce two reports, for example a missing address and a malformed mask.
            if (string.IsNullOrEmpty(adapter.Ip))
            {
                reporter.IPAddressNotSpecified(adapter.Id);
                result = false;
            }
            else if (!IPAddress.TryParse(adapter.Ip, out ip))
            {
                reporter.IpInvalidFormat(adapter.Id);
                result = false;
            }

            if (string.IsNullOrEmpty(adapter.Mask))
            {
                reporter.MaskNotSpecified(adapter.Id);
                result = false;
            }
            else if (!IPAddress.TryParse(adapter.Mask, out mask))
            {
                reporter.MaskInvalidFormat(adapter.Id);
                result = false;
            }

            return result;
        }
    }
}

/*
 * Looks for an IPv4 address on the local subnet that does not answer a ping. GetAddress picks a
 * local address by pinging each IPv4 address on the running adapters, preferring one that is not
 * loopback. SearchFreeAddress then works out that address's subnet and pings the candidates from
 * the top down, returning the first one with no reply. All pings run one after another, so
 * sweeping a large subnet can take a long time.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using JetBrains.Annotations;

namespace TelreRex.Discovery
{
    public class IPAddressLocator
    {
        [CanBeNull]
        public IPAddress SearchFreeAddress()
        {
            var ua = GetAddress();
            var ip = ua.Address;
            var subnetMask = ua.IPv4Mask;
            if (ip == null || Equals(ip, IPAddress.Loopback) || subnetMask == null)
                return null;
            
            // Ip адрес
            var ipadress = BitConverter.ToInt32(ip.GetAddressBytes(), 0);
            ipadress = IPAddress.HostToNetworkOrder(ipadress);

            // Маска
            var subnet = BitConverter.ToInt32(subnetMask.GetAddressBytes(), 0);
            // Both values become integers with the first octet in the high byte, so masks and
            // comparisons follow the dotted order.
            subnet = IPAddress.HostToNetworkOrder(subnet);

            // Обратная маска 
            var invertedsubnet = ~subnet;
            
            // Адрес сети
            var nw = ipadress & subnet;

            // Широковещательный адрес
            var brdcast = (nw | invertedsubnet) - 1;

            // В цикле перебираем все адреса, без сетевого и широковещательного

            for (var i = brdcast; i > nw + 1; i--)
            {
                if (ipadress == i)
                    continue;   // Пропускаем собственный адрес

                // Rebuilds the dotted form from the high byte down, e.g. 0xC0A801FE becomes
                // 192.168.1.254.
                var pingip = IPAddress.Parse($"{(byte)(i >> 24)}.{(byte)((i & 0x00FF0000) >> 16)}.{(byte)((i & 0x0000FF00) >> 8)}.{(byte)(i & 0x000000FF)}");

                try
                {
                    // An address that gives no reply to a single ping counts as free. An address
                    // whose ping throws is skipped, not returned.
                    if (!Ping(pingip, 1))
                        return pingip;
                }
                catch (Exception)
                {
                }
            }

            return null;
        }

        private static bool Ping(IPAddress address, int attempts)
        {
            using var pingSender = new System.Net.NetworkInformation.Ping(); 
            for (var i = 0; i < attempts; i++)
            {
                var reply = pingSender.Send(address);
                if (reply?.Status == IPStatus.Success)
                    return true;
            }
            return false;
        }

        private static UnicastIPAddressInformation[] GetAddresses() {
            var adapters = NetworkInterface.GetAllNetworkInterfaces();
            return adapters
                .Where(i => i.OperationalStatus == OperationalStatus.Up)
                .Select(i => i.GetIPProperties())
                .SelectMany(p => p.UnicastAddresses)
                .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork)
                .ToArray();
        }
        
        private static UnicastIPAddressInformation GetAddress() {
            var addresses = GetAddresses();
            if (addresses.Length == 0)
                throw new Exception("В системе не найдено ни одного работающего сетевого адаптера.");

            var okAddresses = new System.Collections.Generic.List<UnicastIPAddressInformation>();
            foreach (var addr in addresses)
            {
                var ip = addr.Address;
                try
                {
                    // Pings the adapter's own address to keep only adapters that answer; the first
                    // one left that is not loopback is used.
                    if (Ping(ip, 1))
                        okAddresses.Add(addr);
                }
                catch (Exception ex)
                {
                    throw new Exception($"Ошибка при выполнении ping({ip}) : {ex.Message}", ex);
                }
            }

            if (okAddresses.Count == 0)
                throw new Exception("В системе не найдено ни одного работающего сетевого адаптера.");
            
            return okAddresses.FirstOrDefault(a => !IPAddress.IsLoopback(a.Address)) ?? okAddresses.First();
        }
    }
}

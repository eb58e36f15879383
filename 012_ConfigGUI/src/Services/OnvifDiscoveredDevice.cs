/*
 * Holds read-only details of one discovered device, set once by the constructor, which turns null
 * or blank text in every field but the host into an empty string.
 */
namespace ConfigGUI.Services
{
    public sealed class OnvifDiscoveredDevice
    {
        public OnvifDiscoveredDevice(string host, string name, string hardware, string location, string serviceAddress, string types)
        {
            // Host skips normalizing, so it alone may still be null or whitespace.
            Host = host;
            Name = Normalize(name);
            Hardware = Normalize(hardware);
            Location = Normalize(location);
            ServiceAddress = Normalize(serviceAddress);
            Types = Normalize(types);
        }

        public string Host { get; }
        public string Name { get; }
        public string Hardware { get; }
        public string Location { get; }
        public string ServiceAddress { get; }
        public string Types { get; }

        private static string Normalize(string value) => string.IsNullOrWhiteSpace(value) ? string.Empty : value;
    }
}

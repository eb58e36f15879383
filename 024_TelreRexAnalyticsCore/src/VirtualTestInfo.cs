namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// Pairs a test's archive file name, which serves as its ID, with the descriptor read from that
    /// archive.
    /// </summary>
    public class VirtualTestInfo
    {
        public string Id { get; }

        public VirtualTestDescriptor Descriptor { get; }

        public VirtualTestInfo(string id, VirtualTestDescriptor descriptor)
        {
            Id = id;
            Descriptor = descriptor;
        }
    }
}

/*
 * Deserialized from a test archive's info.json: frame rate, description and sample path.
 */
namespace TelreRex.Analytics.Core
{
    public class VirtualTestDescriptor
    {
        public int FPS { get; set; }

        public string Description { get; set; }

        public string SamplePath { get; set; }
    }
}

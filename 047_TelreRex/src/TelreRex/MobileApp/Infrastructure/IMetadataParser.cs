namespace TelreRex.MobileApp.Infrastructure
{
    /// <summary>
    /// Reads the picture size from a stream's codec private data (its parameter sets).
    /// </summary>
    public interface IMetadataParser
    {
        void Initialize(byte[] codecPrivateData);

        (int, int) GetWidthAndHeight();
    }
}

using TelreRex.Archive;

namespace TelreRex
{
    /// <summary>
    /// The archive gained a file; its name tells what it records.
    /// </summary>
    internal class AddFileSignal : TextMessage
    {
        internal StorageItemRecord File { get; }

        public AddFileSignal(string text) : base(text)
        {
            File = Messaging.ManagedDescriptor.FromFilename(text);
        }
    }
}

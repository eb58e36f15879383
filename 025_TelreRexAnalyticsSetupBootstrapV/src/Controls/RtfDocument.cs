using System.IO;
using System.Windows;
using System.Windows.Documents;

namespace TelreRex.Analytics.SetupBootstrap.Controls
{
    /// <summary>
    /// A document read from RTF, such as the licence agreement that the welcome page shows.
    /// </summary>
    public class RtfDocument : FlowDocument
    {
        public RtfDocument(Stream stream)
        {
            new TextRange(ContentStart, ContentEnd).Load(stream, DataFormats.Rtf);
        }
    }
}

/*
 * Chooses a video cell's template by view model type: archive cells get the archive template, and
 * everything else gets the stub.
 */
using TelreRex.Client.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace TelreRex.Client.Controls
{
    public class VideoCellItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate StubDataTemplate { get; set; }

        public DataTemplate RealtimeDataTemplate { get; set; }
        
        public DataTemplate ArchiveDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Only ArchiveVideoCellViewModel selects ArchiveDataTemplate. Any other item,
            // including null, gets StubDataTemplate.
            return item is ArchiveVideoCellViewModel ? ArchiveDataTemplate : StubDataTemplate;
        }
    }
}

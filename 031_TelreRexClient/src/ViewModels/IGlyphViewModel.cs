/*
 * A glyph view model that updates from an untyped model and exposes a command that removes a
 * glyph.
 */
using Catel.MVVM;

namespace TelreRex.Client.ViewModels
{
    public interface IGlyphViewModel : IViewModel
    {
        Command<IGlyphViewModel> RemoveGlyphCommand { get; set; }

        void UpdateModel(object model);
    }
}

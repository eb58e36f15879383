using TelreRex.Client.Models;

namespace TelreRex.Client.ViewModels;

/// <summary>
/// The view model of an empty place in the layout (EmptyWidget): nothing to show or edit.
/// </summary>
public sealed class EmptyWidgetViewModel : WidgetViewModelBase<EmptyWidget>
{
    public EmptyWidgetViewModel(EmptyWidget widget) : base(widget)
    {
    }
}

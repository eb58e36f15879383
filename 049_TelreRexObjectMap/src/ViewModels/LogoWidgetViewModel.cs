/*
 * Wraps a logo widget for display and reports it as not editable.
 */
using TelreRex.Client.ViewModels;

namespace TelreRex.ObjectMap.ViewModels
{
	public class LogoWidgetViewModel : WidgetViewModelBase<LogoWidget>
	{
		public override bool CanEdit { get; } = false;
		public LogoWidgetViewModel(LogoWidget widget) : base(widget)
		{
			
		}
	}
}

// Stands in for Catel's Catel.Windows.IDataWindow: a window that shows a view model.
using Catel.MVVM.Views;

namespace Catel.Windows;

public interface IDataWindow : IView
{
}

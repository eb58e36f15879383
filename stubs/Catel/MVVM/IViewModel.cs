// Stands in for Catel's Catel.MVVM.IViewModel: the life cycle that views and owners drive.
using System.ComponentModel;
using System.Threading.Tasks;

namespace Catel.MVVM;

public interface IViewModel : INotifyPropertyChanged
{
    event AsyncEventHandler<ViewModelClosedEventArgs> ClosedAsync;

    string Title { get; }

    int UniqueIdentifier { get; }

    bool IsInitialized { get; }

    bool IsClosed { get; }

    Task InitializeViewModelAsync();

    Task<bool> CancelViewModelAsync();

    Task CloseViewModelAsync(bool? result);
}

// Stands in for Catel's Catel.MVVM.ViewModelExtensions.
using System.Threading.Tasks;

namespace Catel.MVVM;

public static class ViewModelExtensions
{
    public static async Task CancelAndCloseViewModelAsync(this IViewModel viewModel)
    {
        await viewModel.CancelViewModelAsync();
        await viewModel.CloseViewModelAsync(false);
    }
}

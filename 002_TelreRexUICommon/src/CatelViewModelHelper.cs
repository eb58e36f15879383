/*
 * Closes a view model without awaiting, handing the cancel-and-close task to TaskWatcher with a
 * failure message; null does nothing.
 */
using Catel.MVVM;
using System.Windows;

namespace TelreRex.UICommon
{
    public static class CatelViewModelHelper
    {
        public static void Destroy(this IViewModel viewModel)
        {
            if (viewModel == null) return;
            TaskWatcher.Watch(viewModel.CancelAndCloseViewModelAsync(), "Closing view model failed!");
        }
    }
}

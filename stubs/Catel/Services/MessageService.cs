// Stands in for Catel's Catel.Services.MessageService: a message box on the UI thread.
using System;
using System.Threading.Tasks;
using System.Windows;

namespace Catel.Services;

public class MessageService : IMessageService
{
    private readonly IDispatcherService _dispatcherService;

    public MessageService(IDispatcherService dispatcherService) => _dispatcherService = dispatcherService;

    public Task ShowErrorAsync(Exception exception) => ShowErrorAsync(exception.Message, "Error");

    public Task ShowErrorAsync(string message, string caption = "")
    {
        var shown = new TaskCompletionSource();
        _dispatcherService.BeginInvoke(() =>
        {
            MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
            shown.SetResult();
        });
        return shown.Task;
    }
}

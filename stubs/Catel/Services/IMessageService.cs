// Stands in for Catel's Catel.Services.IMessageService: error messages shown to the user.
using System;
using System.Threading.Tasks;

namespace Catel.Services;

public interface IMessageService
{
    Task ShowErrorAsync(Exception exception);

    Task ShowErrorAsync(string message, string caption = "");
}

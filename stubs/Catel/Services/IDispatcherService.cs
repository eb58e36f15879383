// Stands in for Catel's Catel.Services.IDispatcherService: runs work on the application's UI thread.
using System;

namespace Catel.Services;

public interface IDispatcherService
{
    void Invoke(Action action, bool onlyInvokeWhenNoAccess = true);

    void BeginInvoke(Action action, bool onlyBeginInvokeWhenNoAccess = true);
}

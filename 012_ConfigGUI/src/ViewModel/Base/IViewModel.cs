/*
 * Disposable view model that raises events when its model and its view are initialized.
 */
using System;

namespace ConfigGUI.ViewModel.Base;

public interface IViewModel : IDisposable
{
    event EventHandler ModelInitalized;
    event EventHandler ViewInitalized;
}

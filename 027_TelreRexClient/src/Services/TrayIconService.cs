using System.Drawing;
using System.Windows.Input;
using Catel.MVVM;
using TelreRex.Client.ViewModels;
using Forms = System.Windows.Forms;

namespace TelreRex.Client.Services;

/// <summary>
/// The client's icon in the notification area, over the TrayViewModel: a double click shows the
/// windows; its menu opens or closes the surveillance window of each monitor, shows or hides all,
/// saves the monitors' session, opens the settings and the about window, signs in again and exits.
/// </summary>
public sealed class TrayIconService : IDisposable
{
    private readonly Forms.NotifyIcon _notifyIcon;
    private readonly Forms.ToolStripMenuItem _screensItem = new("Screens");

    public TrayIconService(IViewModelFactory viewModelFactory)
    {
        ViewModel = viewModelFactory.CreateViewModel<TrayViewModel>(null);

        var menu = new Forms.ContextMenuStrip();
        menu.Items.Add(_screensItem);
        menu.Items.Add(CreateItem("Show windows", ViewModel.ShowSurveillanceWindowCommand));
        menu.Items.Add(CreateItem("Hide windows", ViewModel.HideAllSurveillanceWindowsCommand));
        menu.Items.Add(CreateItem("Save monitors session", ViewModel.SaveMonitorSessionCommand));
        menu.Items.Add(CreateItem("Settings", ViewModel.OpenSettingsCommand));
        menu.Items.Add(CreateItem("About", ViewModel.AboutApplicationOpenCommand));
        menu.Items.Add(CreateItem("Relogin", ViewModel.ExecuteRelogin));
        menu.Items.Add(CreateItem("Exit", ViewModel.ExitApplicationCommand));
        menu.Opening += (_, _) => UpdateItems(menu);

        _notifyIcon = new Forms.NotifyIcon
        {
            Icon = Icon.ExtractAssociatedIcon(Environment.ProcessPath!) ?? SystemIcons.Application,
            Text = "TelreRex",
            ContextMenuStrip = menu,
        };
        _notifyIcon.DoubleClick += (_, _) => Execute(ViewModel.IconDoubleClickCommand);
    }

    public TrayViewModel ViewModel { get; }

    public void Show() => _notifyIcon.Visible = true;

    public void Dispose()
    {
        _notifyIcon.Visible = false;
        _notifyIcon.Dispose();
    }

    private void UpdateItems(Forms.ContextMenuStrip menu)
    {
        foreach (Forms.ToolStripItem item in menu.Items)
        {
            if (item.Tag is ICommand command)
            {
                item.Enabled = command.CanExecute(null);
            }
        }

        _screensItem.DropDownItems.Clear();
        foreach (var screen in ViewModel.Screens)
        {
            var screenItem = new Forms.ToolStripMenuItem(screen.ID) { Checked = screen.IsChecked, CheckOnClick = true };
            screenItem.Click += (_, _) =>
            {
                screen.IsChecked = screenItem.Checked;
                ((ICommand)ViewModel.ScreenToggledCommand).Execute(screen);
            };
            _screensItem.DropDownItems.Add(screenItem);
        }
    }

    private static Forms.ToolStripMenuItem CreateItem(string text, ICommand command)
    {
        var item = new Forms.ToolStripMenuItem(text) { Tag = command };
        item.Click += (_, _) => Execute(command);
        return item;
    }

    private static void Execute(ICommand command)
    {
        if (command.CanExecute(null))
        {
            command.Execute(null);
        }
    }
}

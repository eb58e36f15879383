/*
 * Loads system information once, when the view model initializes, and offers two commands: one
 * copies that information to the clipboard as text, and one opens the logs directory through the
 * shell. Info stays null until SystemInfoProvider.GetAsync completes, and both the copy command's
 * can-execute check and the copy method test for that.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.Models;
using TelreRex.Client.ViewModels.Settings;

namespace TelreRex.Client.ViewModels;

public class SystemInfoViewModel: ViewModelBase
{
  public static readonly PropertyData InfoProperty =
    RegisterProperty<SystemInfoViewModel, SystemInfo>(x => x.Info);

  public SystemInfo Info
  {
    get => GetValue<SystemInfo>(InfoProperty);
    set => SetValue(InfoProperty, value);
  }

  private AppInformation AppInformation { get; }
  private ISystemInfoProvider SystemInfoProvider { get; }

  public SystemInfoViewModel(
    AppInformation appInformation,
    ISystemInfoProvider systemInfoProvider)
  {
    AppInformation      = appInformation ?? throw new ArgumentNullException(nameof(appInformation));
    SystemInfoProvider = systemInfoProvider ?? throw new ArgumentNullException(nameof(systemInfoProvider));

    CopyToBufferCommand = new Command(CopyToBuffer, CanExecuteCopyCommand);
    OpenLogFolderCommand = new Command(OpenLogFolder);
  }

  private void OpenLogFolder()
  {
    // UseShellExecute lets the shell open the directory path, usually in a file browser, instead
    // of trying to start it as an executable.
    Process.Start(new ProcessStartInfo
    {
      FileName = AppInformation.LogsSettingsDirectory,
      UseShellExecute = true
    });
  }

  public Command CopyToBufferCommand { get; }
  public Command OpenLogFolderCommand { get; }

  private bool CanExecuteCopyCommand() => Info != null;

  private void CopyToBuffer()
  {
    if (Info != null)
      Clipboard.SetText(Info.GetAllText());
  }

  protected override async Task InitializeAsync()
  {
    // ConfigureAwait(true) resumes on the captured context, so Info is assigned there before the
    // base initialization runs.
    var si = await SystemInfoProvider.GetAsync()
                                     .ConfigureAwait(true);

    Info = si;

    await base.InitializeAsync();
  }
}

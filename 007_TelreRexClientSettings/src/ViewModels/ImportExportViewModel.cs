/*
 * Manages named settings profiles, stored as files in the user settings directory, and exposes the
 * security settings users as child view models. Each command hands an async handler to
 * TaskWatcher. Each handler asks the user through Metro dialogs, copies or deletes profile files,
 * and then rebuilds AvailableProfiles from disk, keeping the selection if that profile still
 * exists. Importing locks the target file through SincFile around the copy and asks before
 * replacing an existing profile. Copying within the directory does not overwrite, and saving
 * exports a profile to a file the user picks.
 */
#nullable enable

using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Catel.Data;
using Catel.Services;
using Catel.MVVM;
using Catel.IoC;

using MahApps.Metro.Controls.Dialogs;

using TelreRex.UICommon;
using TelreRex.Client;
using TelreRex.Client.Models;
using static TelreRex.Client.Localization.Global;
using TelreRex.ClientSettings.Services;
using TelreRex.ClientSettings.Views;
using TelreRex.Client.SDK;
using TelreRex.ClientCore.Helpers;

namespace TelreRex.ClientSettings.ViewModels;
internal class ImportExportViewModel:ViewModelBase
{
    public static readonly PropertyData ModelProperty = RegisterProperty<ImportExportViewModel, SecurityModel>(x => x.Model);
    public static readonly PropertyData SelectedProfileProperty = RegisterProperty<ImportExportViewModel, string>(x => x.SelectedProfile);

    /// <summary>
    /// One coordinator serves all dialogs; the view model passed to each call selects the window
    /// that hosts the dialog.
    /// </summary>
    private static IDialogCoordinator Coordinator { get; } = DialogCoordinator.Instance;

    [Model(SupportIEditableObject = false)]
    public SecurityModel Model
    {
        get => GetValue<SecurityModel>(ModelProperty);
        private set => SetValue(ModelProperty, value);
    }

    /// <summary>
    /// Built from Model.SecurityUsers, with CreateUserViewModel and DeleteUserViewModel as the
    /// create and remove callbacks.
    /// </summary>
    public ObservableViewModelCollection<SecurityUserViewModel, SecurityUser> Users { get; }

    private IViewModelFactory ViewModelFactory { get; }

    public Command RemoveProfileCommand { get; }

    public Command CopyProfileCommand { get; }

    public Command<string> SaveProfileCommand { get; }

    public Command LoadProfileCommand { get; }

    public string CurrentDirectory { get; }

    public string SelectedProfile
    {
        get => GetValue<string>(SelectedProfileProperty);
        set => SetValue(SelectedProfileProperty, value);
    }

    public ObservableCollection<string> AvailableProfiles { get; }

    public ImportExportViewModel(
        ISecuritySettingsProvider securitySettingsProvider, 
        IViewModelFactory viewModelFactory)
    {
        ArgumentNullException.ThrowIfNull(securitySettingsProvider);
        ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));

        Model = securitySettingsProvider.Settings;

        Users = new ObservableViewModelCollection<SecurityUserViewModel, SecurityUser>(
                Model.SecurityUsers,
                CreateUserViewModel,
                DeleteUserViewModel);

        // Each command is synchronous: it starts the async handler and passes the task to
        // TaskWatcher with a failure message. Remove and Copy need a selected profile, while Load
        // and Save are always enabled.
        RemoveProfileCommand  = new Command(() => TaskWatcher.Watch(RemoveProfileAsync(), "Remove profile failed!"), CanRemoveProfile);
        SaveProfileCommand    = new Command<string>(x => TaskWatcher.Watch(SaveProfileAsync(x), "Save profile failed!"), CanSaveProfile);
        CopyProfileCommand    = new Command(() => TaskWatcher.Watch(CopyProfileAsync(), "Copy profile failed!"), CanCopyProfile);
        LoadProfileCommand    = new Command(() => TaskWatcher.Watch(LoadProfileAsync(), "Load profile failed!"), CanLoadProfile);

        // Profile names map to files in this directory, named as the profile name plus
        // UserSettingsStorage.Extension.
        CurrentDirectory = new AppInformation().UserSettingsDirectory;

        AvailableProfiles = [.. UserSettingsStorage.FindAvailableProfiles(CurrentDirectory)];
    }

    /// <summary>
    /// Refills the list in place so bindings stay attached, then restores the earlier selection if
    /// it still exists. Example: with 'B' selected and the disk now holding 'A' and 'C', the
    /// selection falls back to 'A'. With no profiles it becomes null.
    /// </summary>
    private void UpdateAvailableProfiles(string currentDirectory)
    {
        var selected = SelectedProfile;

        AvailableProfiles.Clear();

        foreach (var profile in UserSettingsStorage.FindAvailableProfiles(currentDirectory))
        {
            AvailableProfiles.Add(profile);
        }

        SelectedProfile = AvailableProfiles.FirstOrDefault(x => x == selected) ?? 
                          AvailableProfiles.FirstOrDefault();
    }

    private async Task LoadProfileAsync()
    {
        // The finally block unlocks destPath only once this method has locked it.
        var destPath = string.Empty;
        var locked = false;
        var replace = false;

        try
        {
            // ConfigureAwait(true) resumes on the UI thread, which the later dialogs and the
            // AvailableProfiles updates need.
            var sourcePath = await OpenDialog().ConfigureAwait(true);

            if (string.IsNullOrEmpty(sourcePath))
            {
                return;
            }

            var extension = Path.GetExtension(sourcePath);

            // The comparison is exact and case-sensitive, so an extension that differs only in
            // letter case is rejected too.
            if (extension != UserSettingsStorage.Extension)
            {
                var part = string.IsNullOrEmpty(extension) ?
                          "Невозможно применить профиль без расширения."
                        : "Невозможно применить профиль с раширением " + extension + ".";

                await ShowMessageDialogAsync(this, "Недопустимое расширение файла", part
                                         + " Пожалуйста, выберите файл с расширением " + UserSettingsStorage.Extension);

                return;
            }

            var profileName = Path.GetFileNameWithoutExtension(sourcePath);

            // The name dialog is seeded with the file name and given the existing profiles; a null
            // result means the user cancelled.
            var newName = await ShowNewNameDialogAsync(this, Language.ImportProfileDialogTitle, profileName).ConfigureAwait(true);

            if (newName is null)
            {
                return;
            }

            destPath = Path.Combine(CurrentDirectory, newName + UserSettingsStorage.Extension);

            // A name already in the list needs confirmation, and declining leaves the existing
            // profile untouched.
            if (AvailableProfiles.Contains(newName))
            {
                if (!await ShowConfirmDialogAsync(this, "Замена профиля", "Профиль с названием " 
                                                  + newName + " уже существует. Заменить данный профиль?"))
                {    
                    return;
                }

                // The old profile is overwritten only when the copy runs, because CopyUserProfile
                // never overwrites an existing file.
                replace = true;
            }

            // Keeps asking until the lock is released or the user gives up. If the user cancels,
            // nothing is unlocked.
            while (SincFile.CheckFileLock(destPath))
            {
                if (!await ShowConfirmDialogAsync(this, "Замена профиля", "Файл профиля " + newName +
                                                  " временно защищен от записи. Попробовать снова?"))
                {
                    return;
                }
            }
        
            // The lock is taken only after the loop finds the file free.
            SincFile.LockFile(destPath);
            locked = true;

            if (replace)
            {
                File.Copy(sourcePath, destPath, true);
            }
            else
            {
                // A new profile goes through CopyUserProfile, and the list is refreshed even if
                // one of that method's checks skipped the copy.
                CopyUserProfile(sourcePath, destPath);
            }

            UpdateAvailableProfiles(CurrentDirectory); 
        }
        catch (Exception)
        {
            return;
        }
        finally
        {
            if (locked)
            {
                SincFile.UnlockFile(destPath);
            }
        }
    }

    private bool CanLoadProfile() => true;

    private async Task CopyProfileAsync()
    {
        try
        {
            // Seeded with the selected name, and the dialog is given the current
            // AvailableProfiles.
            var newProfile = await ShowNewNameDialogAsync(this, Language.CopyProfileDialogTitle, SelectedProfile).ConfigureAwait(true);

            if (newProfile == null)
            {
                return;
            }

            var sourcePath = Path.Combine(CurrentDirectory, SelectedProfile + UserSettingsStorage.Extension);
            // Both files are in CurrentDirectory, and CopyUserProfile leaves an existing
            // destination unchanged.
            var destPath = Path.Combine(CurrentDirectory, newProfile + UserSettingsStorage.Extension);

            CopyUserProfile(sourcePath, destPath);

            UpdateAvailableProfiles(CurrentDirectory);
        }
        catch (Exception)
        {
            return;
        }
    }

    private bool CanCopyProfile() => SelectedProfile is not null;

    private async Task SaveProfileAsync(string profile)
    {
        try
        {
            // profile is the command parameter from the view, and a null or empty value does
            // nothing.
            if (string.IsNullOrEmpty(profile))
            {
                return;
            }

            var sourcePath = Path.Combine(CurrentDirectory, profile + UserSettingsStorage.Extension);

            var destPath = await SaveDialog(profile).ConfigureAwait(true);

            if (destPath == null)
            {
                return;
            }

            // Exports by copying the stored profile file to the chosen path, replacing any file
            // already there.
            File.Copy(sourcePath, destPath, true);

            UpdateAvailableProfiles(CurrentDirectory);
        }
        catch (Exception)
        {
            return;
        }
    }

    private bool CanSaveProfile(string profile) => true;

    private bool CanRemoveProfile() => SelectedProfile is not null;

    private async Task RemoveProfileAsync()
    {
        try
        {
            // After a confirmed deletion, the refresh moves the selection to the first remaining
            // profile, or to null when none remain.
            if (!await ShowDeleteProfileDialogAsync(SelectedProfile).ConfigureAwait(true))
            {
                return;
            }

            UserSettingsStorage.DeleteUserProfile(CurrentDirectory, SelectedProfile);

            UpdateAvailableProfiles(CurrentDirectory);
        }
        catch
        {
            return;
        }
    }

    private Task<bool> ShowDeleteProfileDialogAsync(string profile)
        => ShowConfirmDialogAsync(this,
            Language.DeleteProfileDialogTitle,
            string.Format(Language.DeleteProfileQuestion, profile));

    private SecurityUserViewModel CreateUserViewModel(SecurityUser model)
        => ViewModelFactory.CreateViewModel<SecurityUserViewModel>(model);

    private static void DeleteUserViewModel(SecurityUserViewModel viewModel)
    {
        CatelViewModelHelper.Destroy(viewModel);
    }

    private async Task<string?> SaveDialog(string defaultName = "")
    {
        ISaveFileService service = this.GetDependencyResolver().Resolve<ISaveFileService>();

        // With an empty defaultName, both the filter and the file name have no extension, so the
        // filter is "Profile File|*" and matches every file. For a default name 'Work', the file
        // name becomes 'Work' plus UserSettingsStorage.Extension.
        var extension = defaultName == string.Empty ? string.Empty : UserSettingsStorage.Extension;

        var context = new DetermineSaveFileContext
        {
            Filter = "Profile File|*" + extension,
            FileName = defaultName + extension
        };

        var result = await service.DetermineFileAsync(context).ConfigureAwait(false);

        // A cancelled dialog yields null, which each caller treats as a reason to stop.
        return result.Result ? result.FileName : null;
    }

    private async Task<string?> OpenDialog()
    {
        IOpenFileService service = this.GetDependencyResolver().Resolve<IOpenFileService>();

        var context = new DetermineOpenFileContext
        {
            Filter = "Profile File|*" + UserSettingsStorage.Extension
        };

        var result = await service.DetermineFileAsync(context).ConfigureAwait(false);

        return result.Result ? result.FileName : null;
    }

    /// <summary>
    /// Copies only into a new file and returns without copying when either path is blank, the
    /// source is missing, the destination exists, or either folder is missing. The caller is not
    /// told which case applied.
    /// </summary>
    private static void CopyUserProfile(string? sourcePath, string? destPath)
    {
        if (string.IsNullOrWhiteSpace(sourcePath))
        {
            // Ничего не выбрано
            return;
        }

        if (string.IsNullOrWhiteSpace(destPath))
        {
            // Ничего не выбрано
            return;
        }

        if (!File.Exists(sourcePath))
        {
            // Выбранный для копирования файл отсутствует
            return;
        }

        if (File.Exists(destPath))
        {
            // Выбранный для назначения файл не отсутствует
            return;
        }

        if (!Directory.Exists(Path.GetDirectoryName(destPath)))
        {
            // Куда-то не туда выгружаем
            return;
        }

        if (!Directory.Exists(Path.GetDirectoryName(sourcePath)))
        {
            // Не туда загрузка профиля
            return;
        }

        File.Copy(sourcePath, destPath);
    }

    /// <summary>
    /// Shows the dialog and waits on the dialog view model's AsyncResult. The finally block hides
    /// the dialog whether that result completes normally or faults.
    /// </summary>
    private async Task<string?> ShowNewNameDialogAsync(object viewModel, string title, string defaultName)
    {
        NewNameDialogViewModel viewModelDialog = ViewModelFactory.CreateViewModel<NewNameDialogViewModel>();
        viewModelDialog.SetAlreadyProfiles(AvailableProfiles);
        viewModelDialog.SetProfileName(defaultName);

        var dialog = new NewNameDialog { DataContext = viewModelDialog, Title = title };

        await Coordinator.ShowMetroDialogAsync(viewModel, dialog, new()
        {
            ColorScheme = MetroDialogColorScheme.Theme,
            AnimateShow = true,
        }).ConfigureAwait(true);

        try
        {
            return await viewModelDialog.AsyncResult.ConfigureAwait(true);
        }
        finally
        {
            await Coordinator.HideMetroDialogAsync(viewModel, dialog, new()
            {
                AnimateHide = true,
            }).ConfigureAwait(true);
        }
    }

    /// <summary>
    /// The affirmative button maps to true and any other result to false; focus starts on the
    /// affirmative button.
    /// </summary>
    private static async Task<bool> ShowConfirmDialogAsync(object viewModel, string title, string message)
    {
        var result = await Coordinator.ShowMessageAsync(viewModel, title, message,
                                                        MessageDialogStyle.AffirmativeAndNegative,
                                                        new()
                                                        {
                                                            AnimateShow = true,
                                                            AnimateHide = true,
                                                            ColorScheme = MetroDialogColorScheme.Theme,
                                                            DefaultButtonFocus = MessageDialogResult.Affirmative,
                                                            AffirmativeButtonText = Language.Yes,
                                                            NegativeButtonText = Language.No,
                                                        }).ConfigureAwait(true);

        return result == MessageDialogResult.Affirmative;
    }

    /// <summary>
    /// Shows a single-button message and returns once it is closed, discarding the result.
    /// </summary>
    private static async Task ShowMessageDialogAsync(object viewModel, string title, string message)
    {
        _ = await Coordinator.ShowMessageAsync(viewModel, title, message,
                                               MessageDialogStyle.Affirmative,
                                               new()
                                               {
                                                   AnimateShow = true,
                                                   AnimateHide = true,
                                                   ColorScheme = MetroDialogColorScheme.Theme,
                                                   DefaultButtonFocus = MessageDialogResult.Affirmative,
                                                   AffirmativeButtonText = Language.Ok,
                                               }).ConfigureAwait(true);
    }
}

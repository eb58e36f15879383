/*
 * Moves client-settings profiles between local files and the remote session held by
 * IExportImportClientSettingsSession. LoadEnterpriseProfileCommand uploads a local file as a named
 * profile, ImportEnterpriseProfileCommand downloads a named profile into a local file, and
 * RemoveEnterpriseProfileCommand deletes a profile. Each operation first clears OperationError,
 * then walks through file pickers, a name dialog and yes/no prompts, and returns quietly if the
 * user cancels most of them. It then calls the session with a 10-second timeout. Any exception is
 * caught and its message is placed in Errors. CloseAsync cancels the shared lifetime source and
 * disposes the session.
 */
using Catel.Collections;
using Catel.IoC;
using Catel.MVVM;
using Catel.Services;
using MahApps.Metro.Controls.Dialogs;
using TelreRex.Client;
using static TelreRex.Client.Localization.Global;
using TelreRex.Client.Models;
using TelreRex.ClientSettings.Services;
using TelreRex.ClientSettings.Views;
using System.Collections.ObjectModel;
using System.IO;

namespace TelreRex.ClientSettings.ViewModels.Enterprise
{
    /// <summary>
    /// Экспорт и инпорт клиентских настроек
    /// </summary>
    internal class EnterpriseExportViewModel : ViewModelBase
    {
        /// <summary>
        /// Builds the NewNameDialogViewModel used by ShowNewNameDialogAsync.
        /// </summary>
        private Catel.MVVM.IViewModelFactory ViewModelFactory { get; }

        /// <summary>
        /// Команда загрузки профиля из файла в Enterprise
        /// </summary>
        public Catel.MVVM.TaskCommand LoadEnterpriseProfileCommand { get; }

        /// <summary>
        /// Удален профиль с заданным именем
        /// </summary>
        public Catel.MVVM.TaskCommand<string> RemoveEnterpriseProfileCommand { get; }

        /// <summary>
        /// Команда сохранения профиля
        /// </summary>
        public Catel.MVVM.TaskCommand<string> ImportEnterpriseProfileCommand { get; }

        /// <summary>
        /// Выбранный профиль с Enterprise Collab
        /// </summary>
        public string SelectedEnterpriseProfile
        {
            // Stored in Catel's property bag under SelectedEnterpriseProfileProperty, which is
            // registered near the end of the class.
            get => GetValue<string>(SelectedEnterpriseProfileProperty);
            set => SetValue(SelectedEnterpriseProfileProperty, value, true);
        }

        /// <summary>
        /// Получить список профилей из сессии Enterprise Collab
        /// </summary>
        public ObservableCollection<string> AvailableEnterpriseProfiles
            => ExportImportClientSettings.AvailableProfiles;

        /// <summary>
        /// Экспорт/Импорт пользовательских настроек
        /// </summary>
        private IExportImportClientSettingsSession ExportImportClientSettings { get; }

        /// <summary>
        /// Plain backing field, unlike SelectedEnterpriseProfile, so change notification is raised
        /// by hand in the setter.
        /// </summary>
        private bool _operationError = false;
        /// <summary>
        /// Ошибка во время операции
        /// </summary>
        public bool OperationError
        {
            get => _operationError;
            set
            {
                _operationError = value;
                // The string must match the property name, or bindings on OperationError will not
                // refresh.
                RaisePropertyChanged("OperationError");
            }
        }

        /// <summary>
        /// Список ошибок по операциям
        /// </summary>
        public ObservableCollection<string> Errors { get; } = [];
        /// <summary>
        /// Cancelled and disposed in CloseAsync; the download and delete link their timeouts to it,
        /// so closing the view model stops them.
        /// </summary>
        private readonly CancellationTokenSource _lifeTime = new();

        /// <summary>
        /// Экспорт/Импорт пользовательских профилей
        /// </summary>
        public EnterpriseExportViewModel(IExportImportClientSettingsSession exportImportClientSettingsService,
                                   IViewModelFactory viewModelFactory,
                                   AppInformation appInformation)
        {
            // Each dependency is checked before anything is assigned, so a null argument throws
            // ArgumentNullException and leaves no half-built instance.
            ArgumentNullException.ThrowIfNull(viewModelFactory);
            ArgumentNullException.ThrowIfNull(exportImportClientSettingsService);
            ArgumentNullException.ThrowIfNull(appInformation);

            ViewModelFactory = viewModelFactory;
            ExportImportClientSettings = exportImportClientSettingsService;
            _appInformation = appInformation;

            // The Can* predicates always return true, so all three commands stay enabled; the
            // string commands receive the profile name as their command parameter.
            LoadEnterpriseProfileCommand = new TaskCommand(LoadProfileAsync, CanLoadProfile);
            RemoveEnterpriseProfileCommand = new TaskCommand<string>(RemoveAsync, name => CanRemoveProfile());
            ImportEnterpriseProfileCommand = new TaskCommand<string>(ImportAsync, name => CanImportProfile());
        }

        /// <summary>
        /// Downloads a session profile to disk: name dialog prefilled with the profile, save
        /// picker, overwrite prompt if the file exists, then fetch and write. For example, profile
        /// "Office" kept as "Office" makes the picker suggest "Office" plus
        /// UserSettingsStorage.Extension.
        /// </summary>
        private async Task ImportAsync(string profile)
        {
            // Only the flag is reset here; the Errors list keeps its old contents until SetErrors
            // replaces them.
            OperationError = false;
            try
            {
                if (string.IsNullOrEmpty(profile))
                {
                    SetErrors(["profile name is empty!"]);
                    return;
                }

                // ConfigureAwait(true) resumes on the captured context, so the next dialogs and
                // property changes run there.
                var newName = await ShowNewNameDialogAsync(this, Language.ImportClientSettingsDialogTitle, profile).ConfigureAwait(true);
                // A null result is treated as the user cancelling the name dialog, so nothing is
                // reported.
                if (newName is null)
                {
                    return;
                }

                var destPath = await SaveDialog(newName).ConfigureAwait(true);
                // Unlike the name dialog, cancelling the save picker yields null here and is
                // reported as an error.
                if (destPath is null)
                {
                    SetErrors(["destination path is empty!"]);
                    return;
                }

                if (File.Exists(destPath) == true)
                {
                    if (!await ShowConfirmDialogAsync(this, "Замена профиля", $"Профиль с названием {newName} уже существует. Заменить данный профиль?"))
                    {
                        return;
                    }
                }

                // The linked source fires when 10 seconds pass or when _lifeTime is cancelled, and
                // covers both the fetch and the file write.
                using var cancelSource = CancellationTokenSource.CreateLinkedTokenSource(_lifeTime.Token);
                cancelSource.CancelAfter(TimeSpan.FromSeconds(10));
                var bytes = await ExportImportClientSettings.GetProfileAsync(profile, cancelSource.Token);
                await File.WriteAllBytesAsync(destPath, bytes, cancelSource.Token);
            }
            catch (Exception ex)
            {
                // Also catches OperationCanceledException, so a timeout or a close during the
                // operation appears as an error message.
                SetErrors([ex.Message]);
            }
        }

        /// <summary>
        /// The passed name becomes the selection before the prompt, so the selection follows the
        /// item acted on even if the user answers No.
        /// </summary>
        private async Task RemoveAsync(string profile)
        {
            OperationError = false;
            try
            {
                SelectedEnterpriseProfile = profile;
                if (await ShowDeleteProfileDialogAsync(SelectedEnterpriseProfile).ConfigureAwait(true) == false)
                {
                    return;
                }

                using var cancelSource = CancellationTokenSource.CreateLinkedTokenSource(_lifeTime.Token);
                cancelSource.CancelAfter(TimeSpan.FromSeconds(10));
                await ExportImportClientSettings.DeleteProfileAsync(SelectedEnterpriseProfile, cancelSource.Token);
            }
            catch (Exception ex)
            {
                SetErrors([ex.Message]);
            }
        }

        /// <summary>
        /// Replaces the whole Errors list. OperationError is true only for at least one message:
        /// ["timeout"] sets true with one entry, and null or an empty sequence sets false and
        /// leaves Errors empty.
        /// </summary>
        private void SetErrors(IEnumerable<string> errors)
        {
            OperationError = errors?.Any() ?? false;

            Errors.Clear();
            errors?.ForEach(e => Errors.Add(e));
        }

        /// <summary>
        /// The profile name fills the placeholder of the localized question.
        /// </summary>
        private Task<bool> ShowDeleteProfileDialogAsync(string profile)
            => ShowConfirmDialogAsync(this, Language.DeleteProfileDialogTitle, string.Format(Language.DeleteProfileQuestion, profile));

        /// <summary>
        /// Uploads a local file as a session profile. The suggested name is the file name without
        /// its extension, so a picked file named "Office" plus an extension suggests "Office".
        /// </summary>
        private async Task LoadProfileAsync()
        {
            OperationError = false;
            try
            {
                // OpenDialog is called with no default name, so its filter ends in a bare "*" and
                // any file can be picked.
                var sourcePath = await OpenDialog().ConfigureAwait(true);
                if (string.IsNullOrEmpty(sourcePath))
                {
                    return;
                }

                var suggestName = Path.GetFileNameWithoutExtension(sourcePath);
                var newName = await ShowNewNameDialogAsync(this, Language.ExportClientSettingsDialogTitle, suggestName).ConfigureAwait(true);
                if (newName is null)
                {
                    return;
                }

                // Uses exact string equality against the session's current names; a match needs
                // confirmation before it is overwritten.
                if (AvailableEnterpriseProfiles.Contains(newName))
                {
                    if (!await ShowConfirmDialogAsync(this, "Замена профиля", $"Профиль с названием {newName} уже существует. Заменить данный профиль?"))
                    {
                        return;
                    }
                }

                // Reading the file is not bound to any cancellation token.
                var content = await File.ReadAllBytesAsync(sourcePath);
                // This source is not linked to _lifeTime, so only the 10-second timeout can cancel
                // the save.
                using var cancelSource = new CancellationTokenSource(TimeSpan.FromSeconds(10));
                await ExportImportClientSettings.SaveProfileAsync(newName, content, cancelSource.Token);
            }
            catch (Exception ex)
            {
                SetErrors([ex.Message]);
            }
        }

        private bool CanLoadProfile()
        {
            return true;
        }

        private bool CanRemoveProfile()
        {
            return true;
        }

        private bool CanImportProfile()
        {
            return true;
        }

        #region Диалоги

        /// <summary>
        /// Resolves ISaveFileService on every call. The extension is appended only when a default
        /// name is given; for "Office" the filter is "Profile File|*" plus the extension and the
        /// file name is "Office" plus the extension. It returns null when the picker reports no
        /// result.
        /// </summary>
        private async Task<string?> SaveDialog(string defaultName = "")
        {
            var saveFileService = this.GetDependencyResolver().Resolve<ISaveFileService>();
            var extension = defaultName == string.Empty ? string.Empty : UserSettingsStorage.Extension;
            var result = await saveFileService.DetermineFileAsync(new DetermineSaveFileContext
            {
                Filter = $"Profile File|*{extension}",
                FileName = defaultName + extension,
                InitialDirectory = _appInformation.UserSettingsDirectory,
                CheckFileExists = false
            }).ConfigureAwait(false);

            return result.Result ? result.FileName : null;
        }

        /// <summary>
        /// Same pattern as SaveDialog with the open-file service; with the empty default the filter
        /// is "Profile File|*" and the file name is empty.
        /// </summary>
        private async Task<string?> OpenDialog(string defaultName = "")
        {
            var openFileService = this.GetDependencyResolver().Resolve<IOpenFileService>();

            var extension = defaultName == string.Empty ? string.Empty : UserSettingsStorage.Extension;
            var result = await openFileService.DetermineFileAsync(new DetermineOpenFileContext
            {
                Filter = $"Profile File|*{extension}",
                FileName = defaultName + extension,
                InitialDirectory = _appInformation.UserSettingsDirectory
            }).ConfigureAwait(false);

            return result.Result ? result.FileName : null;
        }

        /// <summary>
        /// Gives the dialog view model the existing names and the suggested name, shows the dialog
        /// and awaits AsyncResult for the answer. The finally block hides the dialog even if that
        /// task throws.
        /// </summary>
        private async Task<string?> ShowNewNameDialogAsync(ViewModelBase viewModel, string title, string defaultName)
        {
            var viewModelDialog = ViewModelFactory.CreateViewModel<NewNameDialogViewModel>();
            viewModelDialog.SetAlreadyProfiles(AvailableEnterpriseProfiles);
            viewModelDialog.SetProfileName(defaultName);
            var dialog = new NewNameDialog
            {
                DataContext = viewModelDialog,
                Title = title,
            };

            // This await finishes once the dialog is shown, not when it closes; the answer comes
            // from AsyncResult below.
            await Coordinator.ShowMetroDialogAsync(viewModel, dialog,
                    new MetroDialogSettings()
                    {
                        ColorScheme = MetroDialogColorScheme.Theme,
                        AnimateShow = true
                    }).ConfigureAwait(true);

            try
            {
                return await viewModelDialog.AsyncResult.ConfigureAwait(true);
            }
            finally
            {
                await Coordinator.HideMetroDialogAsync(viewModel, dialog,
                       new MetroDialogSettings()
                       {
                           AnimateHide = true
                       }).ConfigureAwait(true);
            }
        }

        #endregion
        #region Окна ожидания

        /// <summary>
        /// Показывает диалог подтверждения
        /// </summary>
        private static async Task<bool> ShowConfirmDialogAsync(object viewModel, string title, string message)
        {
            // Yes/No prompt with localized captions; it returns true only for the affirmative
            // button, so any other outcome counts as No.
            var result = await Coordinator.ShowMessageAsync(viewModel, title, message, MessageDialogStyle.AffirmativeAndNegative,
                new MetroDialogSettings()
                {
                    AnimateShow = true,
                    AnimateHide = true,
                    ColorScheme = MetroDialogColorScheme.Theme,
                    DefaultButtonFocus = MessageDialogResult.Affirmative,
                    AffirmativeButtonText = Language.Yes,
                    NegativeButtonText = Language.No
                }).ConfigureAwait(true);

            return result == MessageDialogResult.Affirmative;
        }
        #endregion
        #region Пользовательский профиль

        /// <summary>
        /// Выбранный профиль с Enterprise Collab
        /// </summary>
        public static readonly Catel.Data.PropertyData SelectedEnterpriseProfileProperty = RegisterProperty<EnterpriseExportViewModel, string>(x => x.SelectedEnterpriseProfile);

        #endregion

        /// <summary>
        /// Информация о текущем приложении
        /// </summary>
        private readonly AppInformation _appInformation;

        /// <summary>
        /// A single shared coordinator that every dialog in this class is shown and hidden through.
        /// </summary>
        private static IDialogCoordinator Coordinator { get; } = DialogCoordinator.Instance;


        protected override Task CloseAsync()
        {
            // The source is cancelled before it is disposed, so the linked timeout sources in
            // running operations see the cancellation.
            _lifeTime.Cancel();
            _lifeTime.Dispose();
            ExportImportClientSettings.Dispose();

            return base.CloseAsync();
        }
    }
}

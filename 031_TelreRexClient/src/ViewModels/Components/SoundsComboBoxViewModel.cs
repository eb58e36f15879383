/*
 * Backs a sound picker for one event type. It shows the sound manager's descriptions sorted and
 * grouped by category name, filters them to those that fit the current event type, and keeps
 * SelectedSound on a fitting entry. The host sets the event type through Filter or
 * ChangedEventType. Loading and removing files go through the manager and then reapply the filter
 * with the stored event type. Previews play at once through the shared SoundPlayer, bypassing its
 * repeat throttle, and CloseAsync detaches the view from the manager's collection.
 */
using System.IO;
using System.ComponentModel;
using System.Windows.Data;
using Catel.Data;
using Catel.MVVM;
using Catel.Services;
using TelreRex.Client.Localization;
using TelreRex.Client.Models;
using TelreRex.Client.Models.Sound;
using TelreRex.UICommon;
using Command = Catel.MVVM.Command;

namespace TelreRex.Client.ViewModels.Components;

public class SoundsComboBoxViewModel : ViewModelBase
{
    public static readonly PropertyData SelectedSoundProperty = RegisterProperty<SoundsComboBoxViewModel, ISoundDescription>(x => x.SelectedSound);

    public ISoundDescription SelectedSound
    {
        get => GetValue<ISoundDescription>(SelectedSoundProperty);
        set => SetValue(SelectedSoundProperty, value);
    }

    public CollectionView SoundDescriptionsCollection { get; }

    public Command LoadSoundFileCommand { get; }

    public Command ClearSoundCommand { get; }

    public Command<SoundDescription> PlaySoundFileCommand { get; }

    public Command<SoundDescription> RemoveSoundFileCommand { get; }

    /// <summary>
    /// The last event type passed to Filter or ChangedEventType, including null; reused when the
    /// list is refiltered after a load or a removal.
    /// </summary>
    private Type? EventType { get; set; }

    private ISoundDescriptionManager SoundDescriptionManager { get; }

    private IOpenFileService OpenFileService { get; }

    private IMessageService MessageService { get; }

    private SoundPlayer SoundPlayer { get; }

    private IDialogService DialogService { get; }

    public SoundsComboBoxViewModel(ISoundDescriptionManager soundDescriptionManager,
        IOpenFileService openFileService,
        IMessageService messageService,
        SoundPlayer soundPlayer,
        IDialogService dialogService)
    {
        SoundDescriptionManager = soundDescriptionManager ?? throw new ArgumentNullException(nameof(soundDescriptionManager));
        OpenFileService = openFileService ?? throw new ArgumentNullException(nameof(openFileService));
        MessageService = messageService ?? throw new ArgumentNullException(nameof(messageService));
        SoundPlayer = soundPlayer ?? throw new ArgumentNullException(nameof(soundPlayer));
        DialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));

        SoundDescriptionsCollection = CreateSoundCollection();
        // Loading and removal run as async work handed to TaskWatcher.Watch with a failure
        // message, while the commands themselves take synchronous actions.
        LoadSoundFileCommand = new Command(() => TaskWatcher.Watch(LoadSoundAsync(), "Load sound failed!"));
        PlaySoundFileCommand = new Command<SoundDescription>(ExecutePlaySoundFileCommand);
        RemoveSoundFileCommand = new Command<SoundDescription>(f => TaskWatcher.Watch(RemoveSoundAsync(f), "Remove sound failed!"));
        // Clearing sets the shared "not selected" description rather than null.
        ClearSoundCommand = new Command(() => SelectedSound = SoundDescriptionHelper.NotSelectedSoundDescription);
    }

    protected override Task CloseAsync()
    {
        // Unhooks the view from the manager's live collection so that it stops tracking changes
        // once the view model closes.
        SoundDescriptionsCollection.DetachFromSourceCollection();
        return base.CloseAsync();
    }

    private CollectionView CreateSoundCollection()
    {
        var soundCollection = new ListCollectionView(SoundDescriptionManager.SoundDescriptions);
        // Sorting and grouping both use CategoryName, so each group appears once, in descending
        // name order.
        soundCollection.SortDescriptions.Add(new SortDescription(nameof(SoundDescription.CategoryName), ListSortDirection.Descending));
        var @group = soundCollection.GroupDescriptions;
        @group?.Add(new PropertyGroupDescription(nameof(SoundDescription.CategoryName)));
        return soundCollection;
    }

    private void FilterCollection(ICollectionView collection, Type? eventType)
    {
        // The lambda captures eventType, so a later call replaces the filter rather than reading
        // EventType; Refresh reapplies the filter to the items already shown.
        collection.Filter = o => Filter(o, eventType);
        collection.Refresh();
    }

    private bool Filter(object obj, Type? eventType)
    {
        if (obj is not SoundDescription soundDescription)
        {
            return false;
        }

        // Rules are checked in order. Sounds in non-default categories always show.
        // Default-category sounds show only when their EventTypes list contains the event type,
        // and never when the type is null. Example: a default sound tied to FireDetectedEvent
        // shows for that type and is hidden for SmokeDetectedEvent.
        if (eventType is null && soundDescription.Category.IsDefault)
        {
            return false;
        }

        if (!soundDescription.Category.IsDefault)
        {
            return true;
        }

        if (soundDescription.EventTypes is not null && soundDescription.EventTypes.Contains(eventType))
        {
            return true;
        }

        return false;
    }

    private async Task RemoveSoundAsync(SoundDescription soundDescription)
    {
        var soundFile = soundDescription.Sound;
        try
        {
            if (soundFile is null)
            {
                return;
            }

            // Nothing is removed unless the user confirms. Removal is by file name, and any
            // exception is swallowed.
            if (!await DialogService.ShowConfirmDialogAsync(this, Global.Language.SoundRemoval, string.Format(Global.Language.SoundDeleteConfirmation, soundFile.Name)))
            {
                return;
            }

            SoundDescriptionManager.RemoveSoundDescription(soundFile.Name);
            // The selection is cleared and the filter reapplied, so the removed item leaves the
            // view under the current event type.
            SelectedSound = null;
            FilterCollection(SoundDescriptionsCollection, EventType);
        }
        catch (Exception) { }
    }

    protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(SelectedSound))
        {
            // The Play command's can-execute state is re-evaluated whenever the selection changes;
            // ?. avoids a failure if a change arrives before the constructor assigns the command.
            PlaySoundFileCommand?.RaiseCanExecuteChanged();
        }

        base.OnPropertyChanged(e);
    }

    private void ExecutePlaySoundFileCommand(SoundDescription soundDescription)
    {
        var soundFile = soundDescription.Sound;
        if (soundFile is not null)
        {
            // PlayDirectly plays at once, so previews are not throttled the way queued alert
            // sounds are.
            SoundPlayer.PlayDirectly(soundFile);
        }
    }

    private async Task LoadSoundAsync()
    {
        // Allows a single existing file limited to .wav and .mp3. The dialog starts in the Windows
        // media folder when it exists, otherwise in the common music folder.
        var context = new DetermineOpenFileContext
        {
            CheckFileExists = true,
            IsMultiSelect = false,
            Filter = "Audio Files(*.wav;*.mp3)|*.wav;*.mp3;",
            Title = "Выбор аудиофайла",
            InitialDirectory = Directory.Exists(@"C:\Windows\Media") ? @"C:\Windows\Media" : Environment.GetFolderPath(Environment.SpecialFolder.CommonMusic)
        };

        // ConfigureAwait(true) resumes on the UI context, where the collection and SelectedSound
        // are then updated.
        var result = await OpenFileService.DetermineFileAsync(context).ConfigureAwait(true);
        if (!result.Result)
        {
            return;
        }

        var fileName = result.FileName;
        try
        {
            var sound = SoundDescriptionManager.LoadSoundDescription(fileName);
            // Refiltering before selecting lets the new entry pass the current filter; a load
            // failure is shown to the user with the full exception text.
            FilterCollection(SoundDescriptionsCollection, EventType);
            SelectedSound = sound;
        }
        catch (Exception ex)
        {
            await MessageService.ShowErrorAsync(ex.ToString(), ex.Message);
        }
    }

    public void Filter(Type? type)
    {
        EventType = type;
        // A null type is stored but leaves the current filter and selection unchanged.
        if (type is null)
        {
            return;
        }

        FilterCollection(SoundDescriptionsCollection, type);

        // Only an empty selection is filled: with the first visible item, or with the "not
        // selected" description when nothing passes the filter. An existing selection is kept even
        // if it is now filtered out.
        if (SelectedSound is null)
        {
            SelectedSound = !SoundDescriptionsCollection.IsEmpty ? (SoundDescription) SoundDescriptionsCollection.GetItemAt(0) : SoundDescriptionHelper.NotSelectedSoundDescription;
        }
    }

    public void ChangedEventType(Type? type)
    {
        EventType = type;
        if (type is null)
        {
            return;
        }

        FilterCollection(SoundDescriptionsCollection, type);

        // Unlike Filter, this re-checks the selection against the new type; the "not selected"
        // value is dropped first so that a real sound can be chosen.
        if (SelectedSound is NotSelectedSoundDescription)
        {
            SelectedSound = null;
        }

        // A default-category sound whose EventTypes list lacks the new type is cleared.
        if (SelectedSound is not null && SelectedSound.Category.IsDefault && SelectedSound.EventTypes is not null && !SelectedSound.EventTypes.Contains(type))
        {
            SelectedSound = null;
        }

        // An empty selection, or one in a default category, is then replaced by the first visible
        // item, or by the "not selected" description if the filtered list is empty. Sounds from
        // other categories are kept. Example: switching to a type with no matching default sounds
        // and no non-default ones leaves "not selected".
        if (SelectedSound?.Category is null || SelectedSound.Category.IsDefault)
        {
            SelectedSound = !SoundDescriptionsCollection.IsEmpty ? (SoundDescription) SoundDescriptionsCollection.GetItemAt(0) : SoundDescriptionHelper.NotSelectedSoundDescription;
        }
    }
}

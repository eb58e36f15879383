/*
 * Backs a bulk-edit form for several selected persons at once. Each group and each gender is shown
 * as a three-state value: true when every selected person has it, false when none do, and null
 * when they differ. The constructor derives these states from SelectedPersons, and user edits
 * through AddGroup or the gender setters mark the form as changed. SaveAsyncTask goes through each
 * person, applies only the non-null states and uploads the persons that changed through
 * HttpPersonUploader. It then copies the server's answer back into each person's view model.
 * StopUpdating cancels a running save through the shared token source and detaches the handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using ConfigGUI.ViewModel.Base;
using JetBrains.Annotations;
using RendaTra;

namespace ConfigGUI.ViewModel;

public class EditPersonsVM: ViewModelBase
{
    private ObservableCollection<PersonGroupListVM> _availableGroups;
    /// <summary>
    /// Default view over AvailableGroups, sorted by Name. The UI binds to this view while the
    /// collection itself stays private.
    /// </summary>
    private CollectionView _availableGroupsView;
    public ObservableCollection<PersonDataVM> SelectedPersons { get; }
    private bool _isChanged;
    private bool _isUpdating;
    private bool _isCompleted;
    private int _progress;
    /// <summary>
    /// Three-state gender flags. Null means the selected persons are mixed, and a save then leaves
    /// that field as it is.
    /// </summary>
    private bool? _isFemaleOrUnknown;
    private bool? _isMaleOrUnknown;

    private ObservableCollection<PersonGroupListVM> AvailableGroups
    {
        get => _availableGroups;
        set => RaisePropertyChanged(ref _availableGroups, value);
    }

    public CollectionView AvailableGroupsView
    {
        get => _availableGroupsView;
        private set => RaisePropertyChanged(ref _availableGroupsView, value);
    }

    public bool IsChanged
    {
        get => _isChanged;
        private set => RaisePropertyChanged(ref _isChanged, value);
    }

    public bool CanSave
    {
        get => _canSave;
        private set => RaisePropertyChanged(ref _canSave, value);
    }

    public bool IsUpdating
    {
        get => _isUpdating;
        private set => RaisePropertyChanged(ref _isUpdating, value);
    }
    
    public bool IsCompleted
    {
        get => _isCompleted;
        private set => RaisePropertyChanged(ref _isCompleted, value);
    }

    public bool? IsMaleOrUnknown
    {
        get => _isMaleOrUnknown;
        set => RaisePropertyChanged(ref _isMaleOrUnknown, value);
    }


    public bool? IsFemaleOrUnknown
    {
        get => _isFemaleOrUnknown;
        set => RaisePropertyChanged(ref _isFemaleOrUnknown, value);
    }
    public int Progress
    {
        get => _progress;
        private set => RaisePropertyChanged(ref _progress, value);
    }

    private HttpPersonUploader HttpPersonUploader { get; }
    public ICommand AddGroupCommand { get; }
    public ICommand SaveCommand { get; }

    private bool _canSave = true;
    /// <summary>
    /// One source serves the whole lifetime of the view model. Once StopUpdating cancels it, any
    /// later save stops at its first person.
    /// </summary>
    private readonly CancellationTokenSource _tokenSource = new();

    public EditPersonsVM(
        [NotNull] HttpPersonUploader httpPersonUploader,
        ObservableCollection<PersonDataVM> selectedPersons,
        IReadOnlyList<PersonGroupListVM> groups)
    {
        HttpPersonUploader = httpPersonUploader ?? throw new ArgumentNullException(nameof(httpPersonUploader));
        SelectedPersons = selectedPersons ?? throw new ArgumentNullException(nameof(selectedPersons));
        AvailableGroups = new ObservableCollection<PersonGroupListVM>(groups);
        AvailableGroupsView = (CollectionView)CollectionViewSource.GetDefaultView(AvailableGroups);
        AvailableGroupsView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
        // The handlers are attached before CheckGroups and CheckGender, so the gender assignments
        // made there already set IsChanged.
        AvailableGroups.CollectionChanged += GroupsOnCollectionChanged;
        PropertyChanged += OnPropertyChanged;
        AddGroupCommand = new RelayCommand<PersonGroupListVM>(AddGroup);
        SaveCommand = new RelayCommand(SaveAsync);
        CheckGroups();
        CheckGender();
        // Undoes the IsChanged that the gender setters set during initialization, so a freshly
        // opened form counts as unchanged.
        IsChanged = false;
    }

    /// <summary>
    /// Maps the selection onto the gender flags. For example, two women and one man give
    /// isAllFemale false and isAnyFemale true, so IsFemaleOrUnknown becomes null, and
    /// IsMaleOrUnknown becomes null the same way.
    /// </summary>
    private void CheckGender()
    {
        bool isAllFemale = SelectedPersons.All(x => x.IsFemale);
        bool isAnyFemale = SelectedPersons.Any(x => x.IsFemale);
        bool isMale = SelectedPersons.All(x => x.IsMale);
        bool isAnyMale = SelectedPersons.Any(x => x.IsMale);
        IsFemaleOrUnknown = IsNullChecked(isAllFemale, isAnyFemale);
        IsMaleOrUnknown = IsNullChecked(isMale, isAnyMale);
    }

    /// <summary>
    /// Applies the same three-state rule to each group, matching groups by Id. A group held by 2 of
    /// 3 persons gets null.
    /// </summary>
    private void CheckGroups()
    {
        foreach (var group in AvailableGroups)
        {
            bool isAny = SelectedPersons.Any(x => x.Groups.Any(y => y.Id == group.Id));
            bool isAll = SelectedPersons.All(x => x.Groups.Any(y => y.Id == group.Id));
            group.IsChecked = IsNullChecked(isAll, isAny);
        }
    }

    /// <summary>
    /// All wins over any: (true, true) gives true, (false, true) gives null, and (false, false)
    /// gives false.
    /// </summary>
    private bool? IsNullChecked(bool isAll, bool isAny)
    {
        if (isAll)
            return true;

        if (isAny)
            return null;

        return false;
    }

    /// <summary>
    /// Prevents both gender flags from being true at once: turning one on turns the other off. That
    /// inner assignment re-enters this handler, but it stops there because the new value is false.
    /// </summary>
    private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case nameof(IsFemaleOrUnknown):
                if (IsFemaleOrUnknown == true)
                {
                    IsMaleOrUnknown = false;
                }
                IsChanged = true;
                break;
            case nameof(IsMaleOrUnknown):
                if (IsMaleOrUnknown == true)
                {
                    IsFemaleOrUnknown = false;
                }
                IsChanged = true;
                break;
        }
    }

    /// <summary>
    /// Cycles a group's check state on each call: null becomes true, true becomes false and false
    /// becomes true. A mixed group therefore cannot be returned to null from here.
    /// </summary>
    private void AddGroup(PersonGroupListVM personGroup)
    {
        if(personGroup == null)
            return;

        if (personGroup.IsChecked is not null)
        {
            personGroup.IsChecked = personGroup.IsChecked is null ? null : !personGroup.IsChecked;
        }
        else
        {
            personGroup.IsChecked = true;
        }

        IsChanged = true;
    }

    /// <summary>
    /// Only Add and Remove are expected. Any other action throws, including the Reset that Clear
    /// raises, so StopUpdating and Dispose detach this handler before clearing.
    /// </summary>
    private void GroupsOnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
            case NotifyCollectionChangedAction.Remove:
                IsChanged = true;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Async void wrapper, so that RelayCommand can call the awaitable SaveAsyncTask.
    /// </summary>
    private async void SaveAsync()
    {
        await SaveAsyncTask();
    }

    /// <summary>
    /// Progress counts persons that needed no upload plus those uploaded successfully, so failed
    /// uploads leave it below SelectedPersons.Count. Every exception, including the cancellation
    /// thrown below, is swallowed, and the finally block still marks the run as completed.
    /// </summary>
    public async Task SaveAsyncTask()
    {
        CanSave = false;
        IsUpdating = true;
        Progress = 0;
        var cancellationToken = _tokenSource.Token;
        try
        {
            foreach (var personDataVm in SelectedPersons)
            {
                bool isChanged = false;
                cancellationToken.ThrowIfCancellationRequested();
                var person = personDataVm.GetPersonData();
                // Works on a fresh view model built from the person's data and the shared groups.
                // The bound personDataVm is changed only after the server accepts the edit.
                var newPerson = new PersonDataVM(person, AvailableGroups);

                // A null flag leaves the person's value as loaded. A set flag overwrites it, and
                // it counts as a change only if it differs.
                if (IsMaleOrUnknown.HasValue)
                {
                    if (newPerson.IsMale != IsMaleOrUnknown.Value)
                        isChanged = true;
                    newPerson.IsMale = IsMaleOrUnknown.Value;
                }

                if (IsFemaleOrUnknown.HasValue)
                {
                    if (newPerson.IsFemale != IsFemaleOrUnknown.Value)
                        isChanged = true;
                    newPerson.IsFemale = IsFemaleOrUnknown.Value;
                }

                var groupsChanged = UpdatePersonGroups(newPerson);

                if (groupsChanged)
                    isChanged = true;

                if (!isChanged)
                    Progress++;
                else
                {
                    var newPersonData = newPerson.GetPersonData();
                    IUploadStatus status = await HttpPersonUploader.EditAsync(newPersonData, cancellationToken);
                    switch (status)
                    {
                        // A failure caused by cancellation ends the save at once. Other failures
                        // move on to the next person without counting progress.
                        case FailStatus _:
                            if (cancellationToken.IsCancellationRequested)
                            {
                                return;
                            }

                            break;
                        // Copies the gender and groups of the person returned by the server back
                        // into the bound view model.
                        case SuccessStatus successPerson:
                            var newPersonVm = new PersonDataVM(successPerson.AddedPerson, AvailableGroups);
                            personDataVm.IsFemale = newPersonVm.IsFemale;
                            personDataVm.IsMale = newPersonVm.IsMale;
                            personDataVm.Groups = newPersonVm.Groups;
                            break;
                    }

                    if (status is SuccessStatus)
                        Progress++;
                }
            }
        }
        catch (Exception)
        {
            return;
        }
        finally
        {
            IsChanged = false;
            IsCompleted = true;
            IsUpdating = false;
        }
    }

    /// <summary>
    /// Applies the group check states to one person: null groups are skipped, false removes a
    /// membership and true adds one. A true group the person already has still counts as a change,
    /// so any fully checked group makes every person upload. Added groups are the AvailableGroups
    /// instances themselves.
    /// </summary>
    private bool UpdatePersonGroups(PersonDataVM person)
    {
        bool isChanged = false;

        foreach (var group in AvailableGroups)
        {
            switch (group.IsChecked)
            {
                case null:
                    break;
                default:
                {
                    var findGroup = person.Groups.FirstOrDefault(x => x.Id == group.Id);
                    if (findGroup != null && group.IsChecked == false)
                    {
                        person.Groups.Remove(findGroup);
                        isChanged = true;
                        break;
                    }

                    if (findGroup != null && group.IsChecked == true)
                    {
                        findGroup.IsChecked = true;
                        isChanged = true;
                        break;
                    }

                    if (findGroup is null && group.IsChecked == true)
                    {
                        person.Groups.Add(group);
                        isChanged = true;
                    }
                    break;
                }
            }
        }

        return isChanged;
    }

    /// <summary>
    /// Cancels any running save, then detaches the handlers before clearing AvailableGroups, so the
    /// Reset raised by Clear reaches neither handler.
    /// </summary>
    public void StopUpdating()
    {
        _tokenSource.Cancel();
        PropertyChanged -= OnPropertyChanged;
        AvailableGroups.CollectionChanged -= GroupsOnCollectionChanged;
        AvailableGroups.Clear();
    }

    /// <summary>
    /// Same teardown as StopUpdating, but without cancelling the token source.
    /// </summary>
    public override void Dispose()
    {
        PropertyChanged -= OnPropertyChanged;
        AvailableGroups.CollectionChanged -= GroupsOnCollectionChanged;
        AvailableGroups.Clear();
        base.Dispose();
    }
}

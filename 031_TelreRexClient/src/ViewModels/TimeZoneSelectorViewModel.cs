/*
 * Manages an editable list of time profiles. The caller's ObservableCollection<TimeProfile> is the
 * model. It is mirrored by an ObservableViewModelCollection that creates and destroys one
 * TimeZoneViewModel per profile, and the mirror is exposed read-only as TimeZones. One shared
 * TimeZoneAdditionFormViewModel serves both adding and editing. EditTimeZone loads a copy of a
 * profile into the form and enters edit mode. AddTimeZone then either overwrites the remembered
 * profile or appends a new one, and afterwards closes and resets the form. Each TimeZoneNumber is
 * kept in step by a counter in the create and delete callbacks and by renumbering after a removal.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Catel.Data;
using Catel.IoC;
using Catel.MVVM;
using TelreRex.Client.SDK;
using TelreRex.UICommon;

namespace TelreRex.Client.ViewModels;

public class TimeZoneSelectorViewModel : ViewModelBase
{
    public static readonly PropertyData TimeZonesProperty = RegisterProperty<TimeZoneSelectorViewModel, ReadOnlyObservableCollection<TimeZoneViewModel>>(nameof(TimeZones));

    public ReadOnlyObservableCollection<TimeZoneViewModel> TimeZones
    {
        get => GetValue<ReadOnlyObservableCollection<TimeZoneViewModel>>(TimeZonesProperty);
        set => SetValue(TimeZonesProperty, value);
    }
    
    public static readonly PropertyData IsAdditionDialogOpenProperty = RegisterProperty<TimeZoneSelectorViewModel, bool>(nameof(IsAdditionDialogOpen));
    
    public bool IsAdditionDialogOpen
    {
        get => GetValue<bool>(IsAdditionDialogOpenProperty);
        set => SetValue(IsAdditionDialogOpenProperty, value);
    }
    
    public TimeZoneAdditionFormViewModel TimeZoneAdditionFormViewModel { get; }
    public Command AddTimeZoneCommand { get; }
    public Command<int> RemoveTimeZoneCommand { get; }
    public Command<int> EditTimeZoneCommand { get; }
    public Command OpenTimeProfileAdditionFormCommand { get; }
    public Command CloseTimeProfileAdditionFormCommand { get; }
    private IViewModelFactory ViewModelFactory { get; }

    private readonly ObservableCollection<TimeProfile> _timeProfilesModels;
    private readonly ObservableViewModelCollection<TimeZoneViewModel, TimeProfile> _timeZones;
    /// <summary>
    /// Position of the profile being edited, or -1 before any edit. It is read only while
    /// _isInEditMode is true.
    /// </summary>
    private int _timeZoneInEditIndex = -1;
    /// <summary>
    /// Number for the next created view model. It is raised by one per creation and lowered by one
    /// per deletion, so it tracks the count of live view models.
    /// </summary>
    private int _currentNextIndex = 0;
    private bool _isInEditMode = false;

    public TimeZoneSelectorViewModel(ObservableCollection<TimeProfile> timeProfiles, IViewModelFactory viewModelFactory)
    {
        _timeProfilesModels = timeProfiles ?? throw new ArgumentNullException(nameof(timeProfiles));
        ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
        
        _timeZones = new ObservableViewModelCollection<TimeZoneViewModel, TimeProfile>(
            _timeProfilesModels,
            CreateTimeZoneViewModel,
            DeleteTimeZoneViewModel); 
        TimeZones = new ReadOnlyObservableCollection<TimeZoneViewModel>(_timeZones);

        // The form is built through the factory with no model and is reused for every add and
        // edit.
        TimeZoneAdditionFormViewModel = ViewModelFactory.CreateViewModel<TimeZoneAdditionFormViewModel>(null);

        AddTimeZoneCommand = new Command(AddTimeZone);
        RemoveTimeZoneCommand = new Command<int>(RemoveTimeZone);
        EditTimeZoneCommand = new Command<int>(EditTimeZone);
        OpenTimeProfileAdditionFormCommand = new Command(OpenTimeProfileAdditionForm);
        CloseTimeProfileAdditionFormCommand = new Command(CloseTimeProfileAdditionForm);
    }

    private void DeleteTimeZoneViewModel(TimeZoneViewModel viewModel)
    {
        CatelViewModelHelper.Destroy(viewModel);
        _currentNextIndex--;
    }
    
    private TimeZoneViewModel CreateTimeZoneViewModel(TimeProfile model)
    {
        TimeZoneViewModel newVm = ViewModelFactory.CreateViewModel<TimeZoneViewModel>(model);
        // Numbering starts at 0. An appended profile receives the current count, which equals its
        // position.
        newVm.TimeZoneNumber = _currentNextIndex;
        _currentNextIndex++;
        return newVm;
    }

    private void CloseTimeProfileAdditionForm()
    {
        _isInEditMode = false;
        IsAdditionDialogOpen = false;
        TimeZoneAdditionFormViewModel.ResetValues();
    }

    private void OpenTimeProfileAdditionForm()
    {
        IsAdditionDialogOpen = true;
    }

    private void RemoveTimeZone(int index)
    {
        _timeProfilesModels.RemoveAt(index);
        // Renumbering starts one position early, clamped at 0, and that entry keeps its number.
        // For example, removing index 2 from five profiles renumbers the remaining entries from
        // position 1 onward as 1, 2 and 3.
        int startIndex = Math.Max(index - 1, 0);
        var enumerable = TimeZones.Skip(startIndex);
        foreach (var timeZone in enumerable)
        {
            timeZone.TimeZoneNumber = startIndex;
            startIndex++;
        }
    }

    private void AddTimeZone()
    {
        if (_isInEditMode)
        {
            // In edit mode the existing profile object is updated in place, so its view model and
            // number stay the same.
            _timeProfilesModels[_timeZoneInEditIndex].SetTimeProfile(TimeZoneAdditionFormViewModel.GetTimeProfile());
        }
        else
        {
            TimeProfile timeProfile = TimeZoneAdditionFormViewModel.GetTimeProfile();
            _timeProfilesModels.Add(timeProfile);
        }
        // Both paths end by leaving edit mode and resetting the form to an all-day range on any
        // day.
        CloseTimeProfileAdditionForm();
    }

    private void EditTimeZone(int index)
    {
        _isInEditMode = true;
        _timeZoneInEditIndex = index;
        TimeZoneViewModel timeZoneViewModel = TimeZones[_timeZoneInEditIndex];
        // The range is cloned because the form changes its SelectedTimeRange in place. Without the
        // clone, edits would reach the stored profile before they are confirmed, and closing the
        // form would not undo them.
        TimeRange timeRange = (TimeRange)timeZoneViewModel.Model.TimeRange.Clone();
        DaysOfWeek daysOfWeek = timeZoneViewModel.Model.DaysOfWeek;
        TimeZoneAdditionFormViewModel.ResetValues(timeRange, daysOfWeek);

        OpenTimeProfileAdditionForm();
    }

    protected override Task CloseAsync()
    {
        // The mirrored view models are cleared and their collection disposed, and then the shared
        // form is destroyed.
        _timeZones.Clear();
        _timeZones.Dispose();
        CatelViewModelHelper.Destroy(TimeZoneAdditionFormViewModel);
        return base.CloseAsync();
    }
}

/*
 * Defines the license-plate recognition trigger and the setting variants it offers, each with a
 * moving direction. Several variants keep two linked values: a JsonIgnore object bound to the UI
 * (CarGroup, Country, CarNumber, checked groups) and a serialized key (GroupID, CountryName,
 * Number, Groups). The Set methods write the key and look up the matching object. The
 * OnPropertyChanged overrides copy the key back when the object changes. The trigger fills
 * AvailableSettings with one new instance of each of seven variants, and SetCanUseNewDirections
 * pushes its flag into every direction-aware setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.ViewModel.CarStorageViewModels;
using Newtonsoft.Json;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.Model;

public abstract class RecognitionWithDirectionSetting : RecognitionSetting
{
    private MovingDirection _direction;

    public MovingDirection Direction
    {
        get => _direction;
        set => RaisePropertyChanged(ref _direction, value);
    }

    [JsonIgnore]
    public bool CanUseNewDirections { get; set; }

    /// <summary>
    /// When the flag is false, only the first three entries of TwoDirections are offered. When it
    /// is true, all of them are.
    /// </summary>
    [JsonIgnore]
    public IEnumerable<ViewModel.DirectionItem> FilteredDirections => CanUseNewDirections
        ? ViewModel.DirectionItem.TwoDirections
        : ViewModel.DirectionItem.TwoDirections.Take(3);

    protected RecognitionWithDirectionSetting(MovingDirection direction)
    {
        Direction = direction;
    }
}

public class NumberNotRecognizedSettings : RecognitionWithDirectionSetting
{
    public override string Description { get; set; } = "Номер не распознан";

    public NumberNotRecognizedSettings()
        : base(MovingDirection.Unknown)
    {
    }

    public NumberNotRecognizedSettings(MovingDirection direction)
        : base(direction)
    {
    }
}

public class CarDetectedSettings : RecognitionWithDirectionSetting
{
    public override string Description { get; set; } = "Номер не обнаружен";

    public CarDetectedSettings()
        : base(MovingDirection.Unknown)
    {
    }

    public CarDetectedSettings(MovingDirection direction)
        : base(direction)
    {
    }
}

public class AllCarGroupsRecognitionSettings : RecognitionWithDirectionSetting
{
    private CarGroupVM? _carGroup;

    [JsonIgnore]
    public override string Description { get; set; } = "Группа";

    [JsonIgnore]
    public AvailableCarGroupsVM AvailableGroups { get; } = new();

    public AllCarGroupsRecognitionSettings()
        : base(MovingDirection.Unknown)
    {
    }

    public AllCarGroupsRecognitionSettings(string groupID, MovingDirection direction)
        : base(direction)
    {
        GroupID = groupID;
        // AvailableGroups is set by its initializer before this body runs, so the lookup has a
        // list. If no group has this ID, CarGroup stays null and GroupID keeps the given value.
        CarGroup = AvailableGroups?.FirstOrDefault(x => x.ID == groupID);
    }

    [JsonIgnore]
    public CarGroupVM? CarGroup
    {
        get => _carGroup;
        set => RaisePropertyChanged(ref _carGroup, value);
    }

    [JsonProperty]
    public string? GroupID { get; private set; }

    public void SetGroup(string? groupID)
    {
        GroupID = groupID;
        CarGroup = AvailableGroups?.FirstOrDefault(x => x.ID == groupID);
    }

    /// <summary>
    /// When CarGroup becomes non-null, GroupID follows its ID, and a null ID is stored as an empty
    /// string. Setting CarGroup to null leaves the last GroupID in place.
    /// </summary>
    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        if (propertyName == nameof(CarGroup))
        {
            if (CarGroup is not null)
                GroupID = CarGroup.ID ?? string.Empty;
        }
    }
}

public class CarFromCountrySettings : RecognitionWithDirectionSetting
{
    private CountryVM? _country;

    [JsonIgnore]
    public override string Description { get; set; } = "Страна";

    [JsonIgnore]
    public AvailableCountiesVM AvailableCountries { get; } = new();

    public CarFromCountrySettings()
        : base(MovingDirection.Unknown)
    {
    }

    public CarFromCountrySettings(string country, MovingDirection direction)
        : base(direction)
    {
        CountryName = country;
        // Countries are matched by TwoAlphaName. An unknown code leaves Country null while
        // CountryName keeps the given code.
        Country = AvailableCountries.FirstOrDefault(x => x.TwoAlphaName == country);
    }

    [JsonIgnore]
    public CountryVM? Country
    {
        get => _country;
        set => RaisePropertyChanged(ref _country, value);
    }

    [JsonProperty]
    public string? CountryName { get; private set; }

    public void SetCountry(string? country)
    {
        CountryName = country;
        Country = AvailableCountries?.FirstOrDefault(x => x.TwoAlphaName == country);
    }

    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        if (propertyName == nameof(Country))
        {
            // CountryName follows only a non-null Country, so clearing the selection keeps the
            // last code for serialization.
            if (Country is not null) CountryName = Country.TwoAlphaName;
        }
    }
}

public abstract class CarsExcludingGroupsSettings : RecognitionWithDirectionSetting
{
    /// <summary>
    /// Recounted on every read. UpdateGroupSettings raises a change for it so bindings re-read the
    /// count.
    /// </summary>
    public int CheckedCount => AvailableGroupsVm.Count(x => x.IsChecked);

    [JsonProperty]
    public IReadOnlyList<string> Groups { get; private set; } = null;

    [JsonIgnore]
    public CheckableCarGroupsVM AvailableGroupsVm { get; } = new();

    /// <summary>
    /// Unlike the other constructor, this one does not attach to AvailableGroupsVm.Changed. Items
    /// added later therefore get no handler unless Subscribe is called after they are added.
    /// </summary>
    protected CarsExcludingGroupsSettings()
        : base(MovingDirection.Unknown)
    {
    }

    protected CarsExcludingGroupsSettings(IReadOnlyList<string> groups, MovingDirection direction)
        : base(direction)
    {
        AvailableGroupsVm.Changed += AvailableGroupsOnCollectionChanged;
        SetGroup(groups);
    }

    public void Subscribe()
    {
        // Hooks only the items present now. Each call adds one more handler per item.
        foreach (var item in AvailableGroupsVm) item.PropertyChanged += GroupOnPropertyChanged;
    }

    public void SetGroup(IReadOnlyList<string> groups)
    {
        Groups = groups;
        CheckGroups(groups);
    }

    private void GroupOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        => UpdateGroupSettings();

    /// <summary>
    /// Rebuilds Groups from the checked items in collection order, and runs on any property change
    /// of any hooked item. Example: items g1 (checked), g2, g3 (checked) give Groups = ["g1", "g3"]
    /// and CheckedCount 2.
    /// </summary>
    private void UpdateGroupSettings()
    {
        Groups = AvailableGroupsVm
            .Where(x => x.IsChecked)
            .Select(x => x.CarGroup.ID)
            .ToList();

        OnPropertyChanged(nameof(CheckedCount));
    }

    private void AvailableGroupsOnCollectionChanged(object sender,
        System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // Add attaches and Remove detaches the item handler. Replace, Move and Reset change no
        // handlers. An Add or Remove whose item list is null matches no case and throws
        // ArgumentOutOfRangeException.
        switch (e.Action)
        {
            case System.Collections.Specialized.NotifyCollectionChangedAction.Add when e.NewItems is not null:
                foreach (var item in e.NewItems)
                    if (item is CheckableCarGroup checkableCar)
                        checkableCar.PropertyChanged += GroupOnPropertyChanged;
                break;
            case System.Collections.Specialized.NotifyCollectionChangedAction.Remove when e.OldItems is not null:
                foreach (var item in e.OldItems)
                    if (item is CheckableCarGroup checkableCar)
                        checkableCar.PropertyChanged -= GroupOnPropertyChanged;
                break;
            case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
            case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
            case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(e.Action));
        }
    }

    private void CheckGroups(IReadOnlyList<string>? groups)
    {
        // A null list leaves all check states unchanged. Otherwise each group is checked exactly
        // when its ID is in the list. Listed IDs with no matching group are ignored here but
        // remain in Groups. Example: ["g1", "x"] with groups g1 and g2 checks g1, unchecks g2, and
        // keeps Groups as ["g1", "x"].
        if (groups is null) return;
        foreach (var availableGroup in AvailableGroupsVm)
            availableGroup.IsChecked = groups.Any(x => availableGroup.CarGroup.ID == x);
    }
}

public class KnownCarsExcludingGroupsSettings : CarsExcludingGroupsSettings
{
    [JsonIgnore]
    public override string Description { get; set; } = "Все известные, кроме";

    public KnownCarsExcludingGroupsSettings(IReadOnlyList<string> groups, MovingDirection direction)
        : base(groups, direction)
    {
    }

    public KnownCarsExcludingGroupsSettings()
    {
    }
}

public class AnyCarsExcludingGroupsSettings : CarsExcludingGroupsSettings
{
    [JsonIgnore]
    public override string Description { get; set; } = "Все распознанные, кроме";


    public AnyCarsExcludingGroupsSettings(IReadOnlyList<string> groups, MovingDirection direction)
        : base(groups, direction)
    {
    }

    public AnyCarsExcludingGroupsSettings()
    {
    }
}

public class CarRecognitionSettings : RecognitionWithDirectionSetting
{
    private string _carNumber;

    [JsonIgnore]
    public string? CarNumber
    {
        get => _carNumber;
        set => RaisePropertyChanged(ref _carNumber, value);
    }

    [JsonIgnore]
    public override string Description { get; set; } = "Номер";

    public CarRecognitionSettings()
        : base(MovingDirection.Unknown)
    {
    }

    public CarRecognitionSettings(string number, MovingDirection direction)
        : base(direction)
    {
        // Only the serialized Number is set. CarNumber stays null until SetCarNumber is called.
        Number = number;
    }

    [JsonProperty]
    public string? Number { get; private set; }

    /// <summary>
    /// Sets both values so the serialized number and the edited text agree.
    /// </summary>
    public void SetCarNumber(string number)
    {
        Number = number;
        CarNumber = number;
    }

    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        if (propertyName == nameof(CarNumber))
        {
            // Number follows only non-blank text, so clearing the field keeps the last number.
            if (!string.IsNullOrWhiteSpace(CarNumber)) Number = CarNumber;
        }
    }
}

public class LicensePlateRecognitionTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.LicensePlateRecognition;

    public LicensePlateRecognitionTrigger(IAnalyticsEventTriggerSettings triggerSettings)
    {
        CurrentSetting = triggerSettings;

        // One default instance of each variant, all starting with MovingDirection.Unknown and no
        // group, country or number selected.
        RecognitionSetting[] settings =
        [
            new AllCarGroupsRecognitionSettings(), new KnownCarsExcludingGroupsSettings(),
            new AnyCarsExcludingGroupsSettings(), new CarRecognitionSettings(), new NumberNotRecognizedSettings(),
            new CarDetectedSettings(), new CarFromCountrySettings()
        ];
        AvailableSettings.FillWith(settings, (_, _) => true);
    }

    public void SetCanUseNewDirections(bool canUseNewDirections)
    {
        // The flag only changes what FilteredDirections returns. It does not reset a Direction
        // that is already chosen.
        foreach (var setting in AvailableSettings.OfType<RecognitionWithDirectionSetting>())
        {
            setting.CanUseNewDirections = canUseNewDirections;
        }
    }
}

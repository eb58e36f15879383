/*
 * Filters a list of car number events. FilterAll takes the base class's verdict and then requires
 * the item to be a CarNumberEventViewModel that passes six more checks. Three are text matches on
 * country, model and owner; three are switches for alarm-only, not-recognized and not-found
 * events. Each text check reads a FilteredMessage that the constructor creates and hands to
 * SubscribeOnFilter. When Count or one of the three switches changes, OnPropertyChanged calls
 * CallRefresh so the list is filtered again.
 */
using System.Windows;
using GongSolutions.Wpf.DragDrop;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed.NumbersBase;

namespace TelreRex.EventFeed.Views;

public partial class CarNumberListView : NumberListViewBaseControl
{
    /// <summary>
    /// ModelFilter is only stored for bindings. FilteringModel reads FilterMessageModel.Text
    /// instead, so setting this property alone changes no filter result.
    /// </summary>
    public static readonly DependencyProperty ModelFilterProperty =
        DependencyProperty.Register(nameof(ModelFilter), typeof(string), typeof(CarNumberListView),
            new PropertyMetadata(null));

    public static readonly DependencyProperty ShowItemDetailedInformationProperty =
        DependencyProperty.Register(nameof(ShowItemDetailedInformation), typeof(bool), typeof(CarNumberListView),
            new PropertyMetadata(false));

    /// <summary>
    /// OnlyActualView starts true, while every other flag registered here starts false.
    /// </summary>
    public static readonly DependencyProperty OnlyActualViewProperty =
        DependencyProperty.Register(nameof(OnlyActualView), typeof(bool), typeof(CarNumberListView),
            new PropertyMetadata(true));

    public static readonly DependencyProperty ShowParkingInformationProperty =
        DependencyProperty.Register(nameof(ShowParkingInformation), typeof(bool), typeof(CarNumberListView),
            new PropertyMetadata(false));

    public static readonly DependencyProperty ShowRuleInformationProperty =
        DependencyProperty.Register(nameof(ShowRuleInformation), typeof(bool), typeof(CarNumberListView),
            new PropertyMetadata(false));

    public static readonly DependencyProperty ShowOnlyAlarmCarProperty =
        DependencyProperty.Register(nameof(ShowOnlyAlarmCar), typeof(bool), typeof(CarNumberListView),
            new PropertyMetadata(false));

    public static readonly DependencyProperty ShowNotRecognizedProperty =
        DependencyProperty.Register(nameof(ShowNotRecognized), typeof(bool), typeof(CarNumberListView),
            new PropertyMetadata(false));

    public static readonly DependencyProperty ShowNotFoundProperty =
        DependencyProperty.Register(nameof(ShowNotFound), typeof(bool), typeof(CarNumberListView),
            new PropertyMetadata(false));

    public CarNumberListView()
    {
        InitializeComponent();

        // The three FilteredMessage objects must exist before SubscribeOnFilter receives them.
        // Their properties are get-only, so the constructor is the one place they are set.
        FilterMessageModel = new FilteredMessage();
        FilterMessageOwner = new FilteredMessage();
        FilterMessageCountry = new FilteredMessage();

        SubscribeOnFilter(FilterMessageModel);
        SubscribeOnFilter(FilterMessageOwner);
        SubscribeOnFilter(FilterMessageCountry);
    }

    public string ModelFilter
    {
        get => (string)GetValue(ModelFilterProperty);
        set => SetValue(ModelFilterProperty, value);
    }


    public bool ShowItemDetailedInformation
    {
        get => (bool)GetValue(ShowItemDetailedInformationProperty);
        set => SetValue(ShowItemDetailedInformationProperty, value);
    }

    public bool OnlyActualView
    {
        get => (bool)GetValue(OnlyActualViewProperty);
        set => SetValue(OnlyActualViewProperty, value);
    }

    public bool ShowParkingInformation
    {
        get => (bool)GetValue(ShowParkingInformationProperty);
        set => SetValue(ShowParkingInformationProperty, value);
    }

    public bool ShowRuleInformation
    {
        get => (bool)GetValue(ShowRuleInformationProperty);
        set => SetValue(ShowRuleInformationProperty, value);
    }

    public bool ShowOnlyAlarmCar
    {
        get => (bool)GetValue(ShowOnlyAlarmCarProperty);
        set => SetValue(ShowOnlyAlarmCarProperty, value);
    }

    public bool ShowNotRecognized
    {
        get => (bool)GetValue(ShowNotRecognizedProperty);
        set => SetValue(ShowNotRecognizedProperty, value);
    }

    public bool ShowNotFound
    {
        get => (bool)GetValue(ShowNotFoundProperty);
        set => SetValue(ShowNotFoundProperty, value);
    }

    public FilteredMessage FilterMessageCountry { get; }

    public FilteredMessage FilterMessageModel { get; }

    public FilteredMessage FilterMessageOwner { get; }

    /// <summary>
    /// Every item passes while the model text is empty or its FilteredMessage is inactive.
    /// Otherwise only a CarNumberEventViewModel with CarProperties and a matching model passes.
    /// Example: with IsActive true and Text "abc", an event whose CarProperties is null returns
    /// false.
    /// </summary>
    private bool FilteringModel(object o)
    {
        var filter = FilterMessageModel.Text;
        if (string.IsNullOrEmpty(filter) || !FilterMessageModel.IsActive)
        {
            return true;
        }

        if (o is CarNumberEventViewModel carNumber)
        {
            if (carNumber.CarProperties != null)
            {
                if (ModelContains(carNumber.CarProperties.Model, filter))
                {
                    return true;
                }
            }
        }

        return false;
    }

    private static bool ModelContains(CarModel? carModel, string text)
    {
        // The null-conditional call yields null for a missing model, and comparing with true turns
        // that null into false.
        return carModel?.Readable.ContainsIgnoreCase(text) == true;
    }

    private bool FilteringCountry(object o)
    {
        var filter = FilterMessageCountry.Text;
        if (string.IsNullOrEmpty(filter) || !FilterMessageCountry.IsActive)
        {
            return true;
        }

        if (o is CarNumberEventViewModel carNumber)
        {
            // While the country filter is active, an event with no Country fails here, for the
            // same null-to-false reason as ModelContains.
            if (carNumber.Country?.Alpha2Name.ContainsIgnoreCase(filter) == true)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same pattern as FilteringModel, applied to CarProperties.Owner through OwnerContains.
    /// </summary>
    private bool FilterOwner(object o)
    {
        var filter = FilterMessageOwner.Text;
        if (string.IsNullOrEmpty(filter) || !FilterMessageOwner.IsActive)
        {
            return true;
        }

        if (o is CarNumberEventViewModel carNumber)
        {
            if (carNumber.CarProperties != null)
            {
                if (OwnerContains(carNumber.CarProperties.Owner, filter))
                {
                    return true;
                }
            }
        }

        return false;
    }

    private static bool OwnerContains(CarOwner? owner, string text)
    {
        return owner?.Readable.ContainsIgnoreCase(text) == true;
    }

    protected override bool FilterAll(object o)
    {
        // base.FilterAll runs for every item, but an item that is not a CarNumberEventViewModel is
        // then rejected even when the base passes it.
        var result = base.FilterAll(o);
        if (o is CarNumberEventViewModel carNumber)
        {
            // The && chain stops at the first check that fails, so later predicates run only for
            // items the earlier ones kept. The type guards inside the three switch checks never
            // trigger when called from here.
            if (result &&
                FilteringCountry(carNumber) &&
                FilteringModel(carNumber) &&
                FilterOwner(carNumber) &&
                FilterOnlyAlarm(carNumber) &&
                FilterNotRecognized(carNumber) &&
                FilterNotFound(carNumber))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// With ShowOnlyAlarmCar false every item passes; with it true, only events carrying AlarmData
    /// stay visible.
    /// </summary>
    private bool FilterOnlyAlarm(object o)
    {
        if (o is not CarNumberEventViewModel carNumber)
        {
            return true;
        }

        if (!ShowOnlyAlarmCar)
        {
            return true;
        }

        return carNumber.AlarmData != null;
    }

    /// <summary>
    /// Unlike the alarm switch, this one hides by default: while ShowNotRecognized is false, an
    /// event whose State is exactly a NotRecognizedState is dropped.
    /// </summary>
    private bool FilterNotRecognized(object o)
    {
        if (o is not CarNumberEventViewModel carNumber)
        {
            return true;
        }

        if (ShowNotRecognized)
        {
            return true;
        }

        // GetType compares the exact runtime type, so a type derived from NotRecognizedState would
        // still pass. State must be non-null when this line runs.
        return carNumber.State.GetType() != typeof(NotRecognizedState);
    }

    private bool FilterNotFound(object o)
    {
        if (o is not CarNumberEventViewModel carNumber)
        {
            return true;
        }

        if (ShowNotFound)
        {
            return true;
        }

        // Same exact-type rule as FilterNotRecognized, applied to NotFoundState.
        return carNumber.State.GetType() != typeof(NotFoundState);
    }

    /// <summary>
    /// Other dependency properties of this control, such as ShowParkingInformation, do not trigger
    /// CallRefresh here.
    /// </summary>
    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        // A refresh runs when Count changes, when either Show flag changes in any direction, and
        // when ShowOnlyAlarmCar changes in any direction.
        if (ReferenceEquals(e.Property, CountProperty)
            || ReferenceEquals(e.Property, ShowOnlyAlarmCarProperty)
            || ReferenceEquals(e.Property, ShowNotRecognizedProperty)
            || ReferenceEquals(e.Property, ShowNotFoundProperty))
        {
            CallRefresh();
        }
    }
}

/*
 * Drives a dialog that registers a car: a plate number and country, plus an optional owner, model,
 * colour and set of groups, sent through AddNewCarLogic. The dialog's result goes to whoever waits
 * on the view model. On initialization it loads owners, groups, models and colours one after
 * another, then derives the brand list and the checkable group entries from them. Owner, model and
 * colour each have an inline sub-form: an Input command opens it, Cancel clears and closes it, and
 * Add sends a request while IsFrozen is set, stores the returned item, then clears and closes the
 * form. Apply is allowed only while no sub-form is open and finishes through CloseWait with the
 * returned result, while Close finishes with null. Every request passes the token of one Lifetime,
 * which is disposed when the view model closes.
 */
using Catel.Data;
using Catel.MVVM;

using TelreRex.Client.SDK;
using TelreRex.ClientCore.ViewModels;
using TelreRex.Client.ViewModels;
using TelreRex.UICommon;
using TelreRex.UICommon.Helpers;

using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Collections.Generic;

namespace TelreRex.EventFeed.ViewModels;

public class AddNewCarViewModel : WaitableViewModel<AddNumberResult>
{
    /// <summary>
    /// The short form of the registrations below: a property of this class and its default value.
    /// </summary>
    private static PropertyData RegisterProperty<TValue>(System.Linq.Expressions.Expression<Func<AddNewCarViewModel, TValue>> propertyExpression, TValue defaultValue = default)
        => RegisterProperty<AddNewCarViewModel, TValue>(propertyExpression, (object)defaultValue);

    public static readonly PropertyData ErrorProperty = RegisterProperty<AddNewCarViewModel, string>(x => x.Error, defaultValue: string.Empty);
    public static readonly PropertyData NumberProperty = RegisterProperty(x => x.Number);
    public static readonly PropertyData CountryProperty = RegisterProperty(x => x.Country);
    /// <summary>
    /// The brush starts as the helper's default colour, so a new colour can be added even if no
    /// swatch was ever picked.
    /// </summary>
    public static readonly PropertyData BrushProperty = RegisterProperty(x => x.Brush, defaultValue: ColorHelper.SolidColorBrush(ColorHelper.DefaultColor));
    public static readonly PropertyData SelectedOwnerProperty = RegisterProperty(x => x.SelectedOwner);
    public static readonly PropertyData SelectedModelProperty = RegisterProperty(x => x.SelectedModel);
    public static readonly PropertyData AvailableOwnersProperty = RegisterProperty(x => x.AvailableOwners);
    public static readonly PropertyData AvailableGroupsProperty = RegisterProperty(x => x.AvailableGroups);
    public static readonly PropertyData AvailableModelsProperty = RegisterProperty(x => x.AvailableModels);
    public static readonly PropertyData AvailableColorsProperty = RegisterProperty(x => x.AvailableColors);
    public static readonly PropertyData AvailableBrandsProperty = RegisterProperty(x => x.AvailableBrands);
    public static readonly PropertyData SelectedGroupsProperty = RegisterProperty(x => x.SelectedGroups);
    public static readonly PropertyData SelectedColorProperty = RegisterProperty(x => x.SelectedColor);
    public static readonly PropertyData InputOwnerShowingProperty = RegisterProperty(x => x.InputOwnerShowing);
    public static readonly PropertyData NewFirstNameProperty = RegisterProperty(x => x.NewFirstName, defaultValue: string.Empty);
    public static readonly PropertyData NewMiddleNameProperty = RegisterProperty(x => x.NewMiddleName, defaultValue: string.Empty);
    public static readonly PropertyData NewLastNameProperty = RegisterProperty(x => x.NewLastName, defaultValue: string.Empty);
    public static readonly PropertyData InputModelShowingProperty = RegisterProperty(x => x.InputModelShowing);
    public static readonly PropertyData NewBrandProperty = RegisterProperty(x => x.NewBrand, defaultValue: string.Empty);
    public static readonly PropertyData NewModelProperty = RegisterProperty(x => x.NewModel, defaultValue: string.Empty);
    public static readonly PropertyData InputColorShowingProperty = RegisterProperty(x => x.InputColorShowing);
    public static readonly PropertyData NewColorProperty = RegisterProperty(x => x.NewColor);
    public static readonly PropertyData IsFrozenProperty = RegisterProperty(x => x.IsFrozen);
    public static readonly PropertyData IsColorsExpandedProperty = RegisterProperty(x => x.IsColorsExpanded);

    public CarColor? SelectedColor { get => GetValue<CarColor?>(SelectedColorProperty); set => SetValue(SelectedColorProperty, value); }
    public string? NewColor { get => GetValue<string?>(NewColorProperty); set => SetValue(NewColorProperty, value); }
    public bool InputColorShowing { get => GetValue<bool>(InputColorShowingProperty); private set => SetValue(InputColorShowingProperty, value); }

    public string? NewModel { get => GetValue<string?>(NewModelProperty); set => SetValue(NewModelProperty, value); }
    public string? NewBrand { get => GetValue<string?>(NewBrandProperty); set => SetValue(NewBrandProperty, value); }
    public bool InputModelShowing { get => GetValue<bool>(InputModelShowingProperty); private set => SetValue(InputModelShowingProperty, value); }

    public bool IsFrozen { get => GetValue<bool>(IsFrozenProperty); private set => SetValue(IsFrozenProperty, value); }

    public string? NewLastName { get => GetValue<string?>(NewLastNameProperty); set => SetValue(NewLastNameProperty, value); }
    public string? NewMiddleName { get => GetValue<string?>(NewMiddleNameProperty); set => SetValue(NewMiddleNameProperty, value); }
    public string? NewFirstName { get => GetValue<string?>(NewFirstNameProperty); set => SetValue(NewFirstNameProperty, value); }
    public bool InputOwnerShowing { get => GetValue<bool>(InputOwnerShowingProperty); private set => SetValue(InputOwnerShowingProperty, value); }
    public ObservableCollection<SelectableCarGroup> SelectedGroups { get => GetValue<ObservableCollection<SelectableCarGroup>>(SelectedGroupsProperty); private set => SetValue(SelectedGroupsProperty, value); }
    public ObservableCollection<CarOwner> AvailableOwners { get => GetValue<ObservableCollection<CarOwner>>(AvailableOwnersProperty); private set => SetValue(AvailableOwnersProperty, value); }
    public ObservableCollection<CarGroup> AvailableGroups { get => GetValue<ObservableCollection<CarGroup>>(AvailableGroupsProperty); private set => SetValue(AvailableGroupsProperty, value); }
    public ObservableCollection<string> AvailableBrands { get => GetValue<ObservableCollection<string>>(AvailableBrandsProperty); private set => SetValue(AvailableBrandsProperty, value); }
    public ObservableCollection<CarModel> AvailableModels { get => GetValue<ObservableCollection<CarModel>>(AvailableModelsProperty); private set => SetValue(AvailableModelsProperty, value); }
    public ObservableCollection<CarColor> AvailableColors { get => GetValue<ObservableCollection<CarColor>>(AvailableColorsProperty); private set => SetValue(AvailableColorsProperty, value); }

    public CarModel? SelectedModel { get => GetValue<CarModel?>(SelectedModelProperty); set => SetValue(SelectedModelProperty, value); }
    public CarOwner? SelectedOwner { get => GetValue<CarOwner?>(SelectedOwnerProperty); set => SetValue(SelectedOwnerProperty, value); }
    public SolidColorBrush Brush { get => GetValue<SolidColorBrush>(BrushProperty); private set => SetValue(BrushProperty, value); }

    public string? Number { get => GetValue<string?>(NumberProperty); set => SetValue(NumberProperty, value); }
    public Country? Country { get => GetValue<Country?>(CountryProperty); set => SetValue(CountryProperty, value); }

    public string Error { get => GetValue<string>(ErrorProperty); private set => SetValue(ErrorProperty, value); }

    /// <summary>
    /// Fixed at construction, so the number stays editable only when the logic supplied none.
    /// </summary>
    public bool CanEditNumber { get; }

    public Command ApplyCommand { get; }
    public Command CloseCommand { get; }
    public Command<SolidColorBrush> ChangeColorCommand { get; }
    public Command<SelectableCarGroup> SelectGroupCommand { get; }

    
    public Command InputNewOwnerCommand { get; }
    public Command AddNewOwnerCommand { get; }
    public Command CancelNewOwnerCommand { get; }

    public Command InputNewModelCommand { get; }
    public Command AddNewModelCommand { get; }
    public Command CancelNewModelCommand { get; }

    public Command InputNewColorCommand { get; }
    public Command AddNewColorCommand { get; }
    public Command CancelNewColorCommand { get; }

    public bool IsColorsExpanded { get => GetValue<bool>(IsColorsExpandedProperty); set => SetValue(IsColorsExpandedProperty, value); }

    /// <summary>
    /// Its Token is passed to every load and add request in this class; it is disposed in
    /// CloseAsync.
    /// </summary>
    private Lifetime Lifetime { get; } = new();
    private AddNewCarLogic AddLogic { get; }

    /// <summary>
    /// The country list is built once per view model and never changes, so it needs no change
    /// notification.
    /// </summary>
    public IReadOnlyList<Country> AvailableCountries { get; } = Countries.AllCountries();

    public AddNewCarViewModel(AddNewCarLogic addLogic)
    {
        AddLogic = addLogic ?? throw new ArgumentNullException(nameof(addLogic));

        // These assignments run before any command exists, which is why OnPropertyChanged must use
        // ApplyCommand with a null check.
        Number = AddLogic.Number;
        Country = AddLogic.Country;
        CanEditNumber = Number == null;

        CloseCommand = new(Close);
        // The Apply task is handed to TaskWatcher with a failure message rather than awaited,
        // since a command action cannot await; CanApplyChanges gates when the button is enabled.
        ApplyCommand = new(() => TaskWatcher.Watch(ApplyChangesAsync(), "Apply changes failed!"), CanApplyChanges);
        ChangeColorCommand = new(ChangeColor);
        SelectGroupCommand = new(SelectGroup);

        InputNewOwnerCommand = new(InputNewOwner);
        CancelNewOwnerCommand = new(CancelNewOwner);
        AddNewOwnerCommand = new(AddNewOwner, CanAddNewOwner);

        InputNewModelCommand = new(InputNewModel);
        CancelNewModelCommand = new(CancelNewModel);
        AddNewModelCommand = new(AddNewModel, CanAddNewModel);

        InputNewColorCommand = new(InputNewColor);
        CancelNewColorCommand = new(CancelNewColor);
        AddNewColorCommand = new(AddNewColor, CanAddNewColor);

        // Catel validation runs as soon as properties change instead of waiting for the first
        // save.
        DeferValidationUntilFirstSaveCall = false;
    }

    /// <summary>
    /// At least one non-blank name part is enough; for example, only a last name typed gives a
    /// request whose first and middle names are empty strings.
    /// </summary>
    private bool CanAddNewOwner()
        => !string.IsNullOrWhiteSpace(NewFirstName) ||
           !string.IsNullOrWhiteSpace(NewMiddleName) ||
           !string.IsNullOrWhiteSpace(NewLastName);

    /// <summary>
    /// async void, so every failure has to be caught here: an AnalyticsException shows its own
    /// message, anything else shows a fixed generic message, and the finally block always clears
    /// the freeze.
    /// </summary>
    private async void AddNewOwner()
    {
        try
        {
            Freeze();

            var request = new AddCarOwner(NewFirstName, NewMiddleName, NewLastName);

            // On success the new owner is appended and selected; on failure the typed names stay
            // in place and the sub-form stays open.
            var newOwner = await AddLogic.AddOwnerAsync(request, Lifetime.Token);

            AvailableOwners.Add(newOwner);
            SelectedOwner = newOwner;

            // CancelNewOwner clears the names again and hides the sub-form, so the success path
            // ends in the same state as a cancel.
            ClearOwnerName();
            CancelNewOwner();
        }
        catch (AnalyticsException ex)
        {
            SetReport(ex.Message);
        }
        catch (Exception)
        {
            SetReport("Произошла непредвиденная ошибка");
        }
        finally
        {
            UnFreeze();
        }
    }

    private void CancelNewOwner()
    {
        ClearOwnerName();
        InputOwnerShowing = false;
    }

    private void InputNewOwner()
    {
        InputOwnerShowing = true;
    }

    private void ClearOwnerName()
    {
        NewFirstName = string.Empty;
        NewMiddleName = string.Empty;
        NewLastName = string.Empty;
    }

    /// <summary>
    /// Only the brand is required, so a model can be added with an empty model name.
    /// </summary>
    private bool CanAddNewModel() => !string.IsNullOrWhiteSpace(NewBrand);

    private async void AddNewModel()
    {
        try
        {
            Freeze();

            // Reuses an already loaded model whose brand and model strings are exactly equal,
            // matched case-sensitively, so no duplicate request is sent; otherwise the server
            // creates one.
            var exist = AvailableModels.FirstOrDefault(x => x.Brand == NewBrand && x.Model == NewModel);

            if (exist == null)
            {
                var request = new AddCarModel(NewBrand, NewModel);

                var newModel = await AddLogic.AddModelAsync(request, Lifetime.Token);

                AvailableModels.Add(newModel);

                SelectedModel = newModel;
            }
            else
                SelectedModel = exist;

            // Both branches clear the inputs and close the sub-form; a model added this way does
            // not update AvailableBrands, which is filled only during loading.
            ClearModel();
            CancelNewModel();
        }
        catch (AnalyticsException ex)
        {
            SetReport(ex.Message);
        }
        catch (Exception)
        {
            SetReport("Произошла непредвиденная ошибка");
        }
        finally
        {
            UnFreeze();
        }
    }

    private void CancelNewModel()
    {
        ClearModel();
        InputModelShowing = false;
    }

    private void InputNewModel()
    {
        InputModelShowing = true;
    }

    private void ClearModel()
    {
        NewBrand = string.Empty;
        NewModel = string.Empty;
    }

    private bool CanAddNewColor() => !string.IsNullOrWhiteSpace(NewColor);

    private async void AddNewColor()
    {
        // The request is built from the typed name and the chosen brush. With a blank name, the
        // method returns before freezing, sends nothing and leaves the input open.
        if (string.IsNullOrWhiteSpace(NewColor)) return;

        try
        {
            Freeze();

            // Packs the brush colour as ARGB into one 32-bit value: A=255, R=0x10, G=0x20, B=0x30
            // gives 0xFF102030; the int shift of an alpha of 128 or more goes negative, and the
            // uint cast keeps the same bits.
            var color = Brush.Color;
            var request = new AddCarColor(NewColor, (uint)(color.A << 24 | color.R << 16 | color.G << 8 | color.B));

            var newColor = await AddLogic.AddColorAsync(request, Lifetime.Token);

            // The new colour is appended to the list; SelectedColor is left as it was.
            AvailableColors.Add(newColor);

            ClearColor();
            CancelNewColor();
        }
        catch (AnalyticsException ex)
        {
            SetReport(ex.Message);
        }
        catch (Exception)
        {
            SetReport("Произошла непредвиденная ошибка");
        }
        finally
        {
            UnFreeze();
        }
    }

    private void CancelNewColor()
    {
        ClearColor();
        InputColorShowing = false;
    }

    private void InputNewColor()
    {
        InputColorShowing = true;
    }

    private void ClearColor()
    {
        NewColor = string.Empty;
    }

    private void UnFreeze()
    {
        IsFrozen = false;
    }

    /// <summary>
    /// Views can bind to IsFrozen to block input while an add request is pending.
    /// </summary>
    private void Freeze()
    {
        IsFrozen = true;
    }

    /// <summary>
    /// The data load is started without being awaited, so base initialization finishes while the
    /// lists are still null; each list appears as its request completes.
    /// </summary>
    protected override Task InitializeAsync()
    {
        RequestAllDataAsync();

        return base.InitializeAsync();
    }

    /// <summary>
    /// Loads run one after another, so an AnalyticsException keeps whatever lists were already
    /// assigned and shows its message, while any other exception closes the dialog with a null
    /// result.
    /// </summary>
    private async void RequestAllDataAsync()
    {
        try
        {
            ClearReport();

            var filler = AddLogic.GetInfoFiller();

            var owners = await filler.FillCarOwnersAsync(Lifetime.Token);
            AvailableOwners = owners;

            var groups = await filler.FillCarGroupsAsync(Lifetime.Token);
            AvailableGroups = groups;

            var models = await filler.FillCarModelsAsync(Lifetime.Token);
            AvailableModels = models;

            var colors = await filler.FillCarColorsAsync(Lifetime.Token);
            AvailableColors = colors;

            // Brands and group entries are derived only after models and groups have both loaded
            // successfully.
            AvailableBrands = GetBrands(AvailableModels);

            SelectedGroups = filler.CreateGroups(AvailableGroups);
        }
        catch (AnalyticsException ex)
        {
            SetReport(ex.Message);
        }
        catch (Exception)
        {
            Close();
        }
    }

    /// <summary>
    /// Keeps each non-blank brand once, in order of first appearance: brands "A", "B", "A", ""
    /// yield "A", "B".
    /// </summary>
    private static ObservableCollection<string> GetBrands(IEnumerable<CarModel> availableModels)
    {
        return new ObservableCollection<string>(availableModels
            .GroupBy(x => x.Brand)
            .Where(x => !string.IsNullOrWhiteSpace(x.Key))
            .Select(x => x.Key));
    }

    /// <summary>
    /// Apply needs a non-blank number and a country, and is blocked while any owner, model or
    /// colour sub-form is open.
    /// </summary>
    private bool CanApplyChanges()
        => !string.IsNullOrWhiteSpace(Number) &&
            Country != null &&
            !InputOwnerShowing &&
            !InputModelShowing &&
            !InputColorShowing;

    /// <summary>
    /// Toggling the flag is all that selecting does; GetNewCarProperties reads IsChecked when Apply
    /// runs.
    /// </summary>
    private static void SelectGroup(SelectableCarGroup group)
    {
        group.IsChecked = !group.IsChecked;
    }

    /// <summary>
    /// On success the dialog closes with the server's result; on any failure the message is shown
    /// and the dialog stays open so the user can retry.
    /// </summary>
    private async Task ApplyChangesAsync()
    {
        try
        {
            ClearReport();

            var result = GetNewCarProperties();

            var deviceInfo = await AddLogic.AddCarAsync(result, Lifetime.Token);

            CloseWait(deviceInfo);
        }
        catch (AnalyticsException ex)
        {
            SetReport(ex.Message);
        }
        catch (Exception)
        {
            SetReport("Произошла непредвиденная ошибка");
        }
    }

    private AddCarProperties GetNewCarProperties()
    {
        var countryCode = Country?.Alpha2Name;
        // A missing country throws here; ApplyChangesAsync catches it as a general exception and
        // shows the generic message.
        if(countryCode == null) throw new ArgumentNullException("country");

        // Takes the IDs of checked entries only; OfType also drops entries whose Group is null.
        var groups = SelectedGroups
            .Where(x => x.IsChecked)
            .Select(x => x.Group)
            .OfType<CarGroup>()
            .Select(x => x.ID)
            .ToList();

        // Owner, model and colour are optional and go as null IDs when nothing is selected; the
        // fifth argument is always an empty string.
        var properties = new AddCarProperties(new CarNumber(Number, countryCode),
                                              SelectedOwner?.ID,
                                              SelectedModel?.ID,
                                              SelectedColor?.ID,
                                              string.Empty,
                                              groups);

        return properties;
    }

    private void ClearReport() => Error = string.Empty;
    private void SetReport(string error) => Error = error;

    /// <summary>
    /// A null result tells the waiter that no car was added.
    /// </summary>
    private void Close() => CloseWait(null);

    /// <summary>
    /// Swapping the brush changes the colour the next AddNewColor will send, and collapsing the
    /// palette closes the picker after a choice.
    /// </summary>
    private void ChangeColor(SolidColorBrush brush)
    {
        Brush = brush;
        IsColorsExpanded = false;
    }

    protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);

        // The Apply enabled state is refreshed only for these four properties; Number and Country
        // feed CanApplyChanges directly.
        if (e.PropertyName == NumberProperty.Name) ApplyCommand?.RaiseCanExecuteChanged();

        if (e.PropertyName == CountryProperty.Name) ApplyCommand?.RaiseCanExecuteChanged();

        if (e.PropertyName == SelectedModelProperty.Name) ApplyCommand?.RaiseCanExecuteChanged();

        if (e.PropertyName == SelectedOwnerProperty.Name) ApplyCommand?.RaiseCanExecuteChanged();
    }

    protected override Task CloseAsync()
    {
        // Disposed before base closing, ending the Lifetime whose token all of this view model's
        // requests received.
        Lifetime.Dispose();

        return base.CloseAsync();
    }
}

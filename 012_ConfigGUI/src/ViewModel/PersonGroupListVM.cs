/*
 * Wraps an analytics-SDK PersonGroup as a bindable list item. The model constructor copies the
 * group's colour, name and ID into observable properties. The UI edits those properties, and
 * GetGroupList later builds a fresh PersonGroup from them. Whenever a Brush change is reported,
 * the numeric Color is recomputed so the two stay in step.
 */
using ConfigGUI.Utils;
using ConfigGUI.ViewModel.Base;
using TelreRex.Analytics.SDK;
using RendaTra;
using System;
using System.Windows.Input;

namespace ConfigGUI.ViewModel;

public class PersonGroupListVM : ViewModelBase
{
    public ICommand ChangeColorCommand { get; }

    private PersonGroup model;
    /// <summary>
    /// Static factory with the same effect as the model constructor, handy as a method group in
    /// conversions.
    /// </summary>
    public static PersonGroupListVM Convert(PersonGroup group)
    {
        return new PersonGroupListVM(group);
    }

    /// <summary>
    /// Returns a new PersonGroup rather than the stored Model, so edits reach the caller only
    /// through this copy. The colour is taken from Brush.Color, not from the Color property. An
    /// item with no Model yields null.
    /// </summary>
    public PersonGroup GetGroupList()
    {
        if (Model == null)
            return null;
        return new PersonGroup()
        {
            Color = ColorHelper.ColorToUInt(Brush.Color),
            Name = Name,
            ID = Id
        };
    }

    public PersonGroupListVM()
    {
        ChangeColorCommand = new RelayCommand<System.Windows.Media.SolidColorBrush>(ChangeColor);

        // Name has not been assigned at this point, so ToSort always starts false for an item
        // built this way.
        ToSort = Name == "Новая группа";
    }

    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        // Setting Color reports "Color", not "Brush", so this branch does not re-enter itself.
        if (propertyName == "Brush")
        {
            Color = ColorHelper.ConvertToInt(Brush);
        }
    }

    public PersonGroupListVM(PersonGroup model)
    {
        Model = model;

        if (Model != null)
        {
            Brush = ColorHelper.SolidColorBrush(Model.Color);
            // A frozen brush is immutable, so a colour change must replace Brush, as ChangeColor
            // does, rather than edit this instance.
            Brush.Freeze();

            Name = Model.Name;
            Id = Model.ID;
        }

        ChangeColorCommand = new RelayCommand<System.Windows.Media.SolidColorBrush>(ChangeColor);

        // ToSort is true only when the group's name equals "Новая группа" exactly.
        ToSort = Name == "Новая группа";
    }

    private void ChangeColor(System.Windows.Media.SolidColorBrush brush)
    {
        Brush = brush;
    }

    private bool _toSort;
    public bool ToSort
    {
        get => _toSort;
        set => RaisePropertyChanged(ref _toSort, value, nameof(ToSort));
    }
    public PersonGroup Model
    {
        get => model;
        set => RaisePropertyChanged(ref model, value, nameof(Model));
    }

    private System.Windows.Media.SolidColorBrush _brush;
    public System.Windows.Media.SolidColorBrush Brush
    {
        get => _brush;
        set => RaisePropertyChanged(ref _brush, value, nameof(Brush));
    }

    private string _name;
    public string Name
    {
        get => _name;
        set => RaisePropertyChanged(ref _name, value, nameof(Name));
    }


    private string _id;
    public string Id
    {
        get => _id;
        set => RaisePropertyChanged(ref _id, value, nameof(Id));
    }

    private uint _color;
    public uint Color
    {
        get => _color;
        set => RaisePropertyChanged(ref _color, value, nameof(Color));
    }

    /// <summary>
    /// Nullable, so it can hold an unset state besides true and false.
    /// </summary>
    private bool? _isChecked;
    public bool? IsChecked
    {
        get => _isChecked;
        set => RaisePropertyChanged(ref _isChecked, value, nameof(IsChecked));
    }
}

/*
 * A bindable row pairing a title with a selection flag, raising change notification and handing
 * each assigned value to its owner's callback.
 */
using System;

namespace TelreRex.Configurator.ViewModels;

public class SelectableObjectWrapper : NotifyObject
{
    private bool _isSelected;
    private readonly Action<bool> _onSelectionChanged;

    public string Title { get; }

    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            SetProperty(ref _isSelected, value);
            // Runs on every assignment, even an unchanged value.
            _onSelectionChanged(value);
        }
    }

    public SelectableObjectWrapper(string title, Action<bool> onSelectionChanged)
    {
        _onSelectionChanged = onSelectionChanged;
        Title = title;
    }
}

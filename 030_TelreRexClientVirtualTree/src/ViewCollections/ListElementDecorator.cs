/*
 * Wraps one value so a list can track selection and editing for it. Selection and edit state come
 * from the wrapped value when it implements ISelectable, ICanSelectable or IEditable; otherwise
 * private fields hold them. Setting IsSelected raises IsSelectedChanged, then PropertyChanged.
 * Edit calls reach only an IEditable value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace TelreRex.Client.VirtualTree.ViewCollections;

public class ListElementDecorator<T> : ISelectableDecorator<T>
{
    private readonly T                   _value;
    private          bool                _isSelected;
    private          bool                _canEdit;
    private          bool                _canSelected = true;

    public ListElementDecorator()
    {
        _value = default!;
    }

    public ListElementDecorator(T source)
    {
        _value = source;
    }

    public T Value => _value;

    /// <summary>
    /// Compares against default(T), so a wrapped 0 for int, or null for a reference type, counts as
    /// no value.
    /// </summary>
    public bool HasValue => !EqualityComparer<T>.Default.Equals(_value, default!);

    public event EventHandler<bool>? IsSelectedChanged;

    private void OnIsSelectedChanged(bool value)
    {
        IsSelectedChanged?.Invoke(this, value);
    }

    /// <summary>
    /// Without ICanSelectable, selection is allowed because the field starts true.
    /// </summary>
    public bool CanSelected => (Value as ICanSelectable)?.CanSelected ?? _canSelected;

    public bool IsSelected
    {
        get => (Value as ISelectable)?.IsSelected ?? _isSelected;
        set
        {
            // Compares against the getter's result, so a wrapped item's own state counts.
            if (value.Equals(IsSelected))
                return;

            // The field is updated even when the write to the value is skipped.
            if (Value is ISelectable selectable && CanSelected)
                selectable.IsSelected = value;

            _isSelected = value;

            OnIsSelectedChanged(value);

            OnPropertyChanged(nameof(IsSelected));
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    private void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public override string ToString()
    {
        return Value?.ToString() ?? string.Empty;
    }

    public bool CanEdit
    {
        // Prefers the value's own CanEdit, so the setter takes effect only for non-IEditable
        // values.
        get => (_value as IEditable)?.CanEdit ?? _canEdit;
        set{
            _canEdit = value;
            OnPropertyChanged(nameof(CanEdit));
        }
    }

    /// <summary>
    /// Reports the type parameter, not the runtime type: T as object wrapping a string gives
    /// object.
    /// </summary>
    public Type? ValueType => typeof(T);

    public void BeginEdit()
    {
        (_value as IEditable)?.BeginEdit();
    }

    public void EndEdit()
    {
        (_value as IEditable)?.EndEdit();
    }

    public void CancelEdit()
    {
        (_value as IEditable)?.CancelEdit();
    }
}

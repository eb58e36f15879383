/*
 * Provides an observable 2D point with a name, a middle flag, an editable flag and a Z index,
 * raising PropertyChanged on each real change. The coordinate setters ignore writes while
 * IsEditable is false. On a real change they also raise CoordsChanged with the previous position.
 * It converts implicitly to Point.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using JetBrains.Annotations;

namespace RendaTra;

[DebuggerDisplay("({X}; {Y})")]
public sealed class PointD: INotifyPropertyChanged
{
    private double _x;

    private double _y;

    private string _name = null!;

    private bool _isMiddle;

    private bool _isEditable;

    public double X
    {
        get => _x;
        set
        {
            if (IsEditable)
            {
                if(value.Equals(_x))
                    return;
                
                var oldX = _x;
                _x = value;
                OnPropertyChanged();
                // The event carries the position before the change. Example: for (3,4) with X set
                // to 7, the event carries (3,4) while the point is now (7,4).
                CoordsChanged?.Invoke(this, new(oldX, _y));
            }
        }
    }

    public string Name
    {
        get => _name;
        set 
        { 
            if(value.Equals(_name))
                return;
            _name = value;
            OnPropertyChanged();
        }
    }

    public double Y
    {
        get => _y;
        set
        {
            if (IsEditable)
            {
                if(value.Equals(_y))
                    return;

                var oldY = _y;
                _y = value;
                OnPropertyChanged();
                CoordsChanged?.Invoke(this, new(_x, oldY));
            }
        }
    }

    /// <summary>
    /// Raised only by the X and Y setters, after PropertyChanged.
    /// </summary>
    public event EventHandler<Point>? CoordsChanged;

    public bool IsMiddle
    {
        get => _isMiddle;
        set 
        {
            if(value.Equals(_isMiddle))
                return;
            _isMiddle = value;
            OnPropertyChanged();
            
        }
    }

    public bool IsEditable
    {
        get => _isEditable;
        set 
        {
            if(value.Equals(_isEditable))
                return;
            _isEditable = value;
            OnPropertyChanged();
            
        }
    }

    private int _zIndex;
    public int ZIndex
    {
        get => _zIndex;
        set 
        { 
            if(value.Equals(_zIndex))
                return;
            _zIndex = value;
            OnPropertyChanged();
        }
    }

    public PointD(double x, double y, bool isMiddle)
    {
        // IsEditable is set first so the X and Y setters accept the initial values. A starting
        // coordinate of 0 equals the default field value, so no event fires for it.
        IsEditable = true;
        X = x;
        Y = y;
        IsMiddle = isMiddle;
    }

    /// <summary>
    /// Builds a new Point from the current X and Y.
    /// </summary>
    public static implicit operator Point(PointD d) => new Point(d.X, d.Y);

    public event PropertyChangedEventHandler? PropertyChanged;

    [NotifyPropertyChangedInvocator]
    private void OnPropertyChanged([CallerMemberName] string? propertyName = null) => 
        PropertyChanged?.Invoke(this, new(propertyName));
}

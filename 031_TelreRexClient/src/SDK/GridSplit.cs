using System.Runtime.Serialization;

namespace TelreRex.Client.SDK;

/// <summary>
/// A pane of a workspace's layout: either a pane that holds a widget (Empty) or one split in two
/// (HorizontalSplit: Child1 above Child2; VerticalSplit: Child1 left of Child2), Coeff being
/// Child1's share. The panes that hold widgets, in order Child1 before Child2, are the widgets of the
/// workspace in its order.
/// </summary>
[DataContract(Namespace = "")]
public class GridSplit : NotifyObject
{
    private const double MinCoeff = 0.05;

    [DataMember(Name = nameof(SplitState))]
    private SplitState _splitState;

    [DataMember(Name = nameof(Coeff))]
    private double _coeff = 0.5;

    [DataMember(Name = nameof(Child1))]
    private GridSplit? _child1;

    [DataMember(Name = nameof(Child2))]
    private GridSplit? _child2;

    private GridSplit? _parent;

    public event EventHandler<GridSplitChangedArgs>? Changed;

    /// <summary>
    /// A pane for one widget.
    /// </summary>
    public static GridSplit CreateUnsplit() => new();

    /// <summary>
    /// A pane split in two.
    /// </summary>
    public static GridSplit CreateSplit(SplitState splitState, GridSplit child1, GridSplit child2, double coeff = 0.5)
    {
        var split = new GridSplit();
        split.SetChildren(splitState, child1, child2, coeff);
        return split;
    }

    public SplitState SplitState
    {
        get => _splitState;
        set
        {
            if (SetProperty(ref _splitState, value))
                OnChanged(this);
        }
    }

    public double Coeff
    {
        get => _coeff;
        set
        {
            if (SetProperty(ref _coeff, Math.Clamp(value, MinCoeff, 1 - MinCoeff)))
                OnChanged(this);
        }
    }

    public GridSplit? Child1
    {
        get => _child1;
        private set => SetProperty(ref _child1, value);
    }

    public GridSplit? Child2
    {
        get => _child2;
        private set => SetProperty(ref _child2, value);
    }

    public GridSplit? Parent => _parent;

    public bool IsLeaf => SplitState == SplitState.Empty || Child1 == null || Child2 == null;

    /// <summary>
    /// How many widgets the pane holds.
    /// </summary>
    public int CellCount => IsLeaf ? 1 : Child1!.CellCount + Child2!.CellCount;

    /// <summary>
    /// The panes that hold widgets, in the workspace's order.
    /// </summary>
    public IEnumerable<GridSplit> GetLeaves()
    {
        if (IsLeaf)
        {
            yield return this;
            yield break;
        }

        foreach (var leaf in Child1!.GetLeaves())
            yield return leaf;
        foreach (var leaf in Child2!.GetLeaves())
            yield return leaf;
    }

    /// <summary>
    /// Splits the pane in two, or makes it a widget's pane again (both children null).
    /// </summary>
    public void SetChildren(SplitState splitState, GridSplit? child1, GridSplit? child2, double coeff = 0.5)
    {
        if (_child1 != null)
            _child1.Changed -= Child_Changed;
        if (_child2 != null)
            _child2.Changed -= Child_Changed;

        var isSplit = splitState != SplitState.Empty && child1 != null && child2 != null;
        _coeff = Math.Clamp(coeff, MinCoeff, 1 - MinCoeff);
        Child1 = isSplit ? child1 : null;
        Child2 = isSplit ? child2 : null;
        _splitState = isSplit ? splitState : SplitState.Empty;
        Attach();
        OnPropertyChanged(nameof(Coeff));
        OnPropertyChanged(nameof(SplitState));
        OnChanged(this);
    }

    private void Attach()
    {
        if (_child1 != null)
        {
            _child1._parent = this;
            _child1.Changed += Child_Changed;
        }

        if (_child2 != null)
        {
            _child2._parent = this;
            _child2.Changed += Child_Changed;
        }
    }

    private void Child_Changed(object? sender, GridSplitChangedArgs e) => Changed?.Invoke(this, e);

    private void OnChanged(GridSplit source) => Changed?.Invoke(this, new GridSplitChangedArgs(source));

    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
        if (_child1 == null || _child2 == null)
        {
            _child1 = null;
            _child2 = null;
            _splitState = SplitState.Empty;
        }

        Attach();
    }
}

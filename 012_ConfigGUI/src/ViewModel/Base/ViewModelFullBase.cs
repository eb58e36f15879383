using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace ConfigGUI.ViewModel.Base;

/// <summary>
/// A view model bound to its view and its model. The view comes first, then the model
/// (OnModelInitalized), and OnViewInitalized once the view is loaded. Child view models are
/// disposed with this one.
/// </summary>
public abstract class ViewModelFullBase<TView, TModel> : ViewModelBase, IViewModel
    where TView : FrameworkElement
{
    private TModel _model = default!;

    public event EventHandler? ModelInitalized;
    public event EventHandler? ViewInitalized;

    public TView View { get; private set; } = null!;

    public TModel Model
    {
        get => _model;
        set
        {
            _model = value;
            OnModelInitalized();
        }
    }

    public ObservableCollection<ViewModelBase> ChildViewModels { get; } = [];

    /// <summary>
    /// The control that shows the view; the page navigates within it.
    /// </summary>
    public ContentControl ViewContainer { get; internal set; } = null!;

    /// <summary>
    /// Hands this view model the model and shows it in the view.
    /// </summary>
    public void Initialize(TView view, TModel model)
    {
        View = view;
        Model = model;
        // The bindings read the view model once its model has set it up: some pages fill
        // properties in OnModelInitalized that raise no change.
        view.DataContext = this;

        if (view.IsLoaded)
            OnViewInitalized();
        else
            view.Loaded += ViewOnLoaded;
    }

    private void ViewOnLoaded(object sender, RoutedEventArgs e)
    {
        View.Loaded -= ViewOnLoaded;
        OnViewInitalized();
    }

    protected virtual void OnModelInitalized() => ModelInitalized?.Invoke(this, EventArgs.Empty);

    protected virtual void OnViewInitalized() => ViewInitalized?.Invoke(this, EventArgs.Empty);

    public override void Dispose()
    {
        if (View != null)
            View.Loaded -= ViewOnLoaded;

        foreach (var child in ChildViewModels.ToArray())
            child.Dispose();
        ChildViewModels.Clear();

        base.Dispose();
    }
}

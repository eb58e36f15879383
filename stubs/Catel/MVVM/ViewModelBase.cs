// Stands in for Catel's Catel.MVVM.ViewModelBase: the view-model life cycle (initialize, cancel, close)
// and the mapping of [ViewModelToModel] properties to the properties of the [Model] properties; as in
// Catel, every property change of a [Model] object reaches OnModelPropertyChanged.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Catel.Data;

namespace Catel.MVVM;

public abstract class ViewModelBase : ModelBase, IViewModel, IRelationalViewModel
{
    private static readonly ConcurrentDictionary<Type, Mapping[]> MappingsByType = new();
    private static readonly ConcurrentDictionary<Type, string[]> ModelsByType = new();
    private static int _lastUniqueIdentifier;

    private readonly Mapping[] _mappings;
    private readonly string[] _models;
    private readonly Dictionary<string, INotifyPropertyChanged> _observedModels = new();
    private readonly List<IViewModel> _childViewModels = new();

    protected ViewModelBase()
    {
        UniqueIdentifier = Interlocked.Increment(ref _lastUniqueIdentifier);
        _mappings = MappingsByType.GetOrAdd(GetType(), CreateMappings);
        _models = ModelsByType.GetOrAdd(GetType(), type => ModelNames(type).Union(_mappings.Select(m => m.Model)).ToArray());
        ViewModelCommandManager = new ViewModelCommandManager(this);
        Validating += AddChildViewModelErrors;
    }

    public event AsyncEventHandler<ViewModelClosedEventArgs> ClosedAsync;

    public virtual string Title { get; protected set; }

    public int UniqueIdentifier { get; }

    public bool IsInitialized { get; private set; }

    public bool IsClosed { get; private set; }

    /// <summary>
    /// Re-evaluates the view model's commands; every change of a property does so too.
    /// </summary>
    protected IViewModelCommandManager ViewModelCommandManager { get; }

    /// <summary>
    /// While true, a changed value does not start a validation; Validate still runs on request.
    /// </summary>
    public bool DeferValidationUntilFirstSaveCall { get; set; } = true;

    protected override bool ValidatesOnChange => !DeferValidationUntilFirstSaveCall;

    #region Life cycle

    public async Task InitializeViewModelAsync()
    {
        if (IsInitialized)
        {
            return;
        }

        IsInitialized = true;
        foreach (var model in EditedModels())
        {
            model.BeginEdit();
        }

        await InitializeAsync();
    }

    protected virtual Task InitializeAsync() => Task.CompletedTask;

    /// <summary>
    /// Cancels the edits of the view model; the models that it edits go back to the values that
    /// they had when it was initialized.
    /// </summary>
    public async Task<bool> CancelViewModelAsync()
    {
        if (IsClosed || !await CancelAsync())
        {
            return false;
        }

        foreach (var model in EditedModels())
        {
            model.CancelEdit();
        }

        return true;
    }

    protected virtual Task<bool> CancelAsync() => Task.FromResult(true);

    public async Task CloseViewModelAsync(bool? result)
    {
        if (IsClosed)
        {
            return;
        }

        await OnClosingAsync();
        await CloseAsync();
        IsClosed = true;
        foreach (var name in _observedModels.Keys.ToArray())
        {
            ObserveModel(name, null);
        }

        foreach (var model in EditedModels())
        {
            model.EndEdit();
        }

        await OnClosedAsync(result);

        var handlers = ClosedAsync?.GetInvocationList().Cast<AsyncEventHandler<ViewModelClosedEventArgs>>() ?? [];
        var e = new ViewModelClosedEventArgs(result);
        foreach (var handler in handlers)
        {
            await handler(this, e);
        }
    }

    protected virtual Task OnClosingAsync() => Task.CompletedTask;

    protected virtual Task CloseAsync() => Task.CompletedTask;

    protected virtual Task OnClosedAsync(bool? result) => Task.CompletedTask;

    #endregion

    #region Child view models

    void IRelationalViewModel.RegisterChildViewModel(IViewModel child)
    {
        if (child != null && !_childViewModels.Contains(child))
        {
            _childViewModels.Add(child);
            child.PropertyChanged += OnChildViewModelPropertyChanged;
        }
    }

    void IRelationalViewModel.UnregisterChildViewModel(IViewModel child)
    {
        if (child != null && _childViewModels.Remove(child))
        {
            child.PropertyChanged -= OnChildViewModelPropertyChanged;
        }
    }

    /// <summary>
    /// A child's errors count as the parent's: a change of them validates the parent again.
    /// </summary>
    private void OnChildViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(HasErrors))
        {
            Validate();
        }
    }

    private void AddChildViewModelErrors(object sender, ValidationEventArgs e)
    {
        foreach (var child in _childViewModels.OfType<ModelBase>().Where(child => child.HasErrors))
        {
            e.ValidationContext.Add(new FieldValidationResult(string.Empty, ValidationResultType.Error, ((IDataErrorInfo)child).Error));
        }
    }

    #endregion

    #region Models

    private sealed record Mapping(string ViewModelProperty, string Model, string[] ModelProperties, ViewModelToModelMode Mode,
        Type ConverterType);

    /// <summary>
    /// The models of [Model] properties that support IEditableObject.
    /// </summary>
    private IEnumerable<IEditableObject> EditedModels()
        => GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(p => p.GetCustomAttribute<ModelAttribute>(true) is { SupportIEditableObject: true } && p.GetIndexParameters().Length == 0)
            .Select(p => p.GetValue(this) as IEditableObject)
            .Where(model => model != null && model != this)
            .ToArray();

    private static string[] ModelNames(Type type)
        => type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(p => p.IsDefined(typeof(ModelAttribute), true)).Select(p => p.Name).Distinct().ToArray();

    private static Mapping[] CreateMappings(Type type)
    {
        var properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        var models = ModelNames(type);
        var defaultModel = models.Length == 1 ? models[0] : "Model";
        return properties
            .Select(p => (Property: p, Attribute: p.GetCustomAttribute<ViewModelToModelAttribute>(true)))
            .Where(x => x.Attribute != null)
            .GroupBy(x => x.Property.Name)
            .Select(g => g.First())
            .Select(x => new Mapping(x.Property.Name,
                string.IsNullOrEmpty(x.Attribute.Model) ? defaultModel : x.Attribute.Model,
                (string.IsNullOrEmpty(x.Attribute.Property) ? x.Property.Name : x.Attribute.Property).Split(',').Select(s => s.Trim()).ToArray(),
                x.Attribute.Mode, x.Attribute.ConverterType))
            .ToArray();
    }

    protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
    {
        if (_models.Length > 0 && !string.IsNullOrEmpty(e.PropertyName))
        {
            if (_models.Contains(e.PropertyName))
            {
                ObserveModel(e.PropertyName, e.NewValue);
                foreach (var mapping in _mappings.Where(m => m.Model == e.PropertyName))
                {
                    CopyToViewModel(mapping, e.NewValue);
                }
            }

            foreach (var mapping in _mappings.Where(m => m.ViewModelProperty == e.PropertyName && m.Mode == ViewModelToModelMode.TwoWay))
            {
                CopyToModel(mapping, e.NewValue);
            }
        }

        base.OnPropertyChanged(e);
        ViewModelCommandManager?.InvalidateCommands();
    }

    protected virtual void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
    }

    private void ObserveModel(string modelName, object model)
    {
        if (_observedModels.Remove(modelName, out var old))
        {
            old.PropertyChanged -= OnObservedModelPropertyChanged;
        }

        if (model is INotifyPropertyChanged observable && !IsClosed)
        {
            _observedModels[modelName] = observable;
            observable.PropertyChanged += OnObservedModelPropertyChanged;
        }
    }

    private void OnObservedModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        foreach (var modelName in _observedModels.Where(x => x.Value == sender).Select(x => x.Key).ToArray())
        {
            foreach (var mapping in _mappings.Where(m => m.Model == modelName
                         && (string.IsNullOrEmpty(e.PropertyName) || m.ModelProperties.Contains(e.PropertyName))))
            {
                CopyToViewModel(mapping, sender);
            }
        }

        OnModelPropertyChanged(sender, e);
    }

    private IViewModelToModelConverter CreateConverter(Mapping mapping)
        => mapping.ConverterType == null ? null : (IViewModelToModelConverter)Activator.CreateInstance(mapping.ConverterType, [mapping.ModelProperties]);

    private void CopyToViewModel(Mapping mapping, object model)
    {
        if (model == null || !RegisteredProperties.TryGetValue(mapping.ViewModelProperty, out var propertyData))
        {
            return;
        }

        var modelProperties = mapping.ModelProperties.Select(name => model.GetType().GetProperty(name)).ToArray();
        if (modelProperties.Any(p => p == null || !p.CanRead))
        {
            return;
        }

        var values = modelProperties.Select(p => p.GetValue(model)).ToArray();
        var converter = CreateConverter(mapping);
        if (converter == null)
        {
            SetValue(propertyData, values[0]);
        }
        else if (converter.CanConvert(modelProperties.Select(p => p.PropertyType).ToArray(), propertyData.Type, GetType()))
        {
            SetValue(propertyData, converter.Convert(values, this));
        }
    }

    private void CopyToModel(Mapping mapping, object value)
    {
        var model = RegisteredProperties.TryGetValue(mapping.Model, out var modelData) ? GetValue(modelData)
            : GetType().GetProperty(mapping.Model, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(this);
        if (model == null)
        {
            return;
        }

        var modelProperties = mapping.ModelProperties.Select(name => model.GetType().GetProperty(name)).ToArray();
        if (modelProperties.Any(p => p == null || !p.CanWrite))
        {
            return;
        }

        var converter = CreateConverter(mapping);
        var values = new[] { value };
        if (converter != null)
        {
            if (!converter.CanConvertBack(RegisteredProperties[mapping.ViewModelProperty].Type,
                    modelProperties.Select(p => p.PropertyType).ToArray(), GetType()))
            {
                return;
            }

            values = converter.ConvertBack(value, this);
        }

        for (var i = 0; i < modelProperties.Length; i++)
        {
            if (!Equals(modelProperties[i].GetValue(model), values[i]))
            {
                modelProperties[i].SetValue(model, values[i]);
            }
        }
    }

    #endregion
}

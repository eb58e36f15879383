// Stands in for Catel's Catel.Data.ModelBase: registered properties kept in a property bag, with change
// notification and field validation.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Catel.Data;

public abstract class ModelBase : INotifyPropertyChanged, INotifyDataErrorInfo, IDataErrorInfo,
    INotifyDataWarningInfo, IDataWarningInfo, IValidatable, IEditableObject
{
    private static readonly ConcurrentDictionary<Type, IReadOnlyDictionary<string, PropertyData>> PropertiesByType = new();

    private readonly Dictionary<string, object> _values = new();
    private List<IFieldValidationResult> _validationResults = new();

    public event PropertyChangedEventHandler PropertyChanged;
    public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
    public event EventHandler<DataErrorsChangedEventArgs> WarningsChanged;
    public event EventHandler<ValidationEventArgs> Validating;

    #region Registration

    public static PropertyData RegisterProperty(string name, Type type, object defaultValue = null)
        => new(name, type, () => defaultValue, null);

    public static PropertyData RegisterProperty<TValue>(string name, TValue defaultValue = default)
        => new(name, typeof(TValue), () => defaultValue, null);

    public static PropertyData RegisterProperty<TModel, TValue>(string name, TValue defaultValue = default)
        => new(name, typeof(TValue), () => defaultValue, null);

    /// <summary>
    /// The default value is taken as an object, so that a null or default argument chooses the
    /// overload with the default-value factory.
    /// </summary>
    public static PropertyData RegisterProperty<TModel, TValue>(Expression<Func<TModel, TValue>> propertyExpression,
        object defaultValue, Action<TModel, AdvancedPropertyChangedEventArgs> propertyChangedEventHandler = null,
        bool includeInSerialization = true, bool includeInBackup = true, bool validateValue = true)
        => new(GetPropertyName(propertyExpression), typeof(TValue), () => defaultValue, ToHandler(propertyChangedEventHandler), validateValue);

    public static PropertyData RegisterProperty<TModel, TValue>(Expression<Func<TModel, TValue>> propertyExpression,
        Func<TValue> createDefaultValue = null, Action<TModel, AdvancedPropertyChangedEventArgs> propertyChangedEventHandler = null,
        bool includeInSerialization = true, bool includeInBackup = true)
        => new(GetPropertyName(propertyExpression), typeof(TValue),
            createDefaultValue == null ? null : () => createDefaultValue(), ToHandler(propertyChangedEventHandler));

    private static Action<object, AdvancedPropertyChangedEventArgs> ToHandler<TModel>(Action<TModel, AdvancedPropertyChangedEventArgs> handler)
        => handler == null ? null : (model, e) => handler((TModel)model, e);

    private static string GetPropertyName(LambdaExpression expression)
    {
        var body = expression.Body is UnaryExpression unary ? unary.Operand : expression.Body;
        return ((MemberExpression)body).Member.Name;
    }

    /// <summary>
    /// The registered properties of this object's type and its bases, by name: the static
    /// PropertyData fields that RegisterProperty filled.
    /// </summary>
    protected internal IReadOnlyDictionary<string, PropertyData> RegisteredProperties
        => PropertiesByType.GetOrAdd(GetType(), type =>
        {
            var result = new Dictionary<string, PropertyData>();
            for (var t = type; t != null && t != typeof(ModelBase); t = t.BaseType)
            {
                var fields = t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                foreach (var fieldInfo in fields.Where(f => typeof(PropertyData).IsAssignableFrom(f.FieldType)))
                {
                    if (fieldInfo.GetValue(null) is PropertyData data && !result.ContainsKey(data.Name))
                    {
                        result.Add(data.Name, data);
                    }
                }
            }

            return result;
        });

    #endregion

    #region Values

    public TValue GetValue<TValue>(PropertyData property)
    {
        var value = GetValue(property);
        return value == null ? default : (TValue)value;
    }

    public object GetValue(PropertyData property)
    {
        lock (_values)
        {
            if (!_values.TryGetValue(property.Name, out var value))
            {
                value = property.GetDefaultValue();
                _values[property.Name] = value;
            }

            return value;
        }
    }

    public void SetValue<TValue>(PropertyData property, TValue value, bool notifyOnChange = true)
        => SetValue(property, (object)value, notifyOnChange);

    public void SetValue(PropertyData property, object value, bool notifyOnChange = true)
    {
        object oldValue;
        lock (_values)
        {
            oldValue = GetValue(property);
            if (Equals(oldValue, value))
            {
                return;
            }

            _values[property.Name] = value;
        }

        if (!notifyOnChange)
        {
            return;
        }

        var e = new AdvancedPropertyChangedEventArgs(this, property.Name, oldValue, value);
        property.RaiseChanged(this, e);
        OnPropertyChanged(e);
        if (_suspendedValidations == 0 && ValidatesOnChange && property.ValidatesValue)
        {
            Validate();
        }
    }

    private Dictionary<string, object> _backup;

    /// <summary>
    /// Keeps the current values, to which CancelEdit returns.
    /// </summary>
    public void BeginEdit()
    {
        lock (_values)
        {
            _backup = new Dictionary<string, object>(_values);
        }
    }

    public void EndEdit() => _backup = null;

    public void CancelEdit()
    {
        var backup = _backup;
        _backup = null;
        if (backup == null)
        {
            return;
        }

        foreach (var property in RegisteredProperties.Values)
        {
            SetValue(property, backup.TryGetValue(property.Name, out var value) ? value : property.GetDefaultValue());
        }
    }

    #endregion

    #region Notification

    private int _suspendedNotifications;

    /// <summary>
    /// No PropertyChanged is raised until the token is disposed; then, if asked, one change of
    /// every property is raised.
    /// </summary>
    public IDisposable SuspendChangeNotifications(bool raiseOnResume = true)
    {
        _suspendedNotifications++;
        return new DisposableToken(this, _ => { }, _ =>
        {
            if (--_suspendedNotifications == 0 && raiseOnResume)
            {
                RaisePropertyChanged(string.Empty);
            }
        });
    }

    protected virtual void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
    {
        if (_suspendedNotifications == 0)
        {
            PropertyChanged?.Invoke(this, e);
        }
    }

    protected void RaisePropertyChanged(string propertyName)
        => OnPropertyChanged(new AdvancedPropertyChangedEventArgs(this, propertyName, null, null));

    protected void RaisePropertyChanged(object sender, string propertyName)
        => OnPropertyChanged(new AdvancedPropertyChangedEventArgs(sender, propertyName, null, null));

    #endregion

    #region Validation

    private int _suspendedValidations;

    /// <summary>
    /// Whether a changed value starts a validation.
    /// </summary>
    protected virtual bool ValidatesOnChange => true;

    /// <summary>
    /// No change starts a validation until the token is disposed; then one runs.
    /// </summary>
    public IDisposable SuspendValidations(bool validateOnResume = true)
    {
        _suspendedValidations++;
        return new DisposableToken(this, _ => { }, _ =>
        {
            if (--_suspendedValidations == 0 && validateOnResume)
            {
                Validate(true);
            }
        });
    }

    public bool HasErrors => _validationResults.Any(r => r.ValidationResultType == ValidationResultType.Error);

    public bool HasWarnings => _validationResults.Any(r => r.ValidationResultType == ValidationResultType.Warning);

    /// <summary>
    /// Runs the type's own field rules, those of its ValidateModel validators and those that the
    /// Validating handlers add, and raises the changes of the error list; nothing while validations
    /// are suspended.
    /// </summary>
    public void Validate(bool force = false)
    {
        if (_suspendedValidations > 0)
        {
            return;
        }

        var context = new ValidationContext();
        Validating?.Invoke(this, new ValidationEventArgs(context));

        var results = new List<IFieldValidationResult>(context.Results);
        ValidateFields(results);
        foreach (var attribute in GetType().GetCustomAttributes<ValidateModelAttribute>(true))
        {
            ((IValidator)Activator.CreateInstance(attribute.ValidatorType)).ValidateFields(this, results);
        }

        var hadErrors = HasErrors;
        var changed = _validationResults.Select(r => r.PropertyName).Concat(results.Select(r => r.PropertyName)).Distinct().ToArray();
        _validationResults = results;
        foreach (var propertyName in changed)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        if (hadErrors != HasErrors)
        {
            RaisePropertyChanged(nameof(HasErrors));
        }
    }

    protected virtual void ValidateFields(List<IFieldValidationResult> validationResults)
    {
    }

    private IEnumerable<string> Messages(string propertyName, ValidationResultType type)
        => _validationResults.Where(r => r.ValidationResultType == type
                && (string.IsNullOrEmpty(propertyName) || r.PropertyName == propertyName))
            .Select(r => r.Message);

    IEnumerable INotifyDataErrorInfo.GetErrors(string propertyName) => Messages(propertyName, ValidationResultType.Error).ToArray();

    public IEnumerable GetWarnings(string propertyName) => Messages(propertyName, ValidationResultType.Warning).ToArray();

    string IDataErrorInfo.Error => string.Join(Environment.NewLine, Messages(null, ValidationResultType.Error));

    string IDataErrorInfo.this[string columnName] => string.Join(Environment.NewLine, Messages(columnName, ValidationResultType.Error));

    string IDataWarningInfo.Warning => string.Join(Environment.NewLine, Messages(null, ValidationResultType.Warning));

    string IDataWarningInfo.this[string columnName] => string.Join(Environment.NewLine, Messages(columnName, ValidationResultType.Warning));

    #endregion
}

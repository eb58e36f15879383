/*
 * Holds the Kafka fields edited on the integration screen and reports their errors to WPF through
 * IDataErrorInfo. While IsEnabled is true, Host and Port are required and validated. Otherwise
 * they are validated only when not blank. Brokers and TopicName carry no checks. Changing
 * IsEnabled re-raises change notifications for Host and Port so that bound controls query the
 * indexer again under the new rule.
 */
using ConfigGUI.ViewModel.EditChannelModules;
using System.ComponentModel;
using ConfigGUI.Utils;

namespace ConfigGUI.ViewModel;

public sealed class KafkaSettingsViewModel : NotifyObject, IDataErrorInfo
{
    private string? _brokers;
    private string? _topicName;
    private string? _host;
    private string? _port;
    private bool _isEnabled;

    public string? Brokers
    {
        get => _brokers;
        set => RaisePropertyChanged(ref _brokers, value);
    }

    public string? TopicName
    {
        get => _topicName;
        set => RaisePropertyChanged(ref _topicName, value);
    }

    public string? Host
    {
        get => _host;
        set => RaisePropertyChanged(ref _host, value);
    }

    public string? Port
    {
        get => _port;
        set => RaisePropertyChanged(ref _port, value);
    }

    public bool IsEnabled
    {
        get => _isEnabled;
        set => RaisePropertyChanged(ref _isEnabled, value);
    }

    public KafkaSettingsViewModel()
    {
    }

    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        // Without this, toggling IsEnabled would leave the old error marks on Host and Port until
        // those fields were edited.
        if (propertyName == nameof(IsEnabled))
        {
            OnPropertyChanged(nameof(Host));
            OnPropertyChanged(nameof(Port));
        }
    }

    public string? Error => null;
    /// <summary>
    /// Returns the first failing message for Host or Port, and null for a valid value or any other
    /// name.
    /// </summary>
    public string? this[string name]
    {
        get
        {
            if (name == nameof(Host))
            {
                if (IsEnabled)
                {
                    if (string.IsNullOrWhiteSpace(Host))
                        return "Задайте IP-адрес или домен";
                    if (!ValidationHelper.HostValidationRegex.IsMatch(Host))
                        return "Некорректный адрес. Укажите IP-адрес или доменное имя";
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(Host))
                        if (!ValidationHelper.HostValidationRegex.IsMatch(Host))
                            return "Некорректный адрес. Укажите IP-адрес или доменное имя";
                }
            }
            if (name == nameof(Port))
            {
                if (IsEnabled)
                {
                    if (string.IsNullOrWhiteSpace(Port))
                        return "Задайте порт";
                    if (!ValidationHelper.IsValidPort(Port))
                        return "Введите значение от 1 до 65535";
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(Port))
                        if (!ValidationHelper.IsValidPort(Port))
                            return "Введите значение от 1 до 65535";
                }
            }
            return null;
        }
    }
}

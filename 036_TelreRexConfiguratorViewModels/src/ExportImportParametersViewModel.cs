/*
 * Runs a dialog that picks what an export or import covers: three fixed setting groups, the server
 * settings, and one check box per channel. Each choice is written straight into the caller's
 * ExportImportParameters object through the wrappers' callbacks, so the object changes as the user
 * clicks, before OK or Cancel is chosen. A tri-state "all" flag follows the channel rows. It is
 * refreshed on initialization and after any row changes. The check-all command pushes it back to
 * every row, while a counter holds back the per-row refreshes. OK and Cancel end the dialog
 * through CloseDialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Catel;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Settings.ExportImport;

namespace TelreRex.Configurator.ViewModels;

public class ExportImportParametersViewModel : ViewModelBase, IDialogViewModel
{
    public class ConstructorArgs
    {
        public ExportImportParameters Parameters { get; }

        public string[] ChannelNames { get; }

        public string Caption { get; }

        public string OkCommandCaption { get; }

        /// <summary>
        /// The channel flags and channel names are paired by position, so their lengths must match;
        /// a mismatch throws ArgumentException. okCommandCaption must be non-null, because ToUpper
        /// is called on it.
        /// </summary>
        public ConstructorArgs(ExportImportParameters parameters, string[] channelNames, string caption, string okCommandCaption)
        {
            Parameters = parameters;
            ChannelNames = channelNames;
            Caption = caption;
            OkCommandCaption = okCommandCaption.ToUpper();

            if (parameters.ShouldChannelSettingsBeCopied.Length != channelNames.Length)
                throw new ArgumentException($"{nameof(parameters)}.{nameof(parameters.ShouldChannelSettingsBeCopied)}.Length != {nameof(channelNames)}.Length");
        }
    }

    /// <summary>
    /// Shared with the caller: every selection callback and the server-settings mirror write into
    /// this same object.
    /// </summary>
    private readonly ExportImportParameters _parameters;

    public static readonly PropertyData ShouldServerSettingsBeCopiedProperty = RegisterProperty<ExportImportParametersViewModel, bool>(x => x.ShouldServerSettingsBeCopied);
    public bool ShouldServerSettingsBeCopied
    {
        get => GetValue<bool>(ShouldServerSettingsBeCopiedProperty);
        set => SetValue(ShouldServerSettingsBeCopiedProperty, value);
    }

    /// <summary>
    /// True when every channel row is selected, false when none is, null when mixed. With zero
    /// channels both checks pass, so the value is true.
    /// </summary>
    public static readonly PropertyData IsAllSelectedProperty = RegisterProperty<ExportImportParametersViewModel, bool?>(x => x.IsAllSelected);
    public bool? IsAllSelected
    {
        get => GetValue<bool?>(IsAllSelectedProperty);
        set => SetValue(IsAllSelectedProperty, value);
    }
    
    public string OkCommandCaption { get; }

    public string Caption { get; }

    public List<SelectableObjectWrapper> Filters { get; }

    public List<SelectableObjectWrapper> Objects { get; }

    public Command CheckAllCommand { get; }

    public Command OkCommand { get; }

    public Command CancelCommand { get; }

    /// <summary>
    /// Assigned by the dialog host. OK passes true and Cancel passes null; while it is unset, both
    /// commands do nothing.
    /// </summary>
    public Action<object> CloseDialog { get; set; }

    public ExportImportParametersViewModel(ConstructorArgs args)
    {
        _parameters = args.Parameters;
        Caption = args.Caption;
        OkCommandCaption = args.OkCommandCaption;
        // In each initializer, the IsSelected assignment runs after the constructor has stored the
        // callback, so the wrapper writes the same starting value back into the parameters, which
        // changes nothing.
        Filters = new List<SelectableObjectWrapper>
        {
            new (SDK.Localization.Export_Names, isSelected =>
            {
                _parameters.ShouldNamesBeCopied = isSelected;
            })
            {
                IsSelected = _parameters.ShouldNamesBeCopied
            },
            new (SDK.Localization.Export_Network, isSelected =>
            {
                _parameters.ShouldNetworkBeCopied = isSelected;
            })
            {
                IsSelected = _parameters.ShouldNetworkBeCopied
            },
            new (SDK.Localization.Export_Automation, isSelected =>
            {
                _parameters.ShouldMacrosAndEventsBeCopied = isSelected;
            })
            {
                IsSelected = _parameters.ShouldMacrosAndEventsBeCopied
            }
        };
        
        // Copies the starting value in; from then on OnPropertyChanged mirrors every change back
        // to the parameters.
        ShouldServerSettingsBeCopied = _parameters.ShouldServerSettingsBeCopied;
        
        Objects = new List<SelectableObjectWrapper>();
        // Select supplies the index, so row i shows ChannelNames[i] and writes flag i. For
        // example, flags [true, false] with names ["A", "B"] give A checked and B unchecked.
        Objects.AddRange(_parameters.ShouldChannelSettingsBeCopied.Select((item, index) => new SelectableObjectWrapper(args.ChannelNames[index], isSelected =>
        {
            _parameters.ShouldChannelSettingsBeCopied[index] = isSelected;
        })
        {
            IsSelected = item
        }));
        // Each token subscribes to its row when created and unsubscribes when disposed. Only
        // channel rows are watched; the three filters never affect IsAllSelected.
        _subscriptions = Objects.Select(item => new DisposableToken<SelectableObjectWrapper>(item, token => token.Instance.PropertyChanged += ItemOnPropertyChanged, token => token.Instance.PropertyChanged -= ItemOnPropertyChanged)).ToArray();

        CheckAllCommand = new Command(CheckAll);
        OkCommand = new Command(() => CloseDialog?.Invoke(true));
        CancelCommand = new Command(() => CloseDialog?.Invoke(null));
    }

    protected override Task InitializeAsync()
    {
        // Sets the tri-state flag from the starting selections before the view first reads it.
        UpdateIsAllSelected();
        return base.InitializeAsync();
    }

    protected override Task CloseAsync()
    {
        // Releases the row subscriptions created in the constructor.
        foreach (var token in _subscriptions)
            token.Dispose();
        return base.CloseAsync();
    }
    
    private void CheckAll()
    {
        // Reads the value the view has just toggled, treating null (mixed) as false, so a click
        // from the mixed state clears every row.
        var selected = IsAllSelected ?? false;
        // While the counter is raised, each row change skips ItemOnPropertyChanged's refresh, so
        // the flag is recomputed once at the end instead of once per row.
        using (CreateIgnorePropertyChangedMonitor())
        {
            foreach (var item in Objects)
                item.IsSelected = selected;
        }
        UpdateIsAllSelected();
    }

    private IDisposable CreateIgnorePropertyChangedMonitor()
    {
        // The counter goes up when the token is created and down when it is disposed, so nested
        // monitors keep suppression on until the outermost one ends.
        return new DisposableToken(this, _ => Interlocked.Increment(ref _ignorePropertyChangedCounter), _ => Interlocked.Decrement(ref _ignorePropertyChangedCounter));
    }

    private void ItemOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (_ignorePropertyChangedCounter <= 0) 
            UpdateIsAllSelected();
    }

    private void UpdateIsAllSelected()
    {
        // Both checks are made over the same rows. For example, [true, false] gives null, [true,
        // true] gives true, and [false, false] gives false.
        var all = Objects.All(item => item.IsSelected);
        var empty = Objects.All(item => !item.IsSelected);
        if (all)
            IsAllSelected = true;
        else if (empty)
            IsAllSelected = false;
        else
            IsAllSelected = null;
    }

    private readonly DisposableToken<SelectableObjectWrapper>[] _subscriptions;
    private int _ignorePropertyChangedCounter;

    protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs args)
    {
        // Copies the server checkbox into the shared parameters before the base class raises its
        // notifications.
        if (args.PropertyName == nameof(ShouldServerSettingsBeCopied))
            _parameters.ShouldServerSettingsBeCopied = ShouldServerSettingsBeCopied;
        base.OnPropertyChanged(args);
    }
}

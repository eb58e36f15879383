/*
 * Edits the miscellaneous settings object taken from the provider. Catel's Model attribute on
 * Model and ViewModelToModel on AutoRunApp map AutoRunApp to the property of the same name on that
 * model. With editable-object support turned off, edits are not buffered for a cancel.
 */
using Catel.Data;
using Catel.MVVM;

using TelreRex.ClientSettings.Models;
using TelreRex.ClientSettings.Services;

using System;

namespace TelreRex.ClientSettings.ViewModels;

internal class MiscSettingsViewModel : ViewModelBase
{
    public static readonly PropertyData ModelProperty = RegisterProperty<MiscSettingsViewModel, MiscSettingsModel>(x => x.Model);
    public static readonly PropertyData AutoRunAppProperty = RegisterProperty<MiscSettingsViewModel, bool>(x => x.AutoRunApp);

    [Model(SupportIEditableObject = false)]
    public MiscSettingsModel Model
    {
        get => GetValue<MiscSettingsModel>(ModelProperty);
        private set => SetValue(ModelProperty, value);
    }

    [ViewModelToModel]
    public bool AutoRunApp
    {
        get => GetValue<bool>(AutoRunAppProperty);
        set => SetValue(AutoRunAppProperty, value);
    }

    private IMiscSettingsProvider MiscSettingsProvider { get; }

    public MiscSettingsViewModel(IMiscSettingsProvider miscSettingsProvider)
    {
        MiscSettingsProvider = miscSettingsProvider ?? throw new ArgumentNullException(nameof(miscSettingsProvider));
        Model = miscSettingsProvider.Settings;
    }
}

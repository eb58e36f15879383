/*
 * Shows one shared integration-settings object to a view. Through Catel's view-model-to-model
 * mapping it mirrors the object's user name, its list of known users and its support flag, and
 * edits to these mapped properties are written back to the object. The model is assigned once,
 * from the constructor arguments. A derived flag is recomputed whenever the name or the list
 * changes. The clear command empties the name, and that re-runs the same check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Configurator.SDK.Models.Servers;

namespace TelreRex.Configurator.ViewModels;

public class CommonIviUserNameSettingViewModel : ViewModelBase
{
    public class ConstructorArgs
    {
        public ConstructorArgs(VideoServerIntegrationCommonSettings integrationCommonSettings)
        {
            IntegrationCommonSettings = integrationCommonSettings;
        }

        public VideoServerIntegrationCommonSettings IntegrationCommonSettings { get; }
    }

    public static readonly PropertyData ModelProperty = RegisterProperty<CommonIviUserNameSettingViewModel, VideoServerIntegrationCommonSettings>(x => x.Model);
    /// <summary>
    /// With SupportIEditableObject set to false, Catel does not wrap the model in a
    /// BeginEdit/CancelEdit session, so mapped edits reach the settings object directly.
    /// </summary>
    [Model(SupportIEditableObject = false)]
    public VideoServerIntegrationCommonSettings Model
    {
        get => GetValue<VideoServerIntegrationCommonSettings>(ModelProperty);
        private set => SetValue(ModelProperty, value);
    }

    public static readonly PropertyData IviUserNameProperty = RegisterProperty<CommonIviUserNameSettingViewModel, string>(x => x.IviUserName);
    [ViewModelToModel(nameof(Model))]
    public string IviUserName
    {
        get => GetValue<string>(IviUserNameProperty);
        set => SetValue(IviUserNameProperty, value);
    }

    public static readonly PropertyData UsersCollectionProperty = RegisterProperty<CommonIviUserNameSettingViewModel, IReadOnlyList<string>>(x => x.UsersCollection);
    [ViewModelToModel(nameof(Model))]
    public IReadOnlyList<string> UsersCollection
    {
        get => GetValue<IReadOnlyList<string>>(UsersCollectionProperty);
        set => SetValue(UsersCollectionProperty, value);
    }

    /// <summary>
    /// NotInUsersCollection has no model mapping; it exists only here and is kept current by
    /// OnPropertyChanged.
    /// </summary>
    public static readonly PropertyData NotInUsersCollectionProperty = RegisterProperty<CommonIviUserNameSettingViewModel, bool>(x => x.NotInUsersCollection);
    public bool NotInUsersCollection
    {
        get => GetValue<bool>(NotInUsersCollectionProperty);
        set => SetValue(NotInUsersCollectionProperty, value);
    }

    public static readonly PropertyData IviUserNameSupportedProperty = RegisterProperty<CommonIviUserNameSettingViewModel, bool>(x => x.IviUserNameSupported);
    [ViewModelToModel(nameof(Model))]
    public bool IviUserNameSupported
    {
        get => GetValue<bool>(IviUserNameSupportedProperty);
        set => SetValue(IviUserNameSupportedProperty, value);
    }

    public Command ClearIviUserNameCommand { get; set; }

    public CommonIviUserNameSettingViewModel(ConstructorArgs args)
    {
        // Rejects missing arguments up front, because Model and every mapped property depend on
        // them.
        if (args == null) throw new ArgumentNullException(nameof(args));
        Model = args.IntegrationCommonSettings;
        // Setting the name to null goes through the mapping to the model and makes
        // OnPropertyChanged reset NotInUsersCollection to false.
        ClearIviUserNameCommand = new Command(() => { IviUserName = null; });
    }

    protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);

        if (e.PropertyName == nameof(IviUserName) ||
            e.PropertyName == nameof(UsersCollection))
        {
            // True only for a non-empty name with no exact, case-sensitive match in the list. For
            // example, "op" against ["admin"] gives true and "admin" gives false. When the list is
            // null, the null-conditional yields null, which compares equal to null, so any
            // non-empty name gives true.
            NotInUsersCollection = !string.IsNullOrEmpty(IviUserName) &&
                                   UsersCollection?.FirstOrDefault(x => x == IviUserName) == null;
        }
    }
}

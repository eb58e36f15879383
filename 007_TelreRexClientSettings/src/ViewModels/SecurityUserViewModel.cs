using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.SDK;

namespace TelreRex.ClientSettings.ViewModels;

/// <summary>
/// One user of the local security settings, its permissions edited in place.
/// </summary>
internal class SecurityUserViewModel : ViewModelBase
{
    public static readonly PropertyData ModelProperty = RegisterProperty<SecurityUserViewModel, SecurityUser>(x => x.Model);
    public static readonly PropertyData NameProperty = RegisterProperty<SecurityUserViewModel, string>(x => x.Name);
    public static readonly PropertyData LoginProperty = RegisterProperty<SecurityUserViewModel, bool>(x => x.Login);
    public static readonly PropertyData ExportVideoProperty = RegisterProperty<SecurityUserViewModel, bool>(x => x.ExportVideo);
    public static readonly PropertyData ExportSnapshotsProperty = RegisterProperty<SecurityUserViewModel, bool>(x => x.ExportSnapshots);
    public static readonly PropertyData ExportReportProperty = RegisterProperty<SecurityUserViewModel, bool>(x => x.ExportReport);
    public static readonly PropertyData EditProfileProperty = RegisterProperty<SecurityUserViewModel, bool>(x => x.EditProfile);

    [Model(SupportIEditableObject = false)]
    public SecurityUser Model
    {
        get => GetValue<SecurityUser>(ModelProperty);
        private set => SetValue(ModelProperty, value);
    }

    [ViewModelToModel]
    public string Name
    {
        get => GetValue<string>(NameProperty);
        set => SetValue(NameProperty, value);
    }

    [ViewModelToModel]
    public bool Login
    {
        get => GetValue<bool>(LoginProperty);
        set => SetValue(LoginProperty, value);
    }

    [ViewModelToModel]
    public bool ExportVideo
    {
        get => GetValue<bool>(ExportVideoProperty);
        set => SetValue(ExportVideoProperty, value);
    }

    [ViewModelToModel]
    public bool ExportSnapshots
    {
        get => GetValue<bool>(ExportSnapshotsProperty);
        set => SetValue(ExportSnapshotsProperty, value);
    }

    [ViewModelToModel]
    public bool ExportReport
    {
        get => GetValue<bool>(ExportReportProperty);
        set => SetValue(ExportReportProperty, value);
    }

    [ViewModelToModel]
    public bool EditProfile
    {
        get => GetValue<bool>(EditProfileProperty);
        set => SetValue(EditProfileProperty, value);
    }

    public SecurityUserViewModel(SecurityUser model)
    {
        Model = model ?? throw new ArgumentNullException(nameof(model));
    }
}

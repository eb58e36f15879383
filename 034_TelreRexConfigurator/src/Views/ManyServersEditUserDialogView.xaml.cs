namespace TelreRex.Configurator.Views;

/// <summary>
///     Interaction logic for ManyServersEditUserDialogView.xaml
/// </summary>
public partial class ManyServersEditUserDialogView
{
    #region Ctors

    /// <summary>
    /// Loads the XAML markup before any named element or binding can be used.
    /// </summary>
    public ManyServersEditUserDialogView()
    {
        InitializeComponent();
    }

    #endregion
}

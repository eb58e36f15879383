namespace TelreRex.Configurator.Views;

/// <summary>
/// The dialog of ExportImportParametersViewModel, which the configurations page opens before an
/// export or an import.
/// </summary>
public partial class ExportImportParametersView
{
    public ExportImportParametersView() => InitializeComponent();
}

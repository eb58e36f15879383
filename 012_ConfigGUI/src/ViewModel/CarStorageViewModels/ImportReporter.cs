/*
 * Collects import tallies for owners, brand models, colors, groups and cars, with a total, an
 * imported count and an error count for each. The counters are plain settable properties that
 * callers fill in. Report passes this object to an ImportReportDialog and awaits
 * MaterialDesignDialogHelper.ShowDialog for it.
 */
using ConfigGUI.Helpers.Wpf;
using ConfigGUI.View.CarStorageViews;
using System.Threading.Tasks;

namespace ConfigGUI.ViewModel.CarStorageViewModels;

public class ImportReporter
{
    public int TotalOwners { get; set; }
    public int ImportedOwners { get; set; }
    public int ErrorsInOwnersImport { get; set; }

    public int TotalBrandModels { get; set; }
    public int ImportedBrandModels { get; set; }
    public int ErrorsInBrandModelImport { get; set; }

    public int TotalColors { get; set; }
    public int ImportedColors { get; set; }
    public int ErrorsInColorsImport { get; set; }

    public int TotalGroups { get; set; }
    public int ImportedGroups { get; set; }
    public int ErrorsInGroupImport { get; set; }

    public int TotalCars { get; set; }
    public int ImportedCars { get; set; }
    public int ErrorsInCarImport { get; set; }

    public async Task Report()
    {
        ImportReportDialog infoDialog = new ImportReportDialog()
        {
            Reporter = this
        };
        await MaterialDesignDialogHelper.ShowDialog(
            infoDialog
            );
    }
}

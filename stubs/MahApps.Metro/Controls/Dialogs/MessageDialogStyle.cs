// Stand-in for MahApps.Metro (not served here): which buttons a message dialog has.
namespace MahApps.Metro.Controls.Dialogs;

public enum MessageDialogStyle
{
    Affirmative,
    AffirmativeAndNegative,
    AffirmativeAndNegativeAndSingleAuxiliary,
}

/*
 * The text, Material Design icon and warning flag used to render a tab header.
 */
using MaterialDesignThemes.Wpf;

namespace TelreRex.Configurator.ViewModels;

public interface ITabHeaderData
{
    string TabHeaderText { get; }
    PackIconKind TabHeaderIcon { get; }
    bool IsWarningDisplaying { get; }
}

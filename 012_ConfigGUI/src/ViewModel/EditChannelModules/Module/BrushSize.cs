/*
 * Three brush sizes, each with a Russian display label in Description.
 */
using System.ComponentModel;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

public enum BrushSize
{
    [Description("Малая")]
    OneCell,
    [Description("Средняя")]
    ThreeCell,
    [Description("Большая")]
    FiveCell
}

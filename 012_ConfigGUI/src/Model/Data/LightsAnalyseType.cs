/*
 * Choice of whether glare is removed; automatic by default, with Russian display labels.
 */
using System.ComponentModel;

namespace ConfigGUI.Model.Data;

public enum LightsAnalyseType
{
    [Description("АВТОМАТИЧЕСКИ")]
    Default,
    [Description("УДАЛЯТЬ ЗАСВЕТЫ")]
    Remove,
    [Description("НЕ УДАЛЯТЬ ЗАСВЕТЫ")]
    DoNotRemove
}

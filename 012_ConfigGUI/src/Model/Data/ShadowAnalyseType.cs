/*
 * Choice of whether shadows are removed; automatic by default, with Russian display labels.
 */
using System.ComponentModel;

namespace ConfigGUI.Model.Data;

public enum ShadowAnalyseType
{
    [Description("АВТОМАТИЧЕСКИ")]
    Default,
    [Description("УДАЛЯТЬ ТЕНИ")]
    Remove,
    [Description("НЕ УДАЛЯТЬ ТЕНИ")]
    DoNotRemove
}

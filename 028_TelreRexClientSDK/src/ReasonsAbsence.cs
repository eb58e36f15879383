/*
 * Absence reasons numbered 0, 1 and 2, with Description text. The later names are aliases of the
 * same numbers, so None, Uncertain and NN all compare equal.
 */
using System.ComponentModel;

namespace TelreRex.Client.SDK;

public enum ReasonsAbsence : int {
    [Description("Нет")]
    None,
    [Description("Уважительная")]
    Respectful,
    [Description("Неуважительная")]
    Disrespectful,
    // 050's names for the same values
    Uncertain = None,
    NN = None,
    ValidReason = Respectful,
    InvalidReason = Disrespectful,
}

/*
 * Ways to pick the analysed region, with Russian display labels. Default is zero, and every other
 * value is a single bit from 1 to 32.
 */
using System.ComponentModel;

namespace ConfigGUI.Model.Data;

public enum RegionAnalyseType
{
    [Description("АВТОМАТИЧЕСКИ")]
    Default = 0,
    [Description("ПО ДЕТЕКТОРУ ДВИЖЕНИЯ")]
    Motion = 1,
    [Description("ПО ТРЕКИНГУ")]
    Tracked = 2,
    [Description("КВАДРАТНАЯ ОБЛАСТЬ")]
    FullFrame = 4,
    [Description("КВАДРАТНАЯ ОБЛАСТЬ ПО ДВИЖЕНИЮ")]
    FullFrameOnMotion = 8,
    [Description("ОБЛАСТЬ ПОЛНОСТЬЮ")]
    OrigFrame = 16,
    [Description("ОБЛАСТЬ ПОЛНОСТЬЮ ПО ДВИЖЕНИЮ")]
    OrigFrameOnMotion = 32,
}

/*
 * Stores the sabotage settings: a SabotageKind value, a reaction time and event-repeat options.
 * All of them have setters.
 */
using static TelreRex.Analytics.Core.SabotageKind;

namespace TelreRex.Analytics.Core;

public class RcSabotageDetectorSettings : DetectorSettings, IRockChipDetectorSettings
{
  #region Properties

  public SabotageKind Kind { get; set; }
  
  public TimeSpan ReactionTime { get; set; }

  public bool IsEventRepeat { get; set; }
  
  public int EventRepeatSec { get; set; }
  
  #endregion

  #region Lifecycle

  public RcSabotageDetectorSettings()
  {
    // Combines three kinds with bitwise OR; the static using lets them appear without the enum
    // name.
    Kind = Flash | Dark | Unfocus;
    ReactionTime = TimeSpan.FromSeconds(4.0);
    // IsEventRepeat stays false by default.
    EventRepeatSec = 1;
  }
  #endregion
}

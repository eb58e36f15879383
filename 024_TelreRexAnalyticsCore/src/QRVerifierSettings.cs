/*
 * Extends the code-detector settings with one init-only flag, VerifyPassport, which is false by
 * default.
 */
namespace TelreRex.Analytics.Core;

public class QRVerifierSettings: CodeDetectorSettings
{
  #region Properties

  public bool VerifyPassport { get; init; }
  
  #endregion

  #region Lifecycle

  public QRVerifierSettings()
  {
    VerifyPassport = false;
  }

  #endregion
}

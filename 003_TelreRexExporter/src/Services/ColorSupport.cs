/*
 * Color support levels numbered 0 to 3 in rising order, so levels compare numerically.
 */
namespace TelreRex.Exporter.Services;

public enum ColorSupport
{
    None = 0,
    Basic16 = 1,
    Extended256 = 2,
    TrueColor = 3
}

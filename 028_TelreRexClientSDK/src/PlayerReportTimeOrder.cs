/*
 * First and Last are separate bits, so First | Last equals 3; None is 0.
 */
namespace TelreRex.Client.SDK;

[Flags]
public enum PlayerReportTimeOrder {
    None,
    First = 1 << 0,
    Last = 1 << 1
}

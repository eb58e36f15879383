namespace TelreRex.Analytics.SDK;

/// <summary>
/// Who a request is sent as: a ServerUser signs it with Basic credentials, any other user leaves
/// it to the bearer that HttpMethods holds.
/// </summary>
public interface IUser
{
}

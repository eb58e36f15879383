/*
 * An IUser with no fields, reached through a single shared static instance.
 */
namespace TelreRex.Analytics.SDK;

public class AnonymousUser : IUser
{
    public static AnonymousUser User { get; } = new();
}

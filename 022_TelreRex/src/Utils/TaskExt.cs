namespace TelreRex.Utils;

internal static class TaskExt
{
    public static Task CompletedTask => Task.CompletedTask;
}

/*
 * Defines the object recognition outcomes, each exposed as one shared instance in
 * RecognitionStates, along with lists that group those outcomes for filtering.
 */
namespace TelreRex.Client.SDK;

public abstract class RecognitionState
{
}

public class RecognizedState : RecognitionState
{
}

public class NotRecognizedState : RecognitionState
{
}

public class NotFoundState : RecognitionState
{
}

public static class RecognitionStates
{
    /// <summary>
    /// Each call builds a new array in the order NotFound, Recognized, NotRecognized.
    /// </summary>
    public static IReadOnlyList<RecognitionState> AllStatuses()
    {
        return new RecognitionState[] {NotFound, Recognized, NotRecognized}; 
    }
    
    public static IReadOnlyList<RecognitionState> RecognizedStatuses()
    {
        return new RecognitionState[] { Recognized };
    }
    
    public static IReadOnlyList<RecognitionState> UnrecognizedStatuses()
    {
        // Counts not-found objects as unrecognized, together with NotRecognized.
        return new RecognitionState[] { NotFound, NotRecognized};
    }

    /// <summary>
    /// Объект распознан
    /// </summary>
    public static RecognitionState Recognized { get; } = new RecognizedState();

    /// <summary>
    /// Объект не распознан
    /// </summary>
    public static RecognitionState NotRecognized { get; } = new NotRecognizedState();

    /// <summary>
    /// Объект не найден, является неизвестными
    /// </summary>
    public static RecognitionState NotFound { get; } = new NotFoundState();
}

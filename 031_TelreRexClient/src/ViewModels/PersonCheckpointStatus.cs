namespace TelreRex.Client.ViewModels
{
    public enum PersonCheckpointStatus
    {

        /// <summary>
        /// Values are explicit so they keep their meaning when stored or sent.
        /// </summary>
        Processed = 0,
        Running = 1,
        WithMissing = 2,

        // 050's search filter names: a session with missing persons still has unprocessed ones;
        // Any (any session) is new, after the stored values; Off and On are the filter's two states.
        NotProcessed = WithMissing,
        Any = 3,
        Off = NotProcessed,
        On = Processed





    }
}

namespace TelreRex.Client.ViewModels
{
    public enum PersonCheckpointStatus
    {

        /// <summary>
        /// Values are explicit so they keep their meaning when stored or sent.
        /// </summary>
        Processed = 0,
        Running = 1,
        WithMissing = 2





    }
}

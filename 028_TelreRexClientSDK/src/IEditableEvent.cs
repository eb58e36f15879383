/*
 * Marks an event with a settable flag that records whether it was edited.
 */
namespace TelreRex.Client.SDK;

public interface IEditableEvent
{
    bool WasEdited { get; set; }
}

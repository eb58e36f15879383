/*
 * Declares processing an imaged bus message into class counting info.
 */
namespace TelreRex.Analytics.Core.Helpers;

public interface INotifyEventsCaching
{
    ClassCountingInfo ProcessCache(ImagedBusMessage busMessage);
}

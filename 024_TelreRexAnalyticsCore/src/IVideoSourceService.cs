/*
 * Registers, finds and removes video sources by channel id; Find may return null.
 */
namespace TelreRex.Analytics.Core;

public interface IVideoSourceService
{
    void Register(int channelID, IVideoSource videoSource);
    void Remove(int channelID);
    IVideoSource? Find(int channelID);
}

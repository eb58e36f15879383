/*
 * Sets a channel's video mode, where null is allowed, and stream choice.
 */
namespace TelreRex {
	public interface IFrameOnDemandService {
		void SetMode(int channelId, VideoStreamMode? mode, bool useFirstStream);
	}
}

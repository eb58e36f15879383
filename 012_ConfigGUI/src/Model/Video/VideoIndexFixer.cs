/*
 * Numbers frames within each key-frame group. A key frame gets delta index 0, and its key index is
 * raised by one if it is not above the previous key index: a previous 5 and an incoming 5 give 6.
 */
using TelreRex.Play.Libav;

namespace ConfigGUI.Model.Video;

public class VideoIndexFixer
{
	private int _lastDeltaIndex;
	private int _lastKeyIndex;

	public void Make( VideoMessage message )
	{
		if ( message.IsKeyFrame )
		{
			message.DeltaFrameIndex = 0;
			_lastDeltaIndex = 0;

			if ( message.KeyFrameIdx <= _lastKeyIndex )
				message.KeyFrameIdx++;
		}
		else
		{
			message.DeltaFrameIndex = ++_lastDeltaIndex;
		}

		_lastKeyIndex = message.KeyFrameIdx;
	}
}

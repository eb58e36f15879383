/*
 * Turns playback settings into a storage filter once, at construction, and serializes it as FILTER
 * data. The server flag chooses between the 16-camera and 32-camera byte layouts of StorageFilter.
 */
using JetBrains.Annotations;
using TelreRex.Archive;

namespace TelreRex
{
	public sealed class SetArchiveFilterCommand : BinaryCommand
	{
		private readonly bool _is32Cams;

		internal StorageFilter Filter { get; }

		internal override BinaryCommands Command { get; } = BinaryCommands.FILTER;

		public SetArchiveFilterCommand(PlaybackSettings playbackSettings, bool is32CamsServer)
		{
			_is32Cams = is32CamsServer;
			Filter = CreateFilter(playbackSettings);
		}

		[NotNull]
		protected override byte[] GetData()
		{
			if (!_is32Cams)
			{
				return Filter.GetBytes16Cams();
			}
			return Filter.GetBytes32Cams();
		}

		[NotNull]
		private static StorageFilter CreateFilter([NotNull] PlaybackSettings settings)
		{
			uint digitalCameraMask = 0;
			uint alarmMask = 0;
			uint motionMask = 0;
			uint extAudioMask = 0;

			foreach (var channel in settings.Channels)
			{
				// Each channel ID is used as a bit position, so channel 3 sets 0x8 in every mask
				// its flags select.
				uint pow2 = (uint)(1 << channel.ChannelID);
				if (channel.IsPlayRecord)
				{
					digitalCameraMask |= pow2;
				}

				if (channel.IsPlayAlarm)
				{
					alarmMask |= pow2;
				}

				if (channel.IsPlayMotion)
				{
					motionMask |= pow2;
				}

				if (channel.IsPlayAudio)
				{
					extAudioMask |= pow2;
				}
			}

			// The filter always carries PlayDirection.Stop, AudioMask.None and zero skipped
			// frames. MotionMask keeps only the low 16 bits, so it covers channels 0 to 15 only.
			var filter = new StorageFilter
			{
				PlayDirection = PlayDirection.Stop,
				CameraMask = digitalCameraMask,
				AlarmMask = alarmMask,
				AudioMask = AudioMask.None,
				ExtAudioMask = extAudioMask,
				SkipFramesCount = 0,
				SkipSeconds = settings.SkipSecondsCount,
				MotionMask = (ushort)motionMask,
			};

			return filter;
		}
	}
}

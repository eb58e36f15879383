/*
 * Wraps a RealtimeProcessing as a player. It adds two suspend paths, window and widget, that block
 * each other, and it toggles audio through the shared SoundManager decoder.
 */
using System;
using System.Windows.Media.Imaging;
using TelreRex.Client.SDK;
using TelreRex.Play.Rendering;

namespace TelreRex.Client.Models;

public class RealTimePlayer : PlayerBase
{
	private bool _isExpandWidget;

	public RealTimePlayer(RealtimeProcessing rtProcessing)
		: base(rtProcessing)
	{
		RtProcessing = rtProcessing ?? throw new ArgumentNullException(nameof(rtProcessing));
	}

	/// <summary>
	/// _isExpandWindow being true means this path has not suspended the player. For example, after
	/// SuspendFromWidget sets _isExpandWidget, Suspend and Unsuspend do nothing until
	/// UnsuspendFromWidget clears it. Likewise, widget calls are ignored while this path holds the
	/// player suspended. Nothing changes if the processing is not playing.
	/// </summary>
	public override void Suspend()
	{
		if (_isExpandWindow && !_isExpandWidget)
		{
			if (RtProcessing.IsPlaying)
			{
				RtProcessing.Suspend();
				_isExpandWindow = false;
			}
		}
	}

	public override void Unsuspend()
	{
		if (!_isExpandWindow && !_isExpandWidget)
		{
			RtProcessing.Unsuspend();
			_isExpandWindow = true;
		}
	}

	public void SuspendFromWidget()
	{
		if (_isExpandWindow && !_isExpandWidget)
		{
			if (RtProcessing.IsPlaying)
			{
				RtProcessing.Suspend();
				_isExpandWidget = true;
			}
		}
	}

	public void UnsuspendFromWidget()
	{
		if (_isExpandWindow && _isExpandWidget)
		{
			RtProcessing.Unsuspend();
			_isExpandWidget = false;
		}
	}

	public override Marker Marker => Channel.Marker;

	public RealtimeProcessing Processing => RtProcessing;

	/// <summary>
	/// Acts as a toggle: if this provider is already the current decoder, audio is turned off, so
	/// two calls in a row end silent.
	/// </summary>
	public void StartAudio()
	{
		SoundManager.Decoder = SoundManager.Decoder != RtProcessing.AudioProvider ? RtProcessing.AudioProvider : null;
	}

	public void StopAudio()
	{
		if (SoundManager.Decoder == RtProcessing.AudioProvider)
		{
			SoundManager.Decoder = null;
		}
	}

	protected override void OnStopped()
	{
		StopAudio();
		base.OnStopped();
	}

	public Snapshot<BitmapSource> GetFrameSnapshot()
	{
		return RtProcessing.GetSnapshot();
	}

	private RealtimeProcessing RtProcessing { get; }
	protected override IVideoProcessing VideoProcessing => RtProcessing;

	private bool _isExpandWindow = true;
}

/*
 * Holds six title visibility flags, three with the RT prefix and three with the AR prefix, each
 * raising change notifications through SetProperty. TitleOptionsEx copies those six flags between
 * any two ITitleOptions objects, so a new instance from ForArchive can be filled from an existing
 * one.
 */
using TelreRex.Client.SDK;

namespace TelreRex.Client;

public class CustomTitleOptions : NotifyObject, ITitleOptions
{
	private          bool _rtVisibleTime;
	private          bool _rtVisibleDate;
	private          bool _rtVisibleChannel;
	private          bool _arVisibleDate;
	private          bool _arVisibleChannel;
	private          bool _arVisibleTime;
	public bool RTVisibleTime
	{
		get => _rtVisibleTime;
		set => SetProperty(ref _rtVisibleTime, value);
	}
	public bool RTVisibleDate
	{
		get => _rtVisibleDate;
		set => SetProperty(ref _rtVisibleDate, value);
	}
	public bool RTVisibleChannel
	{
		get => _rtVisibleChannel;
		set => SetProperty(ref _rtVisibleChannel, value);
	}
	public bool ARVisibleDate
	{
		get => _arVisibleDate;
		set => SetProperty(ref _arVisibleDate, value);
	}
	public bool ARVisibleChannel
	{
		get => _arVisibleChannel;
		set => SetProperty(ref _arVisibleChannel, value);
	}
	public bool ARVisibleTime
	{
		get => _arVisibleTime;
		set => SetProperty(ref _arVisibleTime, value);
	}
	/// <summary>
	/// The private constructor leaves ForArchive as the only way to get an instance.
	/// </summary>
	private CustomTitleOptions() { }
	/// <summary>
	/// Returns a new object with all six flags false.
	/// </summary>
	public static ITitleOptions ForArchive(ITitleOptions current)
	{
		return new CustomTitleOptions();
	}
}

public static class TitleOptionsEx
{
	/// <summary>
	/// Copies through dst's setters, so a notifying target raises its own change events; src is
	/// only read.
	/// </summary>
	public static void CopyTo(this ITitleOptions src, ITitleOptions dst)
	{
		dst.RTVisibleChannel = src.RTVisibleChannel;
		dst.RTVisibleTime    = src.RTVisibleTime;
		dst.RTVisibleDate    = src.RTVisibleDate;
		dst.ARVisibleChannel = src.ARVisibleChannel;
		dst.ARVisibleDate    = src.ARVisibleDate;
		dst.ARVisibleTime    = src.ARVisibleTime;
	}
}

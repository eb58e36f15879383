using System;

namespace TelreRex.Client.Models;

public interface IPlayerErrorsReporter
{
	/// <summary>
	/// One callback per player operation, each receiving the exception that the operation threw.
	/// </summary>
	void GetDaysListError(Exception exception);
	void GetDayRecordsError(Exception exception);
	void SetPositionError(Exception exception);
	void PlayForwardError(Exception exception);
	void PlayBackwardError(Exception exception);
	void FrameForwardError(Exception exception);
	void FrameBackError(Exception exception);
}

using JetBrains.Annotations;
using TelreRex.Utils;

namespace TelreRex;

/// <summary>
/// Acts on an IP camera signal, "[ptz] [sub] connect | disconnect | IPCAM_ERROR address reason...":
/// a connect restores the signal, a disconnect loses it, an error is reported.
/// </summary>
internal static class IPCameraSignalMessageProcessor
{
	public static void Process([NotNull] IPCameraSignal message, [NotNull] Action<IPCamErrorArgs> performError,
		[CanBeNull] Action updateSignalStatus, [CanBeNull] Action sendDisableResync)
	{
		var tokenizer = new StringTokenizer(message.Description);
		var isPtz = false;
		var isSubstream = false;
		var word = tokenizer.GetTokenOrReminder(' ');
		while (word is "ptz" or "sub")
		{
			isPtz |= word == "ptz";
			isSubstream |= word == "sub";
			word = tokenizer.GetTokenOrReminder(' ');
		}

		switch (word)
		{
			case "connect":
				updateSignalStatus?.Invoke();
				break;
			case "disconnect":
				sendDisableResync?.Invoke();
				break;
			case "IPCAM_ERROR":
				if (IPCamErrorParser.TryParse(tokenizer, isSubstream, isPtz, out var args))
					performError(args);
				break;
		}
	}
}

/*
 * Event arguments that carry one text message supplied by the raiser.
 */
using System;

namespace TelreRex.Configurator.ViewModels
{
	public class ErrorOnStartAudioEventArgs : EventArgs
	{
		public string Message
		{
			get;
			// Only the constructor sets this, so the message never changes afterward.
			private set;
		}

		public ErrorOnStartAudioEventArgs(string message)
		{
			Message = message;
		}
	}
}

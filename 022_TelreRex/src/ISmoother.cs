using System;

namespace TelreRex {
	interface ISmoother {
		/// <summary>
		/// The parameter name capturedFPS starts with a Cyrillic "с", so it must be typed exactly
		/// as it is written.
		/// </summary>
		TimeSpan Process(DateTime timestamp, bool isKeyFrame, int keyIndex, int capturedFPS);

		void Reset();
	}
}

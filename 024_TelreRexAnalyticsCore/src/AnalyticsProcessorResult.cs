/*
 * Pairs a frame with a flag saying whether it should be analyzed, and records the outcome of one
 * analysis pass: the frame, whether it was processed, and the events and objects found. Both
 * constructors throw ArgumentNullException on null, so Events and Objects are never null.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core
{
	public class AnalyzeFrame							  
	{									
		public VideoFrame SourceFrame { get; }
		public bool ShouldProcess { get; }
		public AnalyzeFrame(VideoFrame source, bool shouldProcess)
		{
			SourceFrame   = source ?? throw new ArgumentNullException("source");
			ShouldProcess = shouldProcess;
		}
	}
	public class AnalyticsProcessorResult
	{
		/// <summary>
		/// Builds a not-processed result with zero-length lists, so callers need no null checks.
		/// </summary>
		public static AnalyticsProcessorResult Empty(AnalyzeFrame frame)
		{
			return new AnalyticsProcessorResult(frame, false, Array.Empty<AnalyticsEvent>(), Array.Empty<AnalyticsObject>());
		}

		public AnalyzeFrame VideoFrame { get; }
		public bool WasProcessed { get; }
		public IReadOnlyList<AnalyticsEvent> Events { get; }
		public IReadOnlyList<AnalyticsObject> Objects { get; }

		public AnalyticsProcessorResult(AnalyzeFrame frame, bool wasProcessed, IReadOnlyList<AnalyticsEvent> events, IReadOnlyList<AnalyticsObject> objects)
		{
			VideoFrame = frame ?? throw new ArgumentNullException("frame");
			Events     = events ?? throw new ArgumentNullException("events");
			Objects    = objects ?? throw new ArgumentNullException("objects");

			WasProcessed = wasProcessed;
		}
	}
}

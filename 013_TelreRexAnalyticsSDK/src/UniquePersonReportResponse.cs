/*
 * JSON shapes for a unique-person report: the markers and time range, the interval length, and
 * either per-interval counts or a detailed list of appearances.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.SDK
{
	public class UniquePersonReportResponse
	{
		[JsonProperty("markers")]
		public string[] Markers { get; set; }

		[JsonProperty("start")]
		public DateTime StartTime { get; set; }

		[JsonProperty("end")]
		public DateTime EndTime { get; set; }

		/// <summary>
		/// Newtonsoft writes a TimeSpan as a string by default, so one hour appears as "01:00:00".
		/// </summary>
		[JsonProperty("interval")]
		public TimeSpan Interval { get; set; }

		/// <summary>
		/// Null lists are left out of the JSON, so a report may carry intervals, details, both or
		/// neither.
		/// </summary>
		[JsonProperty("intervals", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public List<UniquePersonReportInterval> Intervals { get; set; }

		[JsonProperty("detailed", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public DetailedUniqueReport Detailed { get; set; }
	}

	public class DetailedUniqueReport
	{
		[JsonProperty("appearances", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public List<ObjectAppearance> Appearances { get; set; }
	}

	/// <summary>
	/// The C# names differ from the JSON keys; for example, From maps to "start" and SkippedPersons
	/// maps to "excluded_total_persons".
	/// </summary>
	public class UniquePersonReportInterval
	{
		[JsonProperty("start")]
		public DateTime From { get; set; }

		[JsonProperty("end")]
		public DateTime To { get; set; }

		[JsonProperty("total_persons")]
		public int Persons { get; set; }

		[JsonProperty("unique_persons")]
		public int UniquePersons { get; set; }

		[JsonProperty("excluded_total_persons")]
		public int SkippedPersons { get; set; }

		[JsonProperty("excluded_unique_persons")]
		public int UniqueSkippedPersons { get; set; }
	}
}

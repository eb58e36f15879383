/*
 * Immutable request for a channel's activity report. It holds a date range, a daily time window
 * and the days of the week to include.
 */
using System;

namespace TelreRex.Analytics.SDK;

public record DeviceActivityReportRequest
(
    string ChannelID,
    DateTime StartDate,
    DateTime EndDate,
    TimeSpan StartTimeOfDay,
    TimeSpan EndTimeOfDay,
    DaysOfWeek DaysOfWeek
);

/*
 * Defines the JSON body for creating an export job: a required source, an optional watermark and
 * an output section whose codec defaults to H264.
 */
using System.Text.Json.Serialization;

namespace TelreRex.Exporter.Api.Requests
{
    public enum OutputCodec
    {
        H264,
        H265
    }

    public class OutputConfig
    {
        /// <summary>
        /// The destination is read from the JSON key "path", not "url".
        /// </summary>
        [JsonPropertyName("path")] public string Url { get; set; } = string.Empty;

        [JsonPropertyName("codec")] public OutputCodec? Codec { get; set; } = OutputCodec.H264;
    }

    public class WatermarkConfig
    {
        [JsonPropertyName("text")] public string? Text { get; set; }

        /// <summary>
        /// The 0.85 default applies when a watermark is sent without an opacity; the 0 to 1 range
        /// is checked in JobController.
        /// </summary>
        [JsonPropertyName("opacity")] public float Opacity { get; set; } = 0.85f;
    }


    public class CreateJobRequest
    {
        [JsonPropertyName("source")] public required SourceConfig Source { get; set; }

        [JsonPropertyName("watermark")] public WatermarkConfig? Watermark { get; set; }

        /// <summary>
        /// An omitted output section yields an empty Url and the H264 codec; an explicit JSON null
        /// for codec still sets Codec to null.
        /// </summary>
        [JsonPropertyName("output")] public OutputConfig Output { get; set; } = new OutputConfig();
    }
}

/*
 * Carries an upload session's result as an optional JSON body.
 */
using System.Text.Json;
using TelreRex.Exporter.Core;

namespace TelreRex.Exporter.Services;

public sealed record JsonUploadSessionResult(JsonElement? Body) : IUploadSessionResult;

/*
 * Extends VerifyPoint with a verify template, a reader device and a reader direction, each mapped
 * to a snake_case JSON key; Id and Name have no attribute, so they follow the serializer's default
 * naming.
 */
using System.Text.Json.Serialization;

namespace TelreRex.Integrations.PercoWeb.Models.Perco;

public record VerifyPointInternal(uint Id, string Name, [property: JsonPropertyName("verify_template_id")] uint VerifyTemplateId,
    [property: JsonPropertyName("reader_device_id")] uint ReaderDeviceId,
    [property: JsonPropertyName("reader_direction")] DirectionType ReaderDirection) : VerifyPoint(Id, Name);

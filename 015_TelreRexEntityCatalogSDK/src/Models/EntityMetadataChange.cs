/*
 * Two records of the same shape hold a metadata change and a deletion: kind, namespace, raw JSON
 * data and version.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TelreRex.EntityCatalog.SDK.Models;

public sealed record EntityMetadataChange(
	string Kind,
	string Namespace,
	JsonElement Data,
	uint Version);

public sealed record EntityMetadataDeletion(
	string Kind,
	string Namespace,
	JsonElement Data,
	uint Version);

/*
 * Data for creating a division: name, type id, optional parent id.
 */
using System;
using System.Text.Json.Serialization;

namespace TelreRex.EntityCatalog.SDK.Models;
public sealed record CreateDivisionRequest(
    string Name,
    Guid TypeId,
    Guid? ParentId = null);

/*
 * Division update request in which name, type id and parent id are all optional.
 */
using System;

namespace TelreRex.EntityCatalog.SDK.Models;
public sealed record UpdateDivisionRequest(
    string? Name = null,
    Guid? TypeId = null,
    Guid? ParentId = null);

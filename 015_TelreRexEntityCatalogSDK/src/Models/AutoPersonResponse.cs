using System;
using System.Text.Json.Serialization;

namespace TelreRex.EntityCatalog.SDK.Models;

/// <summary>
/// Person linked to an auto.
/// </summary>
public sealed record AutoPersonResponse(
    Guid Id,
    string LastName,
    string FirstName,
    string Patronymic
);

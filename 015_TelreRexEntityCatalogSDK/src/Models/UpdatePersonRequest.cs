/*
 * Immutable record of person fields to change; most default to null, while BirthDate and
 * PositionId default to the default value of Optional<T>.
 */
using System;
using System.Collections.Generic;
using TelreRex.EntityCatalog.SDK.Sys;

namespace TelreRex.EntityCatalog.SDK.Models;

public sealed record UpdatePersonRequest(string? LastName = null,
    string? FirstName = null,
    string? Patronymic = null,
    PersonGender? Gender = null,
    UploadFile? Photo = null,
    Optional<DateOnly> BirthDate = default,
    IReadOnlyCollection<Guid>? GroupIds = null,
    Optional<Guid> PositionId = default);

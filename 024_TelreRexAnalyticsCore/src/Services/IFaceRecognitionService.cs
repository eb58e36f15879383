/*
 * Combines face template migration and identification building with person search and
 * identification. It also covers unique-person reporting and exposes the license info and a Guid
 * generator.
 */
namespace TelreRex.Analytics.Core.Services;

public interface IFaceRecognitionService : IFaceRecognitionMigration, IFaceIdentificationBuilder
{
    FaceRecognitionLicenseInfo LicenseInfo { get; }
    IGuidGenerator GuidGenerator { get; }

    Task<Int32> GetPersonIndexSizeAsync(CancellationToken cancellationToken);

    /// <summary>
    /// Both overloads return only person Guids; one searches by trace and the other by photo.
    /// </summary>
    Task<IReadOnlyList<Guid>> FindSimilarPersonsAsync(SearchByTraceRequest request, CancellationToken cancellationToken);
    Task<IReadOnlyList<Guid>> FindSimilarPersonsAsync(SearchByPhotoRequest request, CancellationToken cancellationToken);

    Task<IdentifiedFace> IdentPersonAsync(SearchByPhotoRequest request, CancellationToken cancellationToken);
    Task<IReadOnlyList<TraceInfo>> ReportUniquePersonAsync(UniquePersonRequest request, CancellationToken cancellationToken);
    Boolean UniquePersonReportCheck();
}

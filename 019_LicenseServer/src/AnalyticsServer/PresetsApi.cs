/*
 * Typed client for the analytics license preset endpoints. Each method passes a URI, an HTTP verb
 * and an optional body to the shared HttpClient's SendAsync extension, and returns its ApiResult
 * unchanged. Listing and creating use the collection URI. Getting, updating and deleting append
 * the preset id to that URI.
 */
using LicenseServer.Domain;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LicenseServer.AnalyticsServer;

public class PresetsApi(HttpClient httpClient, Uri baseAddress)
{
    private readonly HttpClient _httpClient = httpClient;
    private readonly Uri _baseUri = new Uri(baseAddress, "/api/presets/analytics/");

    public Task<ApiResult<IReadOnlyList<AnalyticsServerLicensePreset>>> GetAllAsync(CancellationToken cancellationToken)
    {
        return _httpClient.SendAsync<object, IReadOnlyList<AnalyticsServerLicensePreset>>(_baseUri, HttpMethod.Get, null, cancellationToken);
    }

    public Task<ApiResult<AnalyticsServerLicensePreset>> GetAsync(Guid presetId, CancellationToken cancellationToken)
    {
        return _httpClient.SendAsync<object, AnalyticsServerLicensePreset>(new Uri(_baseUri, presetId.ToString()), HttpMethod.Get, null, cancellationToken);
    }

    public Task<ApiResult<AnalyticsServerLicensePreset>> CreateAsync(AddAnalyticsServerLicensePresetRequest request, CancellationToken cancellationToken)
    {
        return _httpClient.SendAsync<AddAnalyticsServerLicensePresetRequest, AnalyticsServerLicensePreset>(_baseUri, HttpMethod.Post, request, cancellationToken);
    }

    public Task<ApiResult<AnalyticsServerLicensePreset>> UpdateAsync(Guid presetId, UpdateAnalyticsServerLicensePresetRequest request, CancellationToken cancellationToken)
    {
        // Sends a partial update as PATCH to the preset's own URI, where the id is added below the
        // collection path.
        return _httpClient.SendAsync<UpdateAnalyticsServerLicensePresetRequest, AnalyticsServerLicensePreset>(new Uri(_baseUri, presetId.ToString()), HttpMethod.Patch, request, cancellationToken);
    }

    public Task<ApiResult> DeleteAsync(Guid presetId, CancellationToken cancellationToken)
    {
        return _httpClient.SendAsync<object>(new Uri(_baseUri, presetId.ToString()), HttpMethod.Delete, null, cancellationToken);
    }
}

/*
 * Wraps an analytics server's HTTP API. Each method resolves a route against the caller's base
 * address and, where there is a body, serializes it to UTF-8 JSON with one shared settings object.
 * It sends the request through HttpMethods and deserializes the reply text into an SDK type.
 * Channels, channel source and analytics settings, server info, status, storage, license, events,
 * counter reports and access settings each get read or write calls. The class keeps no state that
 * calls change, only constant routes and the serializer settings, so calls need no particular
 * order. Credentials travel as the ServerUser argument; the two server-info reads pass null
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.JsonConverters;
using TelreRex.Analytics.SDK.Utils;
using TelreRex.Analytics.SDK.Types;
using TelreRex.Analytics.Utils.HttpApi;

namespace TelreRex.Analytics.Utils.HttpApi
{
    public sealed class AnalyticServiceHttp : IAnalyticServiceHttp
    {
        private const string ChannelsRoutePrefix  = "/api/channels/";
        private const string EventsRoutePrefix    = "/api/events/";
        private const string ChannelsSourceSubrouteSuffix    = "/source/";
        private const string ChannelsAnalyticsSubrouteSuffix    = "/analytics/";
        private const string ServerRoutePrefix  = "/api/server";
        private const string StorageRoutePrefix  = "api/storage";
        private const string StatusRoutePrefix  = "api/status";
        private const string CommandsRoutePrefix  = "api/commands";
        private const string AccessRoutePrefix  = "api/access";

        /// <summary>
        /// Shared by every method except the events read. NullValueHandling.Ignore omits null
        /// properties from request bodies and skips null JSON values when reading, leaving the
        /// target's defaults. The converters handle detector-type values, byte arrays and the
        /// System.Drawing float geometry types. SizeFConverter is written with its namespace so
        /// that the one in SDK.JsonConverters is the one used.
        /// </summary>
        private readonly JsonSerializerSettings _jsonSerializerSettings = new JsonSerializerSettings()
        {
            NullValueHandling = NullValueHandling.Ignore,
            Formatting = Formatting.None,
            Converters = new List<JsonConverter>
            {
                new SdkDetectorTypesReadConverter(),
                new SdkDetectorTypesWriteConverter(),
                new SquareByteArrayConverter(),
                new SDK.JsonConverters.SizeFConverter(), new PointFConverter(), new RectangleFConverter()
            }
        };

        public async Task<ChannelInfo[]> GetAnalyticsChannelsInfoAsync(Uri address, TimeSpan timeOut, ServerUser user)
        {
            // The reply is expected to be a JSON array covering all channels, read from the
            // collection route without an id.
            string channelsInfoString = await HttpMethods.HttpGetStringAsync(
                new Uri(address, ChannelsRoutePrefix), timeOut, user);

            return JsonConvert.DeserializeObject<ChannelInfo[]>(channelsInfoString, _jsonSerializerSettings);
        }

        public async Task<Channel> GetAnalyticsChannelAsync(Uri address, TimeSpan timeOut, int channelId, ServerUser user)
        {
            string channelInfo = await HttpMethods.HttpGetStringAsync(
                new Uri(address, $"{ChannelsRoutePrefix}{channelId}"), timeOut, user);

            return JsonConvert.DeserializeObject<Channel>(channelInfo, _jsonSerializerSettings);
        }

        /// <summary>
        /// Creation posts the whole channel to the collection route, while update and delete
        /// address a single channel by id. The bool result is passed through unchanged from
        /// HttpMethods.
        /// </summary>
        public async Task<bool> CreateAnalyticsChannelAsync(Uri address, TimeSpan timeOut, Channel channel, ServerUser user)
        { 
            string route = ChannelsRoutePrefix;
            var content = new StringContent(JsonConvert.SerializeObject(channel, _jsonSerializerSettings), Encoding.UTF8, "application/json");

            return await HttpMethods.HttpPostStringAsync(new Uri(address, route), timeOut, content, user);
        }

        public async Task<bool> UpdateAnalyticsChannelAsync(Uri address, TimeSpan timeOut, int channelId, Channel channel, ServerUser user)
        {
            string route = $"{ChannelsRoutePrefix}{channelId}";
            var content = new StringContent(JsonConvert.SerializeObject(channel, _jsonSerializerSettings), Encoding.UTF8, "application/json");

            return await HttpMethods.HttpPutStringAsync(new Uri(address, route), timeOut, content, user);
        }

        public async Task<bool> DeleteAnalyticsChannelAsync(Uri address, TimeSpan timeOut, int channelId, ServerUser user)
        {
            return await HttpMethods.HttpDeleteAsync(
                new Uri(address, $"{ChannelsRoutePrefix}{channelId}"), timeOut, user);            
        }

        public async Task<string> GetAnalyticsChannelSourceAsync(Uri address, TimeSpan timeOut, int channelId, ServerUser user)
        {
            return await HttpMethods.HttpGetStringAsync(
                new Uri(address, $"{ChannelsRoutePrefix}{channelId}{ChannelsSourceSubrouteSuffix}"), timeOut, user);
        }

        public async Task<bool> SetAnalyticsChannelSourceAsync(Uri address, TimeSpan timeOut, int channelId, string source, ServerUser user)
        {
            // The source is sent as a JSON string literal, not raw text. JsonConvert.ToString adds
            // the surrounding quotes and escapes inner quotes and control characters, and a null
            // source is sent as an empty literal. The matching GET returns the reply body as is,
            // without decoding it.
            var routeUri = new Uri(address, $"{ChannelsRoutePrefix}{channelId}{ChannelsSourceSubrouteSuffix}");
            source = JsonConvert.ToString(source ?? string.Empty);
            var contentString = new StringContent(source, Encoding.UTF8, "application/json");

            return await HttpMethods.HttpPutStringAsync(routeUri, timeOut, contentString, user);
        }

        public async Task<AnalyticsSettings> GetChannelAnalyticsSettingsAsync(Uri address, TimeSpan timeOut, int channelId, ServerUser user)
        {
            string analyticsSettings = await HttpMethods.HttpGetStringAsync(
                new Uri(address, $"{ChannelsRoutePrefix}{channelId}{ChannelsAnalyticsSubrouteSuffix}"), timeOut, user);

            return JsonConvert.DeserializeObject<AnalyticsSettings>(analyticsSettings, _jsonSerializerSettings);
        }

        public async Task<bool> SetChannelAnalyticsSettingsAsync(Uri address, TimeSpan timeOut, int channelId,
            AnalyticsSettings analyticsSettings, ServerUser user)
        {
            var route = $"{ChannelsRoutePrefix}{channelId}{ChannelsAnalyticsSubrouteSuffix}";
            var content = new StringContent(JsonConvert.SerializeObject(analyticsSettings, _jsonSerializerSettings), Encoding.UTF8, "application/json");

            return await HttpMethods.HttpPutStringAsync(new Uri(address, route), timeOut, content, user);
        }

        /// <summary>                                                                                                       
        /// Получает информацию о сервисе
        /// </summary>                                                                                                      
        public async Task<ServerInfo> GetServerInfoAsync(Uri address, TimeSpan timeOut)
        {
            // The reply is read without the shared user credentials.
            var uri = new Uri(address, ServerRoutePrefix);
            try
            {
                string response = await HttpMethods.HttpGetStringAsync(uri, timeOut, null);

                return JsonConvert.DeserializeObject<ServerInfo>(response, _jsonSerializerSettings);
            }
            catch (Exception ex)
            {
                // The exception is written to the console and then rethrown with a bare throw, so
                // callers still see the original exception and stack trace.
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>                                                                                                       
        /// Получает информацию о сервисе
        /// </summary>                                                                                                      
        public async Task<ServerInfo> GetServerInfoAsync(Uri address, CancellationToken cancellationToken)
        {
            var uri = new Uri(address, ServerRoutePrefix);
            try
            {
                // This overload passes no timeout and a cancellation token instead, so ending the
                // call is left to the token.
                string response = await HttpMethods.HttpGetStringAsync(uri, null, cancellationToken);

                return JsonConvert.DeserializeObject<ServerInfo>(response, _jsonSerializerSettings);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>                                                                                                       
        /// Обновляет информацию о сервисе
        /// </summary>                                                                                                      
        public async Task<bool> UpdateServerInfoAsync(Uri address, TimeSpan timeOut, ServerInfo serverInfo, ServerUser user)
        {
            // Uses its own literal route below the server route rather than ServerRoutePrefix. The
            // updated info goes in a PUT body.
            var routeUri = new Uri(address, "/api/server/update");
            var content = new StringContent(JsonConvert.SerializeObject(serverInfo, _jsonSerializerSettings), Encoding.UTF8, "application/json");
            return await HttpMethods.HttpPutStringAsync(routeUri, timeOut, content, user);
        }

        /// <summary>                                                                                                       
        /// Перезагружает сервер
        /// </summary>                                                                                                      
        public async Task SendRebootServerAsync(Uri address, TimeSpan timeout, ServerUser serverUser)
        {
            // The restart command is issued as a GET to the commands route.
            var uri = new Uri(address, $"{CommandsRoutePrefix}/restart");
            // The reply text is read but not used, so the task only reports whether the request
            // completed or threw.
            string response = await HttpMethods.HttpGetStringAsync(uri, timeout, serverUser);
        }

        public async Task<ServerStatus> GetServerStatusAsync(Uri serverUri, ServerUser serverUser, TimeSpan timeout)
        {
            string responseString =
                await HttpMethods.HttpGetStringAsync(new Uri(serverUri, StatusRoutePrefix), timeout, serverUser);
            return JsonConvert.DeserializeObject<ServerStatus>(responseString, _jsonSerializerSettings);
        }

        public async Task<Exception> CheckStorageConnection(Uri address, TimeSpan timeOut, ServerUser user, StorageConnectionSettings storageConnectionSettings)
        {
            var uri = new Uri(address, $"{StorageRoutePrefix}/check");
            // StorageConnectionCheckSettings carries the caller's timeout in the body together
            // with the connection settings. The server therefore receives the same timeout that
            // limits this HTTP call.
            var content = new StringContent(JsonConvert.SerializeObject(new StorageConnectionCheckSettings(storageConnectionSettings, timeOut), _jsonSerializerSettings), Encoding.UTF8, "application/json");
            // Sent as a PUT through the lower-level HttpSendAsync, which returns the whole
            // response message instead of a string or bool.
            var response = await HttpMethods.HttpSendAsync(uri, HttpMethod.Put, HttpCompletionOption.ResponseContentRead, content, user, timeOut);

            string responseString =  await response.Content.ReadAsStringAsync();
            // The result is whatever the reply body deserializes to as an Exception. The caller
            // interprets that value as the outcome of the connection check.
            return JsonConvert.DeserializeObject<Exception>(responseString, _jsonSerializerSettings);
        }

        public async Task<StorageSettings> GetStorageSettingsAsync(Uri address, TimeSpan timeout, ServerUser serverUser)
        {
            string responseString =
                await HttpMethods.HttpGetStringAsync(new Uri(address, StorageRoutePrefix), timeout, serverUser);
            return JsonConvert.DeserializeObject<StorageSettings>(responseString, _jsonSerializerSettings);
        }

        public async Task<bool> UpdateStorageSettingsAsync(Uri address, ServerUser serverUser, StorageSettings storageSettings, TimeSpan timeout)
        {
            // Reads and writes of storage settings share the same relative route and differ only
            // by HTTP verb.
            var routeUri = new Uri(address, $"{StorageRoutePrefix}");
            var content = new StringContent(JsonConvert.SerializeObject(storageSettings, _jsonSerializerSettings), Encoding.UTF8, "application/json");

            return await HttpMethods.HttpPutStringAsync(routeUri, timeout, content, serverUser);
        }

        /// <summary>                                                                                                       
        /// Получает информацию о лицензии
        /// </summary>                                                                                                      
        public async Task<LicenseInfo> GetServerLicenseInfoAsync(Uri address, TimeSpan timeOut, ServerUser user)
        {
            // License info uses an absolute literal route under /api/server, not the relative
            // storage-style routes.
            string responseString = await HttpMethods.HttpGetStringAsync(
                new Uri(address, "/api/server/license"), timeOut, user);

            var resultingInfo = JsonConvert.DeserializeObject<LicenseInfo>(responseString, _jsonSerializerSettings);

            return resultingInfo;
        }

        public async Task<List<AnalyticsEvent>> GetServerEventsByFilter(Uri address, TimeSpan timeOut, EventsRequestFilter requestFilter, ServerUser user)
        {
            var route = EventsRoutePrefix;
            // The filter is serialized with the shared settings, so any null filter fields are
            // left out of the POST body.
            var content = new StringContent(JsonConvert.SerializeObject(requestFilter, _jsonSerializerSettings), Encoding.UTF8, "application/json");
            var responseMessage = await HttpMethods.HttpSendAsync(new Uri(address, route),
                HttpMethod.Post, HttpCompletionOption.ResponseContentRead, content, user, timeOut);
            string responseString = await responseMessage.Content.ReadAsStringAsync();

            // The reply uses separate settings that hold only SdkEventTypesConverter. The shared
            // converters and null handling therefore do not apply when events are deserialized.
            var settings = new JsonSerializerSettings
            {
                Converters = new List<JsonConverter> { new SdkEventTypesConverter() }
            };


           return  JsonConvert.DeserializeObject<List<AnalyticsEvent>>(responseString, settings);
        }

        public async Task<CounterReport> GetCounterReportAsync(Uri address, TimeSpan timeOut, DateTime date, int channelID, ServerUser user)
        {
            // With the kind set to Unspecified, the date is serialized without a Z or offset
            // suffix. The server sees the clock time as given.
            date = DateTime.SpecifyKind(date, DateTimeKind.Unspecified);
            // The window is exactly 24 hours from the given value, and its time of day is kept,
            // not truncated. For example, a value at 13:30 covers 13:30 to 13:30 the next day.
            // With a one-hour Interval that span holds 24 intervals. The channel id is sent as
            // text.
            var postData = new CounterReportRequest()
            {
                DateTimeFrom = date,
                DateTimeTo = date.AddDays(1),
                Interval = TimeSpan.FromHours(1),
                ChannelID = channelID.ToString()
            };

            var route = $"/api/events/report/counter/";
            var content = new StringContent(JsonConvert.SerializeObject(postData, _jsonSerializerSettings), Encoding.UTF8, "application/json");
            // The report request is a POST to a literal route under the events prefix, carrying
            // the filter in its body.
            var responseMessage = await HttpMethods.HttpSendAsync(new Uri(address, route),
                HttpMethod.Post, HttpCompletionOption.ResponseContentRead, content, user, timeOut);
            string responseString = await responseMessage.Content.ReadAsStringAsync();

            return JsonConvert.DeserializeObject<CounterReport>(responseString, _jsonSerializerSettings);
        }

        public async Task<AccessSettings> GetAccessSettings(Uri serviceUri, TimeSpan timeout, ServerUser serverUser)
        {
            string responseString =
                await HttpMethods.HttpGetStringAsync(new Uri(serviceUri, AccessRoutePrefix), timeout, serverUser);
            return JsonConvert.DeserializeObject<AccessSettings>(responseString, _jsonSerializerSettings);
        }

        public async Task<bool> SetAccessSettings(Uri serviceUri,
            AccessSettings accessSettings,TimeSpan timeout,  ServerUser serverUser)
        {
            // Reads and writes of access settings use the same relative route, with GET to read
            // and PUT to write.
            var routeUri = new Uri(serviceUri, AccessRoutePrefix);
            var content = new StringContent(JsonConvert.SerializeObject(accessSettings, _jsonSerializerSettings), Encoding.UTF8, "application/json");

            return await HttpMethods.HttpPutStringAsync(routeUri, timeout, content, serverUser);
        }
    }
}

using TelreRex.Analytics.SDK.HttpApi.ApiCollection;

namespace TelreRex.Analytics.SDK.Http;

/// <summary>
/// The analytics server's HTTP API, one property per area. All areas share one HttpMethods, so the
/// bearer that a login or SetBearerAuth stores signs every later request sent without a
/// ServerUser, and one RequestParameters, which the calls without parameters use.
/// </summary>
public sealed class AnalyticServiceHttp
{
    private readonly HttpMethods _httpMethods = new();

    private AnalyticServiceHttp(RequestParameters requestParameters)
    {
        RequestParameters = requestParameters;
        var json = SdkJsonSettings.Create();
        var http = _httpMethods;
        Auth = new AuthApi("api/auth", json, requestParameters, http);
        Access = new AccessApi("api/access", json, requestParameters, http);
        AnalyticsProcessor = new AnalyticsProcessorApi("api/processor", json, requestParameters, http);
        Channels = new ChannelsApi("api/channels/", json, requestParameters, http);
        ChannelsGroups = new CRUDApi<ChannelsGroup, ChannelsGroup>("api/channelsgroups/", json, requestParameters, http);
        Commands = new CommandsApi("api/commands", json, requestParameters, http, new Version());
        Events = new EventsApi("api/events/", json, requestParameters, http);
        Images = new ImagesApi("api/images/", json, requestParameters, http);
        Integrations = new IntegrationsApi("api/integrations/", json, requestParameters, http);
        Macros = new MacrosApi("api/macros/", json, requestParameters, http);
        Server = new ServerApi("api/server", json, requestParameters, http);
        ServiceMigrations = new ServiceMigrationsApi("api/migrations/", json, requestParameters, http);
        Status = new StatusApi("api/status", json, requestParameters, http);
        Storage = new StorageApi("api/storage", json, requestParameters, http);
        FaceRecognition = new FaceRecognitionApi("api/face", json, requestParameters, http);
        PersonCheckpointEvents = new PersonCheckpointEventsApi("api/checkpoint/", json, requestParameters, http);
        LicensePlateRecognition = new LicensePlateRecognitionApi("api/auto", json, requestParameters, http);
        Parking = new ParkingApi("api/parking", json, requestParameters, http);
        RepeatedPassage = new RepeatedPassageApi(json, requestParameters, http);
        AutoAlarmEvents = new AutoAlarmEventsApi("api/auto/alarm", json, requestParameters, http);
        LicensePlateConditions = new CRUDApi<LicensePlateCondition, AlarmConditionDescription>("api/auto/conditions/", json, requestParameters, http);
        WagonRecognition = new WagonRecognitionApi("api/wagon", json, requestParameters, http);
        CodeRecognition = new CodeRecognitionApi(json, requestParameters, http);
        CodeRecognized = new CodeRecognizedApi("api/code/recognized", json, requestParameters, http);
        AlarmCodes = new CRUDApi<AlarmCodeDetailed, AlarmCode>("api/code/codes/", json, requestParameters, http);
        CodesGroups = new CRUDApi<CodesGroupDetailed, CodesGroup>("api/code/groups/", json, requestParameters, http);
        CodeAlarmConditions = new CRUDApi<CodeAlarmCondition, AlarmConditionDescription>("api/code/conditions/", json, requestParameters, http);
        CodeAlarmEvents = new CodeAlarmEventsApi("api/code/alarm", json, requestParameters, http);
        ClassCountingCondition = new CRUDApi<ClassCountingCondition, AlarmConditionDescription>("api/classcounting/conditions/", json, requestParameters, http);
        ClassCountingEvents = new ClassCountingEventsApi("api/classcounting", json, requestParameters, http);
        GestureConditions = new CRUDApi<GestureCondition, AlarmConditionDescription>("api/gesture/conditions/", json, requestParameters, http);
        GestureConditionEvents = new GestureConditionEventsApi("api/gesture", json, requestParameters, http);
        QrVerification = new QrVerificationApi("api/qr/events", json, requestParameters, http);
        QrVerificationAlarmEvents = new QrVerificationAlarmEventsApi("api/qr/alarm", json, requestParameters, http);
    }

    /// <summary>
    /// The parameters of the calls without parameters: change them in place to point this service
    /// at a server.
    /// </summary>
    public RequestParameters RequestParameters { get; }

    public AuthApi Auth { get; }
    public AccessApi Access { get; }
    public AnalyticsProcessorApi AnalyticsProcessor { get; }
    public ChannelsApi Channels { get; }
    public CRUDApi<ChannelsGroup, ChannelsGroup> ChannelsGroups { get; }
    public CommandsApi Commands { get; private set; }
    public EventsApi Events { get; }
    public ImagesApi Images { get; }
    public IntegrationsApi Integrations { get; }
    public MacrosApi Macros { get; }
    public ServerApi Server { get; }
    public ServiceMigrationsApi ServiceMigrations { get; }
    public StatusApi Status { get; }
    public StorageApi Storage { get; }
    public FaceRecognitionApi FaceRecognition { get; }
    public PersonCheckpointEventsApi PersonCheckpointEvents { get; }
    public LicensePlateRecognitionApi LicensePlateRecognition { get; }
    public ParkingApi Parking { get; }
    public RepeatedPassageApi RepeatedPassage { get; }
    public AutoAlarmEventsApi AutoAlarmEvents { get; }
    public CRUDApi<LicensePlateCondition, AlarmConditionDescription> LicensePlateConditions { get; }
    public WagonRecognitionApi WagonRecognition { get; }
    public CodeRecognitionApi CodeRecognition { get; }
    public CodeRecognizedApi CodeRecognized { get; }
    public CRUDApi<AlarmCodeDetailed, AlarmCode> AlarmCodes { get; }
    public CRUDApi<CodesGroupDetailed, CodesGroup> CodesGroups { get; }
    public CRUDApi<CodeAlarmCondition, AlarmConditionDescription> CodeAlarmConditions { get; }
    public CodeAlarmEventsApi CodeAlarmEvents { get; }
    public CRUDApi<ClassCountingCondition, AlarmConditionDescription> ClassCountingCondition { get; }
    public ClassCountingEventsApi ClassCountingEvents { get; }
    public CRUDApi<GestureCondition, AlarmConditionDescription> GestureConditions { get; }
    public GestureConditionEventsApi GestureConditionEvents { get; }
    public QrVerificationApi QrVerification { get; }
    public QrVerificationAlarmEventsApi QrVerificationAlarmEvents { get; }

    /// <summary>
    /// A service for calls that pass their own parameters. Its restart command takes the oldest
    /// form, a GET.
    /// </summary>
    public static AnalyticServiceHttp Create() => new(new RequestParameters());

    /// <summary>
    /// A service bound to the given parameters; the server's API version, read from its info,
    /// chooses the form of the restart command.
    /// </summary>
    public static async Task<AnalyticServiceHttp> CreateAsync(RequestParameters requestParameters, CancellationToken cancellationToken)
    {
        var service = new AnalyticServiceHttp(requestParameters);
        var serverInfo = await service.Server.GetServerInfoAsync(cancellationToken).ConfigureAwait(false);
        if (Version.TryParse(serverInfo?.ApiVersion, out var apiVersion))
            service.Commands = new CommandsApi("api/commands", SdkJsonSettings.Create(), requestParameters, service._httpMethods, apiVersion);
        return service;
    }

    public Bearer? GetBearer() => _httpMethods.Bearer;

    public void SetBearerAuth(string token) => _httpMethods.SetBearer(new Bearer(token));

    /// <summary>
    /// Logs in with the ServerUser of the given parameters and keeps the token for later calls.
    /// </summary>
    public async Task<string> JwtAuthPostAsync(RequestParameters parameters, CancellationToken cancellationToken)
    {
        var bearer = await Auth.LoginPostAsync(parameters, cancellationToken).ConfigureAwait(false);
        if (string.IsNullOrEmpty(bearer?.Token))
            throw new NotAuthException("The server gave no token");
        _httpMethods.SetBearer(bearer);
        return bearer.Token;
    }

    /// <summary>
    /// The login of servers that take it as a GET with Basic credentials and answer the token as
    /// text; the token is kept for later calls.
    /// </summary>
    public async Task<string> JwtAuthGetAsync(RequestParameters parameters, CancellationToken cancellationToken)
    {
        var token = (await Auth.LoginGetAsync(parameters, cancellationToken).ConfigureAwait(false))?.Trim().Trim('"');
        if (string.IsNullOrEmpty(token))
            throw new NotAuthException("The server gave no token");
        SetBearerAuth(token);
        return token;
    }

    /// <summary>
    /// Logs in with this service's own parameters.
    /// </summary>
    public Task<string> LoginAsync(CancellationToken cancellationToken) => JwtAuthPostAsync(RequestParameters, cancellationToken);
}

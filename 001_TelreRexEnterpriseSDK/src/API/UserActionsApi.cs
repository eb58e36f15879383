/*
 * Exposes a query over a log of user actions: GetEventsAsync posts a GetEventsRequest and gets
 * back a list of UserAction objects. The request carries a server id, optional user and time
 * criteria, and a list of UserActionFilter records. Both the filters and the returned actions are
 * polymorphic JSON types, and each one's discriminator is its own class name. System.Text.Json
 * rebuilds each action through its single public constructor, so constructor parameters and
 * discriminator strings together fix the wire format.
 */
using System.Text.Json.Serialization;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Enterprise.SDK.Core;

namespace TelreRex.Enterprise.SDK.API;

/// <summary>
/// All request and result types are nested here, so callers name them as UserActionsApi.UserAction
/// and so on.
/// </summary>
public class UserActionsApi : BaseApi
{
    /// <summary>
    /// Internal, so only code inside the SDK assembly can create the client. "UserActions" is the
    /// fixed segment handed to BaseApi, and GetUri builds its addresses from it.
    /// </summary>
    internal UserActionsApi(HttpClientInternal httpClientInternal, Uri address)
        : base(httpClientInternal, address, "UserActions") { }

    /// <summary>
    /// Returns the task from PostRequiredAsync directly instead of awaiting it, so no async state
    /// machine is created here. Errors and cancellation surface through the returned task and its
    /// WebRequiredResult.
    /// </summary>
    public Task<WebRequiredResult<IReadOnlyList<UserAction>>> GetEventsAsync(
        GetEventsRequest request,
        CancellationToken cancellationToken
    )
    {
        var uri = GetUri("", "");

        // The type arguments give the body type sent (GetEventsRequest) and the type the response
        // is deserialized into (IReadOnlyList<UserAction>). Because the second is the abstract
        // base, each element is resolved through the discriminators declared on UserAction.
        return _httpClientInternal.PostRequiredAsync<GetEventsRequest, IReadOnlyList<UserAction>>(uri, request, cancellationToken);
    }

    /// <summary>
    /// Positional record, so System.Text.Json fills Id, Title and HasAudio through its constructor,
    /// and two instances with equal values compare equal.
    /// </summary>
    public record ChannelWithAudioDescription(uint Id, string Title, bool HasAudio);

    /// <summary>
    /// With no options set, System.Text.Json reads and writes the discriminator in a "$type"
    /// property. Each value here comes from nameof, so renaming a derived class changes the string
    /// on the wire and breaks payloads that use the old name. A type not listed here cannot be
    /// deserialized as a UserAction.
    /// </summary>
    [JsonPolymorphic]
    [JsonDerivedType(typeof(UserFailedToLoginAction), nameof(UserFailedToLoginAction))]
    [JsonDerivedType(typeof(UserLoggedInAction), nameof(UserLoggedInAction))]
    [JsonDerivedType(typeof(UserLoggedOutAction), nameof(UserLoggedOutAction))]
    [JsonDerivedType(typeof(UserWatchedChannelsInRealtimeAction), nameof(UserWatchedChannelsInRealtimeAction))]
    [JsonDerivedType(typeof(UserWatchedChannelsInArchiveAction), nameof(UserWatchedChannelsInArchiveAction))]
    [JsonDerivedType(typeof(UserExportedChannelsAction), nameof(UserExportedChannelsAction))]
    [JsonDerivedType(typeof(UserRotatedCameraAction), nameof(UserRotatedCameraAction))]
    [JsonDerivedType(typeof(UserSwitchedOutPinAction), nameof(UserSwitchedOutPinAction))]
    [JsonDerivedType(typeof(UserRanEventAction), nameof(UserRanEventAction))]
    [JsonDerivedType(typeof(UserGotServersLogAction), nameof(UserGotServersLogAction))]
    [JsonDerivedType(typeof(UserTookSnapshootAction), nameof(UserTookSnapshootAction))]
    public abstract class UserAction
    {
        /// <summary>
        /// Get-only properties have no setter, so deserialization must go through the constructor.
        /// Each constructor parameter has to match a property name (case is ignored), or
        /// System.Text.Json throws when it reads the type.
        /// </summary>
        public DateTime Timestamp { get; }
        public VideoServerId ServerId { get; }
        public string ServerTitle { get; }
        /// <summary>
        /// Nullable, so an action can arrive without a user id while UserName and UserAddress are
        /// still typed as non-null strings.
        /// </summary>
        public UserId? UserId { get; }
        public string UserName { get; }
        public string UserAddress { get; }

        /// <summary>
        /// Protected and on an abstract class, so the base is never built directly. Every derived
        /// constructor passes the six shared fields through unchanged.
        /// </summary>
        protected UserAction(
            DateTime timestamp,
            VideoServerId serverId,
            string serverTitle,
            UserId? userId,
            string userName,
            string userAddress
        )
        {
            Timestamp = timestamp;
            ServerId = serverId;
            ServerTitle = serverTitle;
            UserId = userId;
            UserName = userName;
            UserAddress = userAddress;
        }
    }

    public class UserFailedToLoginAction : UserAction
    {
        public UserFailedToLoginAction(
            DateTime timestamp,
            VideoServerId serverId,
            string serverTitle,
            UserId? userId,
            string userName,
            string userAddress
        )
            : base(timestamp, serverId, serverTitle, userId, userName, userAddress) { }
    }

    public class UserLoggedInAction : UserAction
    {
        public UserLoggedInAction(
            DateTime timestamp,
            VideoServerId serverId,
            string serverTitle,
            UserId? userId,
            string userName,
            string userAddress
        )
            : base(timestamp, serverId, serverTitle, userId, userName, userAddress) { }
    }

    public class UserLoggedOutAction : UserAction
    {
        public UserLoggedOutAction(
            DateTime timestamp,
            VideoServerId serverId,
            string serverTitle,
            UserId? userId,
            string userName,
            string userAddress
        )
            : base(timestamp, serverId, serverTitle, userId, userName, userAddress) { }
    }

    /// <summary>
    /// Adds only the channel list to the shared fields. Each channel also carries whether audio was
    /// part of the viewing.
    /// </summary>
    public class UserWatchedChannelsInRealtimeAction : UserAction
    {
        public IReadOnlyList<ChannelWithAudioDescription> Channels { get; }

        public UserWatchedChannelsInRealtimeAction(
            DateTime timestamp,
            VideoServerId serverId,
            string serverTitle,
            UserId? userId,
            string userName,
            string userAddress,
            IReadOnlyList<ChannelWithAudioDescription> channels
        )
            : base(timestamp, serverId, serverTitle, userId, userName, userAddress)
        {
            Channels = channels;
        }
    }

    /// <summary>
    /// Same as the real-time action plus a TimeRange, giving the archive span the listed channels
    /// cover.
    /// </summary>
    public class UserWatchedChannelsInArchiveAction : UserAction
    {
        public TimeRange Range { get; }
        public IReadOnlyList<ChannelWithAudioDescription> Channels { get; }

        public UserWatchedChannelsInArchiveAction(
            DateTime timestamp,
            VideoServerId serverId,
            string serverTitle,
            UserId? userId,
            string userName,
            string userAddress,
            TimeRange range,
            IReadOnlyList<ChannelWithAudioDescription> channels
        )
            : base(timestamp, serverId, serverTitle, userId, userName, userAddress)
        {
            Range = range;
            Channels = channels;
        }
    }

    public class UserExportedChannelsAction : UserAction
    {
        public TimeRange Range { get; }
        public IReadOnlyList<ChannelWithAudioDescription> Channels { get; }

        public UserExportedChannelsAction(
            DateTime timestamp,
            VideoServerId serverId,
            string serverTitle,
            UserId? userId,
            string userName,
            string userAddress,
            TimeRange range,
            IReadOnlyList<ChannelWithAudioDescription> channels
        )
            : base(timestamp, serverId, serverTitle, userId, userName, userAddress)
        {
            Range = range;
            Channels = channels;
        }
    }

    /// <summary>
    /// Names the channel by both its numeric id and its display name. Only one channel is recorded
    /// per action.
    /// </summary>
    public class UserRotatedCameraAction : UserAction
    {
        public uint ChannelId { get; }
        public string ChannelName { get; }

        public UserRotatedCameraAction(
            DateTime timestamp,
            VideoServerId serverId,
            string serverTitle,
            UserId? userId,
            string userName,
            string userAddress,
            uint channelId,
            string channelName
        )
            : base(timestamp, serverId, serverTitle, userId, userName, userAddress)
        {
            ChannelId = channelId;
            ChannelName = channelName;
        }
    }

    /// <summary>
    /// State is a plain bool, so every action of this kind carries a definite on or off value.
    /// StateMessage comes alongside it as text.
    /// </summary>
    public class UserSwitchedOutPinAction : UserAction
    {
        public uint ChannelId { get; }
        public string ChannelName { get; }
        public uint PinId { get; }
        public string PinName { get; }
        public bool State { get; }
        public string StateMessage { get; }

        /// <summary>
        /// Parameter names mirror the properties one for one (pinId to PinId, stateMessage to
        /// StateMessage). That matching is what lets System.Text.Json bind all six extra values.
        /// </summary>
        public UserSwitchedOutPinAction(
            DateTime timestamp,
            VideoServerId serverId,
            string serverTitle,
            UserId? userId,
            string userName,
            string userAddress,
            uint channelId,
            string channelName,
            uint pinId,
            string pinName,
            bool state,
            string stateMessage
        )
            : base(timestamp, serverId, serverTitle, userId, userName, userAddress)
        {
            ChannelId = channelId;
            ChannelName = channelName;
            PinId = pinId;
            PinName = pinName;
            State = state;
            StateMessage = stateMessage;
        }
    }

    public class UserRanEventAction : UserAction
    {
        public int EventId { get; }
        public string MacroName { get; }

        public UserRanEventAction(
            DateTime timestamp,
            VideoServerId serverId,
            string serverTitle,
            UserId? userId,
            string userName,
            string userAddress,
            int eventId,
            string macroName
        )
            : base(timestamp, serverId, serverTitle, userId, userName, userAddress)
        {
            EventId = eventId;
            MacroName = macroName;
        }
    }

    public class UserGotServersLogAction : UserAction
    {
        public TimeRange Range { get; }

        public UserGotServersLogAction(
            DateTime timestamp,
            VideoServerId serverId,
            string serverTitle,
            UserId? userId,
            string userName,
            string userAddress,
            TimeRange range
        )
            : base(timestamp, serverId, serverTitle, userId, userName, userAddress)
        {
            Range = range;
        }
    }

    /// <summary>
    /// Unlike the other channel-based actions, the id property here is Channel, not ChannelId.
    /// Payloads must use that key.
    /// </summary>
    public class UserTookSnapshootAction : UserAction
    {
        public uint Channel { get; }
        public string ChannelName { get; }
        public DateTime SnapshootTime { get; }
        public string Description { get; }

        /// <summary>
        /// SnapshootTime is a single DateTime separate from Timestamp, so the moment captured can
        /// differ from when the action was logged.
        /// </summary>
        public UserTookSnapshootAction(
            DateTime timestamp,
            VideoServerId serverId,
            string serverTitle,
            UserId? userId,
            string userName,
            string userAddress,
            uint channel,
            string channelName,
            DateTime snapshootTime,
            string description
        )
            : base(timestamp, serverId, serverTitle, userId, userName, userAddress)
        {
            Channel = channel;
            ChannelName = channelName;
            SnapshootTime = snapshootTime;
            Description = description;
        }
    }

    /// <summary>
    /// ServerId is the only scalar criterion without a nullable type. UserId, UserName,
    /// UserAddress, Start and End may each be null. Filters is a non-nullable list of polymorphic
    /// filter records.
    /// </summary>
    public record GetEventsRequest(
        VideoServerId ServerId,
        UserId? UserId,
        string? UserName,
        string? UserAddress,
        DateTime? Start,
        DateTime? End,
        IReadOnlyList<UserActionFilter> Filters
    );

    /// <summary>
    /// There is no [JsonPolymorphic] here, but [JsonDerivedType] alone turns on polymorphic
    /// handling with the default "$type" discriminator. The discriminators are class names, so each
    /// filter is serialized with its own fields plus that name.
    /// </summary>
    [JsonDerivedType(typeof(UserFailedToLoginActionFilter), nameof(UserFailedToLoginActionFilter))]
    [JsonDerivedType(typeof(UserLoggedInActionFilter), nameof(UserLoggedInActionFilter))]
    [JsonDerivedType(typeof(UserLoggedOutActionFilter), nameof(UserLoggedOutActionFilter))]
    [JsonDerivedType(typeof(UserWatchedChannelsInRealtimeActionFilter), nameof(UserWatchedChannelsInRealtimeActionFilter))]
    [JsonDerivedType(typeof(UserWatchedChannelsInArchiveActionFilter), nameof(UserWatchedChannelsInArchiveActionFilter))]
    [JsonDerivedType(typeof(UserExportedChannelsActionFilter), nameof(UserExportedChannelsActionFilter))]
    [JsonDerivedType(typeof(UserControlledCameraActionFilter), nameof(UserControlledCameraActionFilter))]
    [JsonDerivedType(typeof(UserSwitchedOutPinActionFilter), nameof(UserSwitchedOutPinActionFilter))]
    [JsonDerivedType(typeof(UserRanEventActionFilter), nameof(UserRanEventActionFilter))]
    [JsonDerivedType(typeof(UserGotServersLogActionFilter), nameof(UserGotServersLogActionFilter))]
    [JsonDerivedType(typeof(UserTookSnapshootActionFilter), nameof(UserTookSnapshootActionFilter))]
    public abstract record UserActionFilter;

    /// <summary>
    /// Has no parameters, so it serializes as little more than its discriminator. The same holds
    /// for the login and logout filters below.
    /// </summary>
    public record UserFailedToLoginActionFilter : UserActionFilter;

    public record UserLoggedInActionFilter : UserActionFilter;

    public record UserLoggedOutActionFilter : UserActionFilter;

    /// <summary>
    /// Each parameterized filter repeats a VideoServerId of its own, separate from the ServerId on
    /// GetEventsRequest.
    /// </summary>
    public record UserWatchedChannelsInRealtimeActionFilter(
        VideoServerId ServerId,
        IReadOnlyList<uint> Channels
    ) : UserActionFilter;

    public record UserWatchedChannelsInArchiveActionFilter(
        VideoServerId ServerId,
        IReadOnlyList<uint> Channels,
        TimeRange Range
    ) : UserActionFilter;

    public record UserExportedChannelsActionFilter(
        VideoServerId ServerId,
        IReadOnlyList<uint> Channels,
        TimeRange Range
    ) : UserActionFilter;

    public record UserControlledCameraActionFilter(
        VideoServerId ServerId,
        IReadOnlyList<uint> Channels
    ) : UserActionFilter;

    /// <summary>
    /// Targets a single channel and pin rather than a list. State is nullable here, unlike
    /// UserSwitchedOutPinAction.State, so a filter can be sent with no state value.
    /// </summary>
    public record UserSwitchedOutPinActionFilter(
        VideoServerId ServerId,
        uint Channel,
        uint Pin,
        bool? State
    ) : UserActionFilter;

    /// <summary>
    /// Identifies the event only by its numeric EventId. There is no macro name, although the
    /// matching action carries one.
    /// </summary>
    public record UserRanEventActionFilter(VideoServerId ServerId, int EventId)
        : UserActionFilter;

    public record UserGotServersLogActionFilter(
        VideoServerId ServerId,
        TimeRange Range
    ) : UserActionFilter;

    /// <summary>
    /// SnapshootTime is a TimeRange here, while on UserTookSnapshootAction it is a single DateTime.
    /// The filter therefore describes a span of capture times, not one instant.
    /// </summary>
    public record UserTookSnapshootActionFilter(
        VideoServerId ServerId,
        IReadOnlyList<uint> Channels,
        TimeRange SnapshootTime
    ) : UserActionFilter;
}

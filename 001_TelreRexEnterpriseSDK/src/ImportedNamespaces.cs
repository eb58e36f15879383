// The namespace TelreRex.Enterprise.SDK.Extensions is imported by API/EventsSubscriptionApi.cs,
// which uses none of its members; this declaration only makes it exist.
namespace TelreRex.Enterprise.SDK.Extensions
{
}

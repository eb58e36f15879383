/*
 * The values rise with image detail, and the subscriptions manager uses the numerically highest
 * one.
 */
namespace TelreRex.IntegrationV1;

internal enum EventSubscriptionMode
{
	WithoutImage = 0,
	WithSubstreamImage = 1,
	WithMainstreamImage = 2,
}

/*
 * Names seven platform modules as enum members with default values from zero to six.
 */
namespace LicenseServer.Domain
{
    public enum PlatformModuleType
    {
        Triggers,
        Radars,
        EventsHandling,
        UsersActionsLogging,
        ChannelsReservation,
        Tracking,
        Trassir
    }
}

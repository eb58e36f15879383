/*
 * Records a video server's requested and obtained counts as unsigned integers, plus a demo flag.
 */
using TelreRex.Enterprise.Domain.Shared;

namespace LicenseServer.Domain;

public record VideoServerObtainedLicenseInfo(VideoServerId ServerId, uint Requested, uint Obtained, bool IsDemo);

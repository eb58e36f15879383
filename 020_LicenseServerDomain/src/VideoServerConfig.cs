using TelreRex.Enterprise.Domain.Shared;

namespace LicenseServer.Domain;

/// <summary>
/// Конфигурация сервера видеонаблюдения.
/// Информация, которая может быть интересна лицензирующему серверу
/// </summary>
/// <param name="ServerId">Идентификатор сервера</param>
/// <param name="ChannelsCount">Количество каналов в конфигурации, за которые можно выдавать лицензии</param>
public record VideoServerConfig(VideoServerId ServerId, uint ChannelsCount);

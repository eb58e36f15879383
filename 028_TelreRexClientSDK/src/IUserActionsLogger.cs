namespace TelreRex.Client.SDK;

/// <summary>
/// Куда записывать действия пользователя
/// </summary>
public interface IUserActionsLogger {
    /// <summary>
    /// Отправить запрос на снапшот
    /// </summary>
    /// <param name="channelID">Какой канал</param>
    /// <param name="snapshootTime">Время запроса</param>
    void SnapshotTaken(int channelID, DateTime snapshootTime);
}

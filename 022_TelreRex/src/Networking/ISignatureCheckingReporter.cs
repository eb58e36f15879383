using TelreRex.Enterprise.Domain.Shared;

namespace TelreRex.Networking
{
    /// <summary>
    /// Every callback gets the same server identity (id, host, port, title), so one handler can log
    /// each case the same way. UnknownEncodeMethod also passes the unrecognized method code first.
    /// All methods return void, so a reporter passes no result back.
    /// </summary>
    public interface ISignatureCheckingReporter
    {
        /// <summary>
        /// Сервер не занесен в список разрешенных
        /// </summary>
        void UnknownServer(VideoServerId serverId, string host, ushort port, string title);

        /// <summary>
        /// Неизвестный ключ для сервера
        /// </summary>
        void InvalidKey(VideoServerId serverId, string host, ushort port, string title);

        /// <summary>
        /// Не совпадает контрольная сумма, т.е. данные были исказены или на сервере был изменен алгоритм
        /// подписывания
        /// </summary>
        void InvalidSignature(VideoServerId serverId, string host, ushort port, string title);

        /// <summary>
        /// Получен сервер работающий в Demo-режиме. Используется для тестирования
        /// </summary>
        void DemoModeDataDetected(VideoServerId serverId, string host, ushort port, string title);

        /// <summary>
        /// Получен сервер не работающий в Demo-режиме. Используется для тестирования
        /// </summary>
        void KeyModeDataDetected(VideoServerId serverId, string host, ushort port, string title);

        /// <summary>
        /// Неизвестный способ подписывания ответов сервера. Возможно, требуется обновление клиента
        /// </summary>
        void UnknownEncodeMethod(int methodCode, VideoServerId serverId, string host, ushort port, string title);
    }
}


namespace TelreRex.Client.Services
{
    /// <summary>
    /// Command names equal the constant names themselves via nameof, so renaming a constant changes
    /// the command key.
    /// </summary>
    public static class AppCommands
    {
        /// <summary>
        /// Перелогиниться без перезапуска
        /// </summary>
        public const string Relogin = nameof(Relogin);
        
        /// <summary>
        /// Перелогиниться в предприятие
        /// </summary>
        public const string ReloginEnterprise = nameof(ReloginEnterprise);

        /// <summary>
        /// Перезапустить и перелогиниться
        /// </summary>
        public const string Shutdown = nameof(Shutdown);
        
        /// <summary>
        /// Перелогиниться без перезапуска, применить новые настройки для соединения
        /// </summary>
        public const string DirectRelogin = nameof(DirectRelogin);
        /// <summary>
        /// Системная информация
        /// </summary>
        public const string SystemInfo = nameof(SystemInfo);
    }
}

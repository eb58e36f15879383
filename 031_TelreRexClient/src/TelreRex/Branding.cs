namespace TelreRex
{
    /// <summary>
    /// Информация о прикладных программах, СПУ, и т.п.
    /// </summary>
    public static class Branding
    {
        /// <summary>
        /// Внутреннее имя компании компании.
        /// </summary>
        public const string CompanyName = "Torlarex";

        /// <summary>
        /// Публичное имя компании.
        /// </summary>
        public const string PublicCompanyName = "ООО \"ALVETIA+\"";

        /// <summary>
        /// Год основания компании.
        /// </summary>
        public const string DominationFoundationYear = "2004";

        /// <summary>
        /// Текущий год
        /// </summary>
        public const string DominationCurrentYear = "2025";

        /// <summary>
        /// Информация о прикладных программах
        /// </summary>
        public static class Client
        {
            /// <summary>
            /// Главный исполняемый файл Domination Client.
            /// </summary>
            public const string MainExeFile = "Domination Client.exe";

            /// <summary>
            /// Исполняемый файл Domination Client Settings.
            /// </summary>
            public const string SettingsExeFile = "Domination ClientSettings.exe";

            /// <summary>
            /// Исполняемый файл служебного процесса
            /// </summary>
            public const string BridgeExeFile = "Domination.IpcBridge.exe";

            /// <summary>
            /// Исполняемый файл для создания дампов.
            /// </summary>
            public const string DumpExeFile = "createdump.exe";

            /// <summary>
            /// Имя файла лицензии Клиента Domination.
            /// </summary>
            public const string LicenseFileName = "LicenseClient";

            /// <summary>
            /// Имя приложения.
            /// </summary>
            public const string AppName = "Domination Client";

            /// <summary>
            /// Файл инсталлятора обновлений.
            /// </summary>
            public const string MsiFile = "Domination Client Update.msi";

            /// <summary>
            /// Имя продукта.
            /// </summary>
            public const string ProductName = "Domination Client";

            /// <summary>
            /// Имя процесса Клиента Domination.
            /// </summary>
            public const string OriginalMainExeFile = "TelreRex.Client.exe";

            /// <summary>
            /// Имя процесса настроек Клиента Domination
            /// </summary>
            public const string OriginalSettingsExeFile = "TelreRex.ClientSettings.exe";

            /// <summary>
            /// Имя служебного процесса
            /// </summary>
            public const string OriginalBridgeExeFile = "TelreRex.IpcBridge.exe";

            /// <summary>
            /// Описание продукта Domination Client.
            /// </summary>
            public static string Description = "Domination Видеоклиент";

            /// <summary>
            /// Версия продукта Domination Client.
            /// </summary>
            public const string Version = "2.20";
        }

        /// <summary>
        /// Информация о прикладных программах
        /// </summary>
        public static class Configurator
        {
            /// <summary>
            /// Имя приложения.
            /// </summary>
            public const string AppName = "Domination Configurator";

            /// <summary>
            /// Файл инсталлятора обновлений.
            /// </summary>
            public const string MsiFile = "Domination Configurator Update.msi";

            /// <summary>
            /// Имя процесса Конфигуратора Domination.
            /// </summary>
            public const string OriginalMainExeFile = "TelreRex.Configurator.exe";

            /// <summary>
            /// Имя файла лицензии Конфигуратора.
            /// </summary>
            public const string LicenseFileName = "LicenseConfigurator";

            /// <summary>
            /// Имя процесса Конфигуратора.
            /// </summary>
            public const string MainExeFile = "Domination Configurator.exe";

            /// <summary>
            /// Имя продукта.
            /// </summary>
            public const string ProductName = "Domination Configurator";

            /// <summary>
            /// Описание продукта Domination Configurator.
            /// </summary>
            public static string Description = "Domination Конфигуратор";

            /// <summary>
            /// Версия продукта Domination Configurator.
            /// </summary>
            public const string Version = "2.20";
        }
    }
}

using System.ComponentModel;
using System.Windows.Media;
using MaterialDesignThemes.Wpf;
using Colors = System.Windows.Media.Colors;

namespace ConfigGUI.Model;

public enum MigrationStatus
{
    //
    // Сводка:
    //     Недоступна
    [Description("Недоступна")]
    NotAvailable,
    //
    // Сводка:
    //     Не выполнялась
    [Description("Не выполнялась")]
    NotStarted,
    //
    // Сводка:
    //     В процессе выполнения
    [Description("В процессе")]
    InProgress,
    //
    // Сводка:
    //     Выполнена
    [Description("Выполнена")]
    Completed,
    //
    // Сводка:
    //     Отменена
    [Description("Отменена")]
    Cancelled,
    //
    // Сводка:
    //     Выполнена с ошибками
    [Description("Выполнена с ошибками")]
    Failed,
    //
    // Сводка:
    //     Запланирована
    [Description("Запланирована")]
    Scheduled
}

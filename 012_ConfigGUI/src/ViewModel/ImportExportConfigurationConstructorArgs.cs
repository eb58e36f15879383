using ConfigGUI.Model.Data;

namespace ConfigGUI.ViewModel;

/// <summary>
/// Параметры конструктора модели диалогов ImportConfigurationView и ExportConfigurationView
/// </summary>
/// <param name="Data">Модель данных конфигуратора</param>
/// <param name="FilePath">Путь к файлу действий</param>
public record ImportExportConfigurationConstructorArgs(DataModel Data, string FilePath);

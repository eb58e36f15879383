using Newtonsoft.Json;

namespace ConfigGUI.Model;

/// <summary>
/// An action compared by identity arguments through IsTheSame; Name is serialized.
/// </summary>
public interface IAutomationAction
{
    /// <summary>
    /// Проверка, содержит ли в себе аргументы подаваемого уникального идетификатора
    /// </summary>
    /// <param name="automationAction">Сравнивать с объектом</param>
    public bool IsTheSame(IAutomationAction automationAction);
    [JsonProperty] public string Name { get; set; }
}

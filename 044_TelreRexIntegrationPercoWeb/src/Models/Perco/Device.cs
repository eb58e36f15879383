using System.Text.Json;
using System.Text.Json.Serialization;

namespace TelreRex.Integrations.PercoWeb.Models.Perco;

/// <summary>
/// Параметры проверки в «мягком» режиме: время ожидания ответа.
/// </summary>
public record WaitTime(
    [property: JsonPropertyName("input")] string Input,
    [property: JsonPropertyName("selector")] uint Selector
);

/// <summary>
/// Настройки «мягкого» режима проверки.
/// </summary>
public record Soft(
    [property: JsonPropertyName("wait_time")] WaitTime Wait_time
);

/// <summary>
/// Настройки верификации СКУД.
/// </summary>
public record Verification(
    [property: JsonPropertyName("soft")] Soft Soft
);

/// <summary>
/// Направление прохода: блок верификации.
/// </summary>
public record Direction(
    [property: JsonPropertyName("verification")] Verification Verification
);

/// <summary>
/// Поле данных устройства.
/// </summary>
public record Data(
    [property: JsonPropertyName("direction_1")] Direction Direction1
);

/// <summary>
/// Полная схема данных устройства, как это возвращает API Perco-Web.
/// </summary>
public record DeviceSchema(
    [property: JsonPropertyName("data")] Data Data
)
{
    /// <summary>
    /// Получает тайм-аут ожидания ответа устройства в секундах. При отсутствии секунд возвращает 10 секунд.
    /// </summary>
    public TimeSpan GetWaitTimeout()
    {
        // A missing direction or soft block, or a Selector of 2, ignores Input and falls back to
        // the 10-second default.
        if (Data.Direction1?.Verification.Soft == null || Data.Direction1.Verification.Soft.Wait_time.Selector == 2)
        {
            return TimeSpan.FromSeconds(10);
        }

        // Input is parsed with the current culture, so "15" gives 15 seconds; empty or null
        // text falls back to the 10-second default, and non-numeric text throws.
        if (string.IsNullOrWhiteSpace(Data.Direction1.Verification.Soft.Wait_time.Input))
        {
            return TimeSpan.FromSeconds(10);
        }

        return TimeSpan.FromSeconds(Double.Parse(Data.Direction1.Verification.Soft.Wait_time.Input));
    }
}

using System.Globalization;
using System.Text.Json;
using TelreRex.Enterprise.Domain.Shared.EventsHandling;
using Xunit;

namespace TelreRex.Enterprise.Domain.Shared.Tests;

public class SensorEventArgsJsonConverterTests
{
    public enum Level { Low, High }

    [Fact]
    public void An_event_read_back_is_the_event_written_on_a_machine_with_a_decimal_comma()
    {
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("ru-RU");
        try
        {
            var timestamp = new DateTime(2024, 3, 1, 10, 0, 0, DateTimeKind.Utc);
            foreach (var written in new ISensorEventArgs[] { new SensorEventArgs<double>(timestamp, 1.5), new SensorEventArgs<Level>(timestamp, Level.High) })
            {
                var read = JsonSerializer.Deserialize<ISensorEventArgs>(JsonSerializer.Serialize(written));

                Assert.Equal(written, read);
                Assert.Equal(DateTimeKind.Utc, read!.Timestamp.Kind);
            }
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }
}

namespace TelreRex.Reports.DeviceActivity.ViewModels;

/// <summary>
/// A file format the device-activity report exports to, as the format list shows it.
/// </summary>
public abstract class FormatsExport
{
    public abstract string Name { get; }

    public override string ToString() => Name;
}

public class FormatExportImage : FormatsExport
{
    public override string Name => "Изображение";
}

public class FormatExportCsv : FormatsExport
{
    public override string Name => "CSV";
}

using Serilog.Templates.Themes;

namespace TelreRex.Exporter;

/// <summary>
/// The console theme of the service's log: Serilog.Expressions 5.0, the version served, has no
/// theme of the sixteen basic ANSI colours, which any terminal shows.
/// </summary>
internal static class TemplateThemeExtensions
{
    extension(TemplateTheme)
    {
        public static TemplateTheme Sixteen => new(new Dictionary<TemplateThemeStyle, string>
        {
            [TemplateThemeStyle.Text] = "\x1b[0m",
            [TemplateThemeStyle.SecondaryText] = "\x1b[90m",
            [TemplateThemeStyle.TertiaryText] = "\x1b[90m",
            [TemplateThemeStyle.Invalid] = "\x1b[33m",
            [TemplateThemeStyle.Null] = "\x1b[34m",
            [TemplateThemeStyle.Name] = "\x1b[0m",
            [TemplateThemeStyle.String] = "\x1b[36m",
            [TemplateThemeStyle.Number] = "\x1b[35m",
            [TemplateThemeStyle.Boolean] = "\x1b[34m",
            [TemplateThemeStyle.Scalar] = "\x1b[32m",
            [TemplateThemeStyle.LevelVerbose] = "\x1b[90m",
            [TemplateThemeStyle.LevelDebug] = "\x1b[37m",
            [TemplateThemeStyle.LevelInformation] = "\x1b[37;1m",
            [TemplateThemeStyle.LevelWarning] = "\x1b[33;1m",
            [TemplateThemeStyle.LevelError] = "\x1b[31;1m",
            [TemplateThemeStyle.LevelFatal] = "\x1b[31;1m",
        });
    }
}

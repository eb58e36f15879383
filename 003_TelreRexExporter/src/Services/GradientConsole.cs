/*
 * Prints text to the console, its colour blended character by character from a start RGB colour to
 * an end one. WriteGradient takes the caller's mode or one found by DetectColorSupport from
 * redirection, platform and environment variables. A writer for each mode then emits one ANSI
 * escape before every character and a reset at the end. The kernel32 imports only serve to switch
 * on escape handling in a Windows console.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace TelreRex.Exporter.Services;

public static class GradientConsole
{
    // ------- Windows WinAPI imports -------
    [DllImport("kernel32.dll", SetLastError = true)]
    [SuppressMessage("Interoperability", "CA1401:P/Invokes should not be visible", Justification = "<Pending>")]
    static extern nint GetStdHandle(int nStdHandle);

    [DllImport("kernel32.dll", SetLastError = true)]
    [SuppressMessage("Interoperability", "CA1401:P/Invokes should not be visible", Justification = "<Pending>")]
    static extern bool GetConsoleMode(nint h, out uint m);

    [DllImport("kernel32.dll", SetLastError = true)]
    [SuppressMessage("Interoperability", "CA1401:P/Invokes should not be visible", Justification = "<Pending>")]
    static extern bool SetConsoleMode(nint h, uint m);

    // ------- Public API -------
    /// <summary>
    /// Writes gradient text to the console. Automatically detects supported color mode.
    /// </summary>
    public static void WriteGradient(
        string text,
        (byte R, byte G, byte B) startColor,
        (byte R, byte G, byte B) endColor,
        ColorSupport? support = null,
        bool applyGammaCorrection = true)
    {
        // Empty or null text prints nothing, not even a colour reset.
        if (string.IsNullOrEmpty(text)) return;

        var mode = support ?? DetectColorSupport();
        switch (mode)
        {
            case ColorSupport.TrueColor:
                WriteTrueColor(text, startColor, endColor, applyGammaCorrection);
                break;
            case ColorSupport.Extended256:
                Write256Color(text, startColor, endColor);
                break;
            case ColorSupport.Basic16:
                Write16Color(text, startColor, endColor);
                break;
            default:
                WriteAsciiGradient(text);
                break;
        }
    }

    // ------- Color rendering methods -------
    private static void WriteTrueColor(string text, (byte R, byte G, byte B) s, (byte R, byte G, byte B) e, bool gamma)
    {
        (double r, double g, double b) startLin = gamma ? SrgbToLinear(s) : (s.R / 255.0, s.G / 255.0, s.B / 255.0);
        (double r, double g, double b) endLin = gamma ? SrgbToLinear(e) : (e.R / 255.0, e.G / 255.0, e.B / 255.0);

        for (int i = 0; i < text.Length; i++)
        {
            // t runs evenly from 0 at the first character to 1 at the last, for example 0, 0.25,
            // 0.5, 0.75, 1 for five characters. A single character takes the start colour, which
            // also avoids dividing by zero.
            double t = text.Length == 1 ? 0 : i / (double)(text.Length - 1);
            // Channels are blended as linear values and re-encoded to sRGB. Halfway from black to
            // white gives 0.5 linear, which ApplyGamma turns into 188, not the 128 produced by the
            // byte-blending writers.
            byte r = ApplyGamma(Interpolate(startLin.r, endLin.r, t));
            byte g = ApplyGamma(Interpolate(startLin.g, endLin.g, t));
            byte b = ApplyGamma(Interpolate(startLin.b, endLin.b, t));
            Console.Write($"\x1b[38;2;{r};{g};{b}m{text[i]}");
        }

        Console.Write("\x1b[0m");
    }

    private static void Write256Color(string text, (byte R, byte G, byte B) s, (byte R, byte G, byte B) e)
    {
        for (int i = 0; i < text.Length; i++)
        {
            double t = text.Length == 1 ? 0 : i / (double)(text.Length - 1);
            byte r = (byte)Math.Round(Interpolate(s.R, e.R, t));
            byte g = (byte)Math.Round(Interpolate(s.G, e.G, t));
            byte b = (byte)Math.Round(Interpolate(s.B, e.B, t));
            int code = RgbTo256(r, g, b);
            Console.Write($"\x1b[38;5;{code}m{text[i]}");
        }

        Console.Write("\x1b[0m");
    }

    private static void Write16Color(string text, (byte R, byte G, byte B) s, (byte R, byte G, byte B) e)
    {
        for (int i = 0; i < text.Length; i++)
        {
            double t = text.Length == 1 ? 0 : i / (double)(text.Length - 1);
            byte r = (byte)Math.Round(Interpolate(s.R, e.R, t));
            byte g = (byte)Math.Round(Interpolate(s.G, e.G, t));
            byte b = (byte)Math.Round(Interpolate(s.B, e.B, t));

            // The palette entry supplies the SGR foreground code itself, 30–37 or 90–97.
            int ansiColor = RgbToBasic16(r, g, b);
            Console.Write($"\x1b[{ansiColor}m{text[i]}");
        }

        Console.Write("\x1b[0m");
    }

    private static void WriteAsciiGradient(string text)
    {
        // Ignores the colours: prints the text as plain output.
        Console.Write(text);

        Console.WriteLine();
    }

    // ------- Math & Conversion Helpers -------
    private static double Interpolate(double a, double b, double t) => a + (b - a) * t;

    private static (double r, double g, double b) SrgbToLinear((byte R, byte G, byte B) c)
    {
        double ToLinear(byte v)
        {
            double d = v / 255.0;
            // Standard sRGB decoding: a linear segment below 0.04045 and the 2.4 power curve above
            // it, so 128 becomes about 0.216.
            return d <= 0.04045 ? d / 12.92 : Math.Pow((d + 0.055) / 1.055, 2.4);
        }

        return (ToLinear(c.R), ToLinear(c.G), ToLinear(c.B));
    }

    private static byte ApplyGamma(double linear)
    {
        double ToSrgb(double x) => x <= 0.0031308 ? x * 12.92 : 1.055 * Math.Pow(x, 1.0 / 2.4) - 0.055;
        // Re-encodes to sRGB, scales to 0–255 and clamps before the byte cast, so rounding cannot
        // wrap.
        return (byte)Math.Clamp(Math.Round(ToSrgb(linear) * 255.0), 0, 255);
    }

    /// <summary>
    /// Gray is assumed when red is within 14 of green and green within 14 of blue. Gray uses only
    /// red on the 24-step ramp, so (128,128,128) gives 232 + round(11.55) = 244. Other colours map
    /// to the 6×6×6 cube starting at 16, so (255,0,0) gives 16 + 5·36 = 196.
    /// </summary>
    private static int RgbTo256(byte r, byte g, byte b)
    {
        int ToCube(byte v) => (int)Math.Round(v / 255.0 * 5.0);

        // If gray, use grayscale block (232–255)
        if (Math.Abs(r - g) < 15 && Math.Abs(g - b) < 15)
            return 232 + (int)Math.Round(r / 255.0 * 23.0);

        return 16 + ToCube(r) * 36 + ToCube(g) * 6 + ToCube(b);
    }

    private static int RgbToBasic16(byte r, byte g, byte b)
    {
        int best = 37; // default white
        int bestDist = int.MaxValue;
        // Picks the entry with the smallest squared RGB distance, and strict less-than keeps the
        // earlier entry on ties. For example, (200,30,30) is 2700 from (170,0,0) and 9075 from
        // (255,85,85), so 31 wins.
        foreach (var (pr, pg, pb, ansi) in Ansi16Palette)
        {
            int dr = r - pr, dg = g - pg, db = b - pb;
            int dist = dr * dr + dg * dg + db * db;
            if (dist < bestDist)
            {
                bestDist = dist;
                best = ansi;
            }
        }

        return best;
    }

    // ------- Color Support Detection -------
    public static ColorSupport DetectColorSupport()
    {
        // Redirected output gets no escapes, so files and pipes receive plain text.
        if (Console.IsOutputRedirected)
            return ColorSupport.None;

        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            // On Windows, failing to switch on escape processing gives Basic16. Otherwise the
            // true-colour variables decide between 24-bit and 256 colours.
            bool ansi = EnableWindowsAnsiSupport();
            if (!ansi)
                return ColorSupport.Basic16;

            return IsTrueColorEnv() ? ColorSupport.TrueColor : ColorSupport.Extended256;
        }

        // Unix-based terminal detection
        if (IsTrueColorEnv())
            return ColorSupport.TrueColor;

        // A missing TERM counts as empty and falls through to Basic16. The 256/kitty/alacritty
        // test runs first, so a TERM such as linux-256color still yields Extended256.
        string? term = Environment.GetEnvironmentVariable("TERM")?.ToLowerInvariant() ?? "";
        if (term.Contains("256") || term.Contains("kitty") || term.Contains("alacritty"))
            return ColorSupport.Extended256;
        if (term == "dumb" || term.Contains("linux"))
            return ColorSupport.None;

        return ColorSupport.Basic16;
    }

    private static bool IsTrueColorEnv()
    {
        string? ct = Environment.GetEnvironmentVariable("COLORTERM")?.ToLowerInvariant();
        string? tp = Environment.GetEnvironmentVariable("TERM_PROGRAM")?.ToLowerInvariant();
        // Both variables are compared in lowercase. COLORTERM must match exactly, while
        // TERM_PROGRAM only needs to contain one of the listed names.
        return ct == "truecolor" || ct == "24bit" ||
               tp?.Contains("iterm") == true ||
               tp?.Contains("apple_terminal") == true ||
               tp?.Contains("vscode") == true ||
               tp?.Contains("wezterm") == true;
    }

    private static bool EnableWindowsAnsiSupport()
    {
        try
        {
            // -11 selects standard output; zero or -1 means there is no usable handle.
            nint h = GetStdHandle(-11);
            if (h == IntPtr.Zero || h == new IntPtr(-1)) return false;
            if (!GetConsoleMode(h, out uint mode)) return false;
            const uint ENABLE_VIRTUAL_TERMINAL_PROCESSING = 0x0004;
            // A mode that already has virtual-terminal processing is left alone; otherwise the
            // flag is added and the call's success is returned. Any exception, such as kernel32
            // being absent, yields false.
            if ((mode & ENABLE_VIRTUAL_TERMINAL_PROCESSING) != 0) return true;
            return SetConsoleMode(h, mode | ENABLE_VIRTUAL_TERMINAL_PROCESSING);
        }
        catch
        {
            return false;
        }
    }

    // ------- ANSI 16-color palette -------
    private static readonly (byte R, byte G, byte B, int Ansi)[] Ansi16Palette =
    [
        (0, 0, 0, 30), (170, 0, 0, 31), (0, 170, 0, 32), (170, 85, 0, 33),
        (0, 0, 170, 34), (170, 0, 170, 35), (0, 170, 170, 36), (170, 170, 170, 37),
        (85, 85, 85, 90), (255, 85, 85, 91), (85, 255, 85, 92), (255, 255, 85, 93),
        (85, 85, 255, 94), (255, 85, 255, 95), (85, 255, 255, 96), (255, 255, 255, 97)
    ];
}

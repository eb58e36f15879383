namespace TelreRex.Utils;

/// <summary>
/// Reads a text from left to right: tokens up to a separator (the separator is consumed), leading
/// integers, and whatever remains.
/// </summary>
internal sealed class StringTokenizer
{
    private readonly string _text;
    private int _position;

    public StringTokenizer(in string text)
    {
        _text = text ?? string.Empty;
    }

    public bool IsDone => _position >= _text.Length;

    /// <summary>
    /// The next character, or '\0' at the end.
    /// </summary>
    public char PeekNextChar() => IsDone ? '\0' : _text[_position];

    /// <summary>
    /// The text up to the separator, or an empty string, with nothing consumed, when no separator
    /// follows.
    /// </summary>
    public string TryGetToken(char separator)
    {
        var index = IsDone ? -1 : _text.IndexOf(separator, _position);
        if (index < 0)
            return string.Empty;
        var token = _text.Substring(_position, index - _position);
        _position = index + 1;
        return token;
    }

    /// <summary>
    /// The text up to the separator, or the remainder when no separator follows.
    /// </summary>
    public string GetTokenOrReminder(char separator)
    {
        var index = IsDone ? -1 : _text.IndexOf(separator, _position);
        if (index < 0)
            return GetReminder();
        var token = _text.Substring(_position, index - _position);
        _position = index + 1;
        return token;
    }

    /// <summary>
    /// The text up to the first of the separators, or the remainder when none follows.
    /// </summary>
    public string GetTokenOrReminder(params char[] separators)
    {
        var index = IsDone ? -1 : _text.IndexOfAny(separators, _position);
        if (index < 0)
            return GetReminder();
        var token = _text.Substring(_position, index - _position);
        _position = index + 1;
        return token;
    }

    public string GetToken(char separator) => GetTokenOrReminder(separator);

    public string GetReminder()
    {
        var rest = IsDone ? string.Empty : _text.Substring(_position);
        _position = _text.Length;
        return rest;
    }

    /// <summary>
    /// Reads an integer (with an optional minus) at the current position and leaves what follows
    /// it; null, with nothing consumed, when no digits stand there.
    /// </summary>
    public int? TryGetNumber()
    {
        var end = _position;
        if (end < _text.Length && _text[end] == '-')
            end++;
        var digitsStart = end;
        while (end < _text.Length && char.IsDigit(_text[end]))
            end++;
        if (end == digitsStart || !int.TryParse(_text.AsSpan(_position, end - _position), out var value))
            return null;
        _position = end;
        return value;
    }
}

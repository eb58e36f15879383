// Stand-in for the video server: what it holds in memory (settings, users, archive records,
// frames, log lines), loaded from a small text file.
using System.Globalization;

namespace VideoServer;

public sealed class ServerData
{
    private readonly object _syncRoot = new();
    private readonly SortedDictionary<string, string> _settings = new(StringComparer.Ordinal);

    public List<(int Channel, DateTime Begin, DateTime End)> Records { get; } = new();

    public List<byte[]> Frames { get; } = new();

    public List<(string User, byte Command, string Text)> LogLines { get; } = new();

    public byte[] EventList { get; set; } = Array.Empty<byte>();

    public Dictionary<int, byte[]> Macros { get; } = new();

    public static ServerData Load(string path)
    {
        var data = new ServerData();
        foreach (var raw in File.ReadAllLines(path))
        {
            var line = raw.TrimEnd();
            if (line.Length == 0 || line.StartsWith('#'))
                continue;
            var parts = line.Split(' ', 4);
            switch (parts[0])
            {
                case "setting":
                    var setting = line.Substring(8).Split('=', 2);
                    data._settings[setting[0]] = setting[1];
                    break;
                case "user":
                    data.AddUser(parts[1], parts[2], int.Parse(parts[3], CultureInfo.InvariantCulture));
                    break;
                case "record":
                    data.Records.Add((int.Parse(parts[1], CultureInfo.InvariantCulture), ParseTime(parts[2]), ParseTime(parts[3])));
                    break;
                case "frame":
                    data.Frames.Add(Convert.FromHexString(parts[1]));
                    break;
                case "log":
                    data.LogLines.Add((parts[1], byte.Parse(parts[2], CultureInfo.InvariantCulture), parts.Length > 3 ? parts[3] : string.Empty));
                    break;
            }
        }

        return data;
    }

    private static DateTime ParseTime(string text)
        => DateTime.SpecifyKind(DateTime.Parse(text, CultureInfo.InvariantCulture), DateTimeKind.Utc);

    public string? Get(string key)
    {
        lock (_syncRoot)
            return _settings.TryGetValue(key, out var value) ? value : null;
    }

    public void Set(string key, string value)
    {
        lock (_syncRoot)
            _settings[key] = value;
    }

    public bool Remove(string key)
    {
        lock (_syncRoot)
            return _settings.Remove(key);
    }

    public List<KeyValuePair<string, string>> Snapshot()
    {
        lock (_syncRoot)
            return _settings.ToList();
    }

    public int UserCount => int.Parse(Get("security.users") ?? "0", CultureInfo.InvariantCulture);

    /// <summary>
    /// The user's position, or -1.
    /// </summary>
    public int FindUser(string login)
    {
        for (var i = 0; i < UserCount; i++)
            if (Unquote(Get($"security.user.[{i}].login")) == login)
                return i;
        return -1;
    }

    public string Password(int user) => Unquote(Get($"security.user.[{user}].password"));

    public int Level(int user) => int.Parse(Get($"security.user.[{user}].accesslevel") ?? "0", CultureInfo.InvariantCulture);

    /// <summary>
    /// Adds a user; returns the keys written, the user's `enabled` after its other keys (a client
    /// takes a new user's id and login when it turns enabled).
    /// </summary>
    public IReadOnlyList<string> AddUser(string login, string password, int level)
    {
        lock (_syncRoot)
        {
            var index = UserCount;
            var id = int.Parse(Get("security.maxuserid") ?? "0", CultureInfo.InvariantCulture) + 1;
            Set($"security.user.[{index}].id", id.ToString(CultureInfo.InvariantCulture));
            Set($"security.user.[{index}].login", $"\"{login}\"");
            Set($"security.user.[{index}].password", $"\"{password}\"");
            Set($"security.user.[{index}].accesslevel", level.ToString(CultureInfo.InvariantCulture));
            Set($"security.user.[{index}].enabled", "1");
            Set("security.maxuserid", id.ToString(CultureInfo.InvariantCulture));
            Set("security.users", (index + 1).ToString(CultureInfo.InvariantCulture));
            return _settings.Keys.Where(k => k.StartsWith($"security.user.[{index}].", StringComparison.Ordinal))
                .OrderBy(k => k.EndsWith(".enabled", StringComparison.Ordinal))
                .Append("security.maxuserid").Append("security.users").ToList();
        }
    }

    /// <summary>
    /// Removes the user at the position and moves the later ones up; returns the keys changed and
    /// the keys removed.
    /// </summary>
    public (IReadOnlyList<string> Changed, IReadOnlyList<string> Removed) RemoveUser(int index)
    {
        lock (_syncRoot)
        {
            var count = UserCount;
            var changed = new List<string>();
            for (var i = index; i < count - 1; i++)
            {
                foreach (var key in _settings.Keys.Where(k => k.StartsWith($"security.user.[{i + 1}].", StringComparison.Ordinal)).ToList())
                {
                    var newKey = $"security.user.[{i}]." + key.Substring($"security.user.[{i + 1}].".Length);
                    _settings[newKey] = _settings[key];
                    changed.Add(newKey);
                }
            }

            var removed = _settings.Keys.Where(k => k.StartsWith($"security.user.[{count - 1}].", StringComparison.Ordinal)).ToList();
            removed.ForEach(k => _settings.Remove(k));
            Set("security.users", (count - 1).ToString(CultureInfo.InvariantCulture));
            changed.Add("security.users");
            return (changed, removed);
        }
    }

    public static string Unquote(string? value) => (value ?? string.Empty).Trim('"');
}

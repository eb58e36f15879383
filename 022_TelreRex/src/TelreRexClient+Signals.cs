/*
 * Concrete messages a client receives, each parsing its payload in its constructor. Text signals
 * split words or compare keywords, and binary messages decode fixed byte layouts. The settings
 * message rewrites the server's loose tag text into XML with two regexes, loads it with
 * XmlDocument, flattens the tree into dotted key/value pairs and then moves four video keys to the
 * front. Several parsers use Parse or index lookups and throw on malformed text; others use
 * TryParse or keyword tests and fall back to defaults.
 */
using JetBrains.Annotations;
using TelreRex.Archive;
using TelreRex.Utils;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace TelreRex
{
    /// <summary>
    /// Holds the full settings dump as an ordered list of dotted keys and string values. XML errors
    /// from LoadXml are raised out of the constructor.
    /// </summary>
    internal class AllSettingsMessage : TextMessage
    {
        public IReadOnlyList<KeyValuePair<string, string>> Settings { get; }

        /// <summary>
        /// Matches a self-closing value tag such as `&lt;video.inputs = 4/&gt;` or `&lt;name="Cam
        /// 1"/&gt;`, capturing the name and the unquoted value; the lazy name stops before the '='.
        /// </summary>
        private static readonly Regex ValueTagsRegex =
            new Regex(@"<\s*(\S+?)\s*=\s*""?(-?\d+|[^""]*)""?\s*\/>", RegexOptions.Compiled);
        /// <summary>
        /// Matches the opening or closing start of an array tag such as `&lt;[3]` or `&lt;/[3]`,
        /// capturing the slash and the index; the rest of the tag, such as '&gt;', stays in place.
        /// </summary>
        private static readonly Regex ArrayIndexesRegex = new Regex(@"<(\/?)\[(\d+)\]", RegexOptions.Compiled);

        public AllSettingsMessage([NotNull] string text) : base(text)
        {
            var list = ParseSettings(text);
            var indexServerVideoVersion = list.IndexOf(item => item.Key == "server.video.version");
            var indexVideoInputs = list.IndexOf(item => item.Key == "video.inputs");
            var indexVideoTotalChannels = list.IndexOf(item => item.Key == "video.totalChannels");
            var indexVideoIpCams = list.IndexOf(item => item.Key == "video.ipcams");
            // Found keys go to the head in this order: server.video.version, video.totalChannels,
            // video.ipcams, video.inputs. Missing keys give -1 and are filtered out before
            // MoveToHead.
            list = list.MoveToHead(new[] { indexServerVideoVersion, indexVideoTotalChannels, indexVideoIpCams, indexVideoInputs }.Where(index => index >= 0).ToArray());
            Settings = list;
        }

        private static KeyValuePair<string, string>[] ParseSettings(string text)
        {
            return AddAllSettings(GetValidXml(text)).ToArray();
        }

        /// <summary>
        /// Value tags are rewritten before array tags because a value tag named `[2]` is first
        /// emitted as `&lt;[2] nv_val=.../&gt;`, and only the second pass makes it an element. For
        /// example, `&lt;[2]=5/&gt;` becomes `&lt;nv_el nv_id="2" nv_val="5"/&gt;`. The root
        /// wrapper lets several top-level tags load as one document.
        /// </summary>
        private static string GetValidXml(string text)
        {
            var xml = text;
            xml = ValueTagsRegex.Replace(xml, ReplaceValueTag);
            xml = ArrayIndexesRegex.Replace(xml, ReplaceArrayIndex);
            xml = $"<{RootTag}>\r\n{xml}\r\n</{RootTag}>";
            return xml;
        }

        /// <summary>
        /// A tag whose name fails the check is replaced with nothing, so that setting disappears.
        /// Otherwise the value is percent-escaped so quotes, '&lt;' or '&amp;' cannot break the
        /// attribute.
        /// </summary>
        private static string ReplaceValueTag(Match match)
        {
            var tagName = match.Groups[1].Value;
            if (!IsTagCorrectForServer(tagName)) return string.Empty;
            var value = Uri.EscapeDataString(match.Groups[2].Value);
            return $"<{tagName} {ArrayValueTag}=\"{value}\"/>";
        }

        /// <summary>
        /// A closing match becomes `&lt;/nv_el` and an opening one becomes `&lt;nv_el nv_id="N"`,
        /// keeping the index as an attribute rather than in the element name.
        /// </summary>
        private static string ReplaceArrayIndex(Match match)
        {
            if (!string.IsNullOrEmpty(match.Groups[1].Value)) return "</nv_el";
            return $"<{ArrayElementTag} {ArrayIDTag}=\"{match.Groups[2].Value}\"";
        }

        /// <summary>
        /// Accepts a name (or a bracketed name, checked without its brackets) whose first character
        /// is a letter, digit or underscore, whose other characters are letters, digits, '-', '_'
        /// or '.', and which does not start with xml in any letter case.
        /// </summary>
        private static bool IsTagCorrectForServer(string tagName)
        {
            if (string.IsNullOrEmpty(tagName)) return false;
            if (tagName[0] == '[')
            {
                if (tagName.Last() != ']') return false;
                tagName = tagName.Substring(1, tagName.Length - 2);
            }
            if (!char.IsLetterOrDigit(tagName[0]) && tagName[0] != '_') return false;
            if (!tagName.Skip(1).All(ch => char.IsLetterOrDigit(ch) || ch == '-' || ch == '_' || ch == '.')) return false;
            if (tagName.StartsWith("xml", StringComparison.OrdinalIgnoreCase)) return false;
            return true;
        }

        private const string RootTag = "nv_root";
        private const string ArrayElementTag = "nv_el";
        private const string ArrayIDTag = "nv_id";
        private const string ArrayValueTag = "nv_val";

        private static IEnumerable<KeyValuePair<string, string>> AddAllSettings(string allSettings)
        {
            var doc = new System.Xml.XmlDocument();
            doc.LoadXml(allSettings);
            // FirstChild is the nv_root wrapper, so its children are the top-level settings.
            return AddAllSettings(doc.FirstChild.ChildNodes);
        }

        /// <summary>
        /// Walks depth-first and yields one pair per value attribute, keyed by the dotted element
        /// path. For example, `&lt;cams&gt;&lt;nv_el nv_id="0"&gt;&lt;name
        /// nv_val="A"/&gt;&lt;/nv_el&gt;&lt;/cams&gt;` gives cams.[0].name = A. Siblings are sorted
        /// by child count, so leaf settings come before groups at each level.
        /// </summary>
        internal static IEnumerable<KeyValuePair<string, string>> AddAllSettings(System.Xml.XmlNodeList nodes)
        {
            foreach (System.Xml.XmlNode node in nodes.Cast<System.Xml.XmlNode>().OrderBy(n => n.ChildNodes.Count))
            {
                string propertyName = node.Name;
                if (node.Attributes != null)
                {
                    foreach (System.Xml.XmlAttribute attribute in node.Attributes)
                    {
                        // nv_id only renames the element to [N]. GetValidXml writes it before
                        // nv_val, so a value on the same element is already keyed by the index.
                        if (attribute.Name == ArrayIDTag)
                        {
                            propertyName = "[" + attribute.Value + "]";
                        }
                        else
                        {
                            // Unescaping undoes the percent encoding applied in ReplaceValueTag.
                            yield return new KeyValuePair<string, string>(propertyName, Uri.UnescapeDataString(attribute.Value));
                        }
                    }
                }
                foreach (var pair in AddAllSettings(node.ChildNodes))
                {
                    yield return new KeyValuePair<string, string>(propertyName + "." + pair.Key, pair.Value);
                }
            }
        }
    }

    /// <summary>
    /// Pairs settings text with the exception raised while parsing it.
    /// </summary>
    internal class CorruptedAllSettingsMessage : TelreRexMessage
    {
        public string ParsedText { get; }
        public Exception Exception { get; }

        public CorruptedAllSettingsMessage(string text, Exception exception)
        {
            ParsedText = text;
            Exception = exception;
        }
    }

    internal class NoSignalSignal : TextMessage
    {
        public int ChannelID { get; }

        public NoSignalSignal(string text) : base(text)
        {
            // Non-numeric text leaves ChannelID at 0.
            if (int.TryParse(text, out var channelID))
                ChannelID = channelID;
        }
    }

    internal class DetectorSignal : TextMessage
    {
        public int ChannelID { get; }

        public DetectorSignal(int channelID) : base(channelID.ToString())
        {
            ChannelID = channelID;
        }
    }

    internal class SignalRestoreSignal : TextMessage
    {
        public int ChannelID { get; }

        public SignalRestoreSignal(int channelID) : base(channelID.ToString())
        {
            ChannelID = channelID;
        }
    }

    internal class RemovedSignal : TextMessage
    {
        public string Key { get; }

        public RemovedSignal(string text) : base(text)
        {
            Key = text;
        }
    }

    internal class RemoveFileSignal : TextMessage
    {
        internal StorageItemRecord File { get; }

        public RemoveFileSignal(string text) : base(text)
        {
            // The whole text is treated as a file name and converted to a storage record.
            File = Messaging.ManagedDescriptor.FromFilename(text);
        }
    }

    internal class IPCameraSignal : TextMessage
    {
        public int ChannelID { get; }
        public string Description { get; }

        /// <summary>
        /// A leading integer becomes ChannelID and the text after the first space becomes
        /// Description, so "5 Front door" gives 5 and "Front door". Otherwise the whole text is the
        /// description and ChannelID stays 0.
        /// </summary>
        public IPCameraSignal(string text) : base(text)
        {
            var words = text.Split(new[] { ' ' }, 3);
            if (int.TryParse(words[0], out var id))
            {
                ChannelID = id;
                // A bare number with no space gives an empty description.
                Description = words.Length > 1 ? text.Substring(words[0].Length + 1) : string.Empty;
            }
            else
            {
                Description = text;
            }
            if (words.Length == 3 && words[1].Equals("VA"))
            {
                if (!(int.TryParse(words[0], out var channelId)))
                    return;
                var metadata = words[2].Split(' ');
                if (metadata.Length < 3)
                    return; // Not compatible metadata
                if (!(int.TryParse(metadata[0], out var _)))
                    return;
                if (!(int.TryParse(metadata[1], out var _)))
                    return;
                var metadataPath = metadata[2];
            }
        }
    }

    internal class CopyFilesProgressSignal : TextMessage
    {
        public int Progress { get; }

        public CopyFilesProgressSignal(string text) : base(text)
        {
            // The text must be a bare integer, or int.Parse throws.
            Progress = int.Parse(text);
        }
    }

    internal class RemoveFilesProgressSignal : TextMessage
    {
        public int Progress { get; }

        public RemoveFilesProgressSignal(string text) : base(text)
        {
            Progress = int.Parse(text);
        }
    }

    internal class DiskMountSignal : TextMessage
    {
        public DateTime Time { get; }

        public DiskMountSignal(string text) : base(text)
        {
            // The text is an unsigned time index converted by TimeConverter; negative or
            // non-numeric text throws.
            var timeIndex = uint.Parse(text);
            Time = TimeConverter.TimeIndexToTime(timeIndex);
        }
    }

    internal class DiskUnmountSignal : TextMessage
    {
        public DateTime Time { get; }

        public DiskUnmountSignal(string text) : base(text)
        {
            var timeIndex = uint.Parse(text);
            Time = TimeConverter.TimeIndexToTime(timeIndex);
        }
    }

    internal class ChannelIOSignal : TextMessage
    {
        public int ChannelID { get; }

        public int InputsState { get; }
        public int InputsChangeMask { get; }
        public int OutputsState { get; }
        public int OutputsChangeMask { get; }

        public ChannelIOSignal(string text) : base(text)
        {
            // Expects five space-separated integers, so "3 5 1 0 0" gives channel 3, inputs 5 with
            // mask 1 and outputs 0 with mask 0. Fewer parts throw; extra parts are ignored.
            var parts = text.Split(' ');
            ChannelID = int.Parse(parts[0]);
            InputsState = int.Parse(parts[1]);
            InputsChangeMask = int.Parse(parts[2]);
            OutputsState = int.Parse(parts[3]);
            OutputsChangeMask = int.Parse(parts[4]);
        }
    }

    internal class UplinkSignal : TextMessage
    {
        public bool IsConnected { get; }
        public string Value { get; }

        public UplinkSignal(string text) : base(text)
        {
            // The first word picks the state and the second becomes Value, with later words
            // ignored. Empty or unknown text leaves false and null, and a keyword with no second
            // word throws.
            var parts = text.Split(' ');
            switch (parts[0])
            {
                case "":
                    {
                        return;
                    }
                case "connect":
                    {
                        IsConnected = true;
                        Value = parts[1];
                        break;
                    }
                case "disconnect":
                    {
                        IsConnected = false;
                        Value = parts[1];
                        break;
                    }
                default:
                    {
                        return;
                    }
            }
        }
    }

    internal class FirmwareUpdateSignal : TextMessage
    {
        public bool IsSuccessful { get; }

        public FirmwareUpdateSignal(string text) : base(text)
        {
            // Only the exact text complete counts as success.
            IsSuccessful = text == "complete";
        }
    }

    internal class ResourceSignal : TextMessage
    {
        public bool IsRemoved { get; }

        public ResourceSignal(string text) : base(text)
        {
            IsRemoved = text == "removed";
        }
    }

    internal class AccessSignal : TextMessage
    {
        public bool IsDenied { get; }

        public AccessSignal(string text) : base(text)
        {
            // Both removed and denied count as denied.
            IsDenied = text == "removed" || text == "denied";
        }

        /// <summary>
        /// Routes the text wait to a LoginWaitSignal and every other text to an AccessSignal.
        /// </summary>
        public static TelreRexMessage Create(string text)
        {
            return text switch
            {
                "wait" => new LoginWaitSignal(text),
                _ => new AccessSignal(text),
            };
        }
    }

    internal class LoginWaitSignal : TextMessage
    {
        public LoginWaitSignal([NotNull] string text) : base(text)
        {
        }
    }

    /// <summary>
    /// Keeps the motion graph bytes as received, without decoding them.
    /// </summary>
    internal class MotionGraph : BinaryMessage
    {
        public MotionGraph(byte[] data) : base(data)
        {
        }
    }

    internal class DiskInfoMessage : BinaryMessage
    {
        public DiskInfo Summary { get; }
        public IReadOnlyList<DiskInfo> Disks { get; }

        /// <summary>
        /// Reads back-to-back disk records, each beginning with its own 32-bit size in machine byte
        /// order. The record whose model is storage statistics becomes Summary; the others go to
        /// Disks with indexes counted from 0.
        /// </summary>
        public DiskInfoMessage(byte[] data) : base(data)
        {
            var disks = new List<DiskInfo>();
            var sequenceIndex = 0;
            // Stops when fewer than 72 bytes remain or a size below 72 is read. Each step advances
            // at least 72 bytes, so the loop always ends.
            for (var pos = 0; data.Length >= pos + 72;)
            {
                var info = new DiskInfo();
                info.Size = BitConverter.ToInt32(data, pos);
                if (info.Size < 72)
                    break;
                // Clipping to the bytes left means a record claiming 92 bytes with only 80
                // remaining still yields dropped frames (needs 76) but not buffer sizes (needs
                // 88).
                var recordSize = Math.Min(info.Size, data.Length - pos);
                info.HostNo = data[pos + 4];
                info.ID = data[pos + 5];
                info.Lun = data[pos + 6];
                info.Channel = data[pos + 7];
                info.Enabled = data[pos + 8];
                info.Type = (FileSystemType)data[pos + 9];
                info.Stopped = data[pos + 10];
                info.IsRemovable = data[pos + 11];
                info.WasFormatted = (sbyte)data[pos + 12];
                info.WasChecked = (sbyte)data[pos + 13];
                info.TotalSpace = BitConverter.ToUInt32(data, pos + 16);
                info.FreeSpace = BitConverter.ToUInt32(data, pos + 20);
                // The model is 47 bytes at offset 24, with trailing NUL padding trimmed.
                info.Model = TelreRexEncoding.Instance.GetString(data, pos + 24, 47).TrimEnd('\0');
                var isSummary = info.Model == "storage statistics";
                if (recordSize >= 76)
                {
                    info.DroppedFrames = BitConverter.ToUInt32(data, pos + 72);
                }
                if (recordSize >= 88)
                {
                    info.CurBufSize = BitConverter.ToUInt32(data, pos + 76);
                    info.MaxBufSize = BitConverter.ToUInt32(data, pos + 80);
                    info.LimitBufSize = BitConverter.ToUInt32(data, pos + 84);
                }
                if (recordSize >= 90)
                {
                    info.ControllerIndex = data[pos + 88];
                    info.SlotIndex = data[pos + 89];
                }
                if (recordSize >= 92)
                {
                    info.CurrentTemperature = data[pos + 90];
                    info.MaxTemperature = data[pos + 91];
                }
                pos += recordSize;
                // A later summary record replaces an earlier one.
                if (isSummary)
                    Summary = info;
                else
                {
                    info.Index = sequenceIndex++;
                    disks.Add(info);
                }
            }
            Disks = disks;
            // With no summary record, Summary is a default DiskInfo rather than null.
            if (Summary == null)
                Summary = new DiskInfo();
        }
    }

    internal class AnalogPTZMessage : BinaryMessage
    {
        public byte ChannelID { get; }
        public byte[] PTZData { get; }

        /// <summary>
        /// The first byte is the channel and the remaining bytes are copied into PTZData, so a
        /// one-byte message gives an empty array.
        /// </summary>
        public AnalogPTZMessage(byte[] data) : base(data)
        {
            ChannelID = data[0];
            PTZData = new byte[data.Length - 1];
            Buffer.BlockCopy(data, 1, PTZData, 0, PTZData.Length);
        }
    }
}

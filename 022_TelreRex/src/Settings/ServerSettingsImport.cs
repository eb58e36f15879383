/*
 * Imports server settings from an XML file rooted at настройкиСервера and turns them into set and
 * unset requests to a TelreRexServer. StartAsync parses the настройки section through
 * ImportTextSettings with callbacks that disable channels, unset and set, then can apply the
 * макросы and события sections. SetOTKSettings runs the same parser with no-op disable and unset
 * callbacks to capture channel 0 input settings and copy them to every channel. ImportTextSettings
 * sends most values at once and, after the loop, sends held-back values and resets worked out by
 * nested collectors for IP camera URLs, network adapters, integration and NAT properties.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using JetBrains.Annotations;
using TelreRex.Messaging;
using TelreRex.Settings.Automation;
using TelreRex.Settings.ExportImport;
using TelreRex.Utils;

namespace TelreRex.Settings;

[PublicAPI]
public class ServerSettingsImport
{
    /// <summary>
    /// Receives each problem found while reading the file, so the importer can report it and carry
    /// on instead of throwing.
    /// </summary>
    [PublicAPI]
    public interface IReporter
    {
        /// <summary>
        /// Called with the exception when the file cannot be loaded as XML; nothing is imported
        /// after that.
        /// </summary>
        void LoadXmlError(Exception exception);
        /// <summary>
        /// Called when the root element or the настройки section is missing.
        /// </summary>
        void FatalFormatError(string message);
        /// <summary>
        /// Called for a child element whose name is not the one expected at that place.
        /// </summary>
        void SkipUnexpectedNode(string nodeName);
        /// <summary>
        /// Called when a required attribute is absent, empty or fails to parse, naming the node and
        /// the attribute.
        /// </summary>
        void SkipNodeWithoutAttribute(string nodeName, string settingName);
        /// <summary>
        /// Called with whatever exception escapes the macro or event import, including the
        /// FormatException for a missing section.
        /// </summary>
        void SkipMacrosAndEvents(Exception exception);
    }
    
    /// <summary>
    /// The file is loaded anew on every call to StartAsync or SetOTKSettings.
    /// </summary>
    private readonly string _filePath;
    private readonly TelreRexServer _server;
    private readonly IReporter _reporter;
    /// <summary>
    /// Handed on to AutomationEventsSettings together with the parsed events.
    /// </summary>
    private readonly AutomationEventsSettings.IReporter _automationReporter;

    [PublicAPI]
    public ServerSettingsImport(string filePath, TelreRexServer server, IReporter reporter, AutomationEventsSettings.IReporter automationReporter)
    {
        _filePath = filePath;
        _server = server;
        _reporter = reporter;
        _automationReporter = automationReporter;
    }

    /// <summary>
    /// Returns without sending anything if the file fails to load or has the wrong root; text
    /// settings are always sent before any macros or events.
    /// </summary>
    [PublicAPI]
    public async Task StartAsync(ExportImportParameters parameters, CancellationToken cancellationToken)
    {
        if (!TryReadXml(out var rootNode))
        {
            return;
        }

        // Works on a clone so the caller's parameters keep their own ShouldRegisterInfoBeCopied
        // value.
        parameters = parameters.Clone();
        parameters.ShouldRegisterInfoBeCopied = false;
        var filter = new ExportImportFilter(parameters);
        ImportTextSettings(rootNode, filter, _reporter, DisableChannel, UnsetSetting, SetSetting);
        if (parameters.ShouldMacrosAndEventsBeCopied)
        {
            // Macros are applied before events; an exception from either is reported instead of
            // propagated, and macros already applied stay applied if the events then fail.
            try
            {
                await ImportMacrosAsync(rootNode, cancellationToken);
                await ImportEventsAsync(rootNode, cancellationToken);
            }
            catch (Exception exception)
            {
                _reporter.SkipMacrosAndEvents(exception);
            }
        }
    }

    /// <summary>
    /// Copies the input settings of channel 0 in the file to every analog and IP channel, without
    /// disabling any channel or sending any unset.
    /// </summary>
    [PublicAPI]
    public void SetOTKSettings()
    {
        if (!TryReadXml(out var rootNode))
        {
            return;
        }

        // With 0 or 1 channels the inner loop below never runs and only channel 0 is written.
        var channelCount = _server.Channels.AnalogChannelCount + _server.Channels.IPChannelsCount;
        var filter = new ExportImportFilter(new ExportImportParameters
        {
            ShouldChannelSettingsBeCopied = Enumerable.Repeat(true, channelCount).ToArray(),
            ShouldNamesBeCopied = true
        });

        var firstChannelSettings = new Dictionary<string, string>();
        // Evaluates to video.input.[0]; any setting whose name starts with it is captured.
        var firstChannelInputMask = $"video.input.[{0}]"; 
        // The no-op callbacks drop every channel disable and reset the parser produces, and the
        // set callback keeps only channel 0 settings; a key the parser sends twice makes
        // Dictionary.Add throw.
        ImportTextSettings(rootNode, filter, _reporter,
            static _ => { },
            static _ => { },
            (key, value) =>
            {
                if (key.StartsWith(firstChannelInputMask))
                {
                    firstChannelSettings.Add(key, value);
                }
            });

        // The enabled flag is left out, so no channel's enabled state is changed.
        firstChannelSettings.Remove($"video.input.[{0}].enabled");

        // Example with three channels: video.input.[0].url is sent as is, then as
        // video.input.[1].url and video.input.[2].url; Replace swaps the mask wherever it occurs
        // in the key.
        foreach (var pair in firstChannelSettings)
        {
            SetSetting(pair.Key, pair.Value);

            for (var i = 1; i < channelCount; i++)
            {
                var minReplaceValue = $"video.input.[{i.ToString()}]";
                var firstReplaceValue = pair.Key.Replace(firstChannelInputMask, minReplaceValue);
                
                SetSetting(firstReplaceValue, pair.Value);
            }
        }
    }

    /// <summary>
    /// Yields the document element only when the file loads and that element is named
    /// настройкиСервера; each failure is reported and rootNode is then null.
    /// </summary>
    private bool TryReadXml(out XmlNode rootNode)
    {
        var xmlDocument = new XmlDocument();
        try
        {
            xmlDocument.Load(_filePath);
        }
        catch (Exception exception)
        {
            _reporter.LoadXmlError(exception);
            rootNode = null;
            return false;
        }

        // The document element is used as the root, so an XML declaration or a leading comment
        // before it is passed over.
        rootNode = xmlDocument.DocumentElement;
        if (rootNode == null || rootNode.Name != "настройкиСервера")
        {
            _reporter.FatalFormatError("'настройкиСервера' node not found.");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Builds a macro from an element with an integer id, a non-empty имя and only команда
    /// children; the element's own name is not checked, and the first bad attribute or child
    /// rejects the whole macro, an XML comment child included since its name is #comment.
    /// </summary>
    internal static bool ImportMacroNode(XmlNode macrosNode, IReporter reporter, out AutomationMacroSettings macro)
    {
        macro = null;

        if (!int.TryParse(macrosNode.Attributes?["id"]?.Value, out var id))
        {
            reporter.SkipNodeWithoutAttribute(macrosNode.Name, "id");
            return false;
        }

        var name = macrosNode.Attributes?["имя"]?.Value;
        if (string.IsNullOrEmpty(name))
        {
            reporter.SkipNodeWithoutAttribute(macrosNode.Name, "имя");
            return false;
        }

        var commands = new List<MacroCommand>();
        foreach (XmlNode node in macrosNode)
        {
            if (node.Name != "команда")
            {
                reporter.SkipUnexpectedNode(node.Name);
                return false;
            }

            // The command code must fit in a byte, 0 to 255, and is cast to StringCommands as it
            // stands; a missing аргументы attribute gives null arguments.
            if (!byte.TryParse(node.Attributes?["кодКоманды"]?.Value, out var commandCode))
            {
                reporter.SkipNodeWithoutAttribute(node.Name, "кодКоманды");
                return false;
            }

            var arguments = node.Attributes?["аргументы"]?.Value;
            var encodedCommand = new AutomationMacrosCommand((StringCommands)commandCode, arguments);
            // Commands are decoded and kept in file order.
            commands.Add(AutomationMacroSettings.Decode(encodedCommand));
        }
    
        macro = new AutomationMacroSettings(id, name, commands);
        return true;
    }

    /// <summary>
    /// Parses a событие element whose six attributes are all required; parsing stops at the first
    /// missing or unparsable one, and only that one is reported.
    /// </summary>
    internal static bool ImportEventNode(XmlNode eventNode, IReporter reporter, out AutomationEvent @event)
    {
        @event = default;
        if (eventNode.Name != "событие")
        {
            reporter.SkipUnexpectedNode(eventNode.Name);
            return false;
        }

        // Enum.TryParse accepts a member name or a numeric string, so a number outside the defined
        // members still parses.
        if (!Enum.TryParse(eventNode.Attributes?["тип"]?.Value, out ServerSettingsExport.BackwardsCompatibilityEventType eventType))
        {
            reporter.SkipNodeWithoutAttribute(eventNode.Name, "тип");
            return false;
        }

        if (!int.TryParse(eventNode.Attributes?["адрес"]?.Value, out var address))
        {
            reporter.SkipNodeWithoutAttribute(eventNode.Name, "адрес");
            return false;
        }

        if (!int.TryParse(eventNode.Attributes?["аргумент"]?.Value, out var argument))
        {
            reporter.SkipNodeWithoutAttribute(eventNode.Name, "аргумент");
            return false;
        }

        if (!int.TryParse(eventNode.Attributes?["макрос"]?.Value, out var macroId))
        {
            reporter.SkipNodeWithoutAttribute(eventNode.Name, "макрос");
            return false;
        }

        if (!Enum.TryParse(eventNode.Attributes?["поведение"]?.Value, out ServerSettingsExport.BackwardsCompatibilityEventBehaviour behavior))
        {
            reporter.SkipNodeWithoutAttribute(eventNode.Name, "поведение");
            return false;
        }

        if (!int.TryParse(eventNode.Attributes?["доступ"]?.Value, out var access))
        {
            reporter.SkipNodeWithoutAttribute(eventNode.Name, "доступ");
            return false;
        }
            
        // The backwards-compatibility enums become EventBehavior and EventType by their underlying
        // numbers.
        @event = new AutomationEvent
        {
            Access = access,
            Address = address,
            Argument = argument,
            Behavior = (EventBehavior) behavior,
            EventType = (EventType) eventType,
            MacrosID = macroId
        };
        
        return true;
    }

    /// <summary>
    /// Uses the first макросы child and skips invalid macros after reporting them; a missing
    /// section throws FormatException, which StartAsync reports.
    /// </summary>
    private async Task ImportMacrosAsync(XmlNode rootNode, CancellationToken cancellationToken)
    {
        var macrosNode = rootNode.Cast<XmlNode>().FirstOrDefault(node => node.Name == "макросы");
        if (macrosNode == null)
        {
            throw new FormatException("'макросы' node not found.");
        }

        foreach (XmlNode node in macrosNode.ChildNodes)
        {
            if (!ImportMacroNode(node, _reporter, out var macro))
            {
                continue;
            }
            
            // Each macro is applied in turn, and the method returns once all macros have been
            // applied.
            await macro.ApplyAsync(_server, cancellationToken);
        }
    }

    /// <summary>
    /// Gathers every valid event of the first события child and applies them together as one
    /// AutomationEventsSettings; a missing section throws FormatException.
    /// </summary>
    private async Task ImportEventsAsync(XmlNode rootNode, CancellationToken cancellationToken)
    {
        var eventsNode = rootNode.Cast<XmlNode>().FirstOrDefault(node => node.Name == "события");
        if (eventsNode == null)
        {
            throw new FormatException("'события' node not found.");
        }

        var events = new List<AutomationEvent>();
        foreach (XmlNode node in eventsNode.ChildNodes)
        {
            if (!ImportEventNode(node, _reporter, out var @event))
            {
                continue;
            }

            events.Add(@event);
        }

        var settings = new AutomationEventsSettings(events, _automationReporter);
        await settings.ApplyAsync(_server, cancellationToken);
    }

    /// <summary>
    /// Walks the настройка elements of the first настройки child in file order; each needs a
    /// non-empty имя and значение and must pass the filter, then feeds the collectors and is either
    /// sent at once or held back. After the loop requests go out in a fixed order: missing IP
    /// camera URLs unset, adapter settings unset, enabled flags set, titles set, integration
    /// properties unset, NAT properties unset.
    /// </summary>
    private static void ImportTextSettings(XmlNode rootNode, ExportImportFilter filter, IReporter reporter, Action<int> disableChannel, Action<string> unset, Action<string, string> set)
    {
        var settingsNode = rootNode.Cast<XmlNode>().FirstOrDefault(node => node.Name == "настройки");
        if (settingsNode == null)
        {
            reporter.FatalFormatError("'настройки' node not found.");
            return;
        }

        // Channel enabled flags, held back until after the URL and adapter unsets.
        var boolProperties = new List<Tuple<string, string>>();
        var ipCamDetector = new IPCamsWithoutUrlsDetector();
        var adaptersToDisable = new NetworkAdaptersToDisable();
        // Per base name, the title to send; a caption.text and a title1251 for the same base end
        // up as one title1251 setting.
        var concatedSettings = new ConcurrentDictionary<string, ConcurrentDictionary<string, string>>();
        var integrationSettings = new IntegrationSettingsToReset();
        var natSettingsToReset = new NatSettingsToReset();
        
        foreach (XmlNode node in settingsNode)
        {
            if (node.Name != "настройка")
            {
                reporter.SkipUnexpectedNode(node.Name);
                continue;
            }

            var nameAttribute = node.Attributes?["имя"];
            if (string.IsNullOrEmpty(nameAttribute?.Value))
            {
                reporter.SkipNodeWithoutAttribute(node.Name, "имя");
                continue;
            }

            var valueAttribute = node.Attributes?["значение"];
            if (string.IsNullOrEmpty(valueAttribute?.Value))
            {
                reporter.SkipNodeWithoutAttribute(node.Name, "значение");
                continue;
            }

            var name = nameAttribute.Value;
            var value = valueAttribute.Value;

            if (!filter.CanImport(name))
            {
                continue;
            }

            // Every imported channel setting asks for its channel to be disabled, so
            // disableChannel can be called many times for one channel.
            if (ExportImportFilter.IsItChannelSetting(name, out var channelIndex))
            {
                disableChannel(channelIndex);
                // Names ending in enabled skip the collectors, the integration reset and the
                // encoding steps below.
                if (name.EndsWith("enabled"))
                {
                    boolProperties.Add(Tuple.Create(name, value));
                    continue;
                }

                // Schedules a reset of every integration property of this channel; names the file
                // sets are taken out again at the end.
                integrationSettings.AddSettingsToReset(channelIndex);
            }

            ipCamDetector.ProcessValue(name);
            adaptersToDisable.ProcessValue(name);

            // TryAdd keeps a title1251 stored earlier, while title1251 overwrites with
            // AddOrUpdate. Example: video.input.[1].caption.text=A and video.input.[1].title1251=B
            // send video.input.[1].title1251=B in either order.
            if (name.EndsWith(".caption.text"))
            {
                value = TelreRexEncoding.ReencodeFrom1251(value);
                var key = name[..^".caption.text".Length];
                concatedSettings
                    .GetOrAdd(key, static _ => new ConcurrentDictionary<string, string>())
                    .TryAdd(".title1251", value);
            }
            else if (name.EndsWith("title1251"))
            {
                value = TelreRexEncoding.ReencodeFrom1251(value);
                var key = name[..^".title1251".Length];
                concatedSettings
                    .GetOrAdd(key, static _ => new ConcurrentDictionary<string, string>())
                    .AddOrUpdate(".title1251", value, (_, _) => value);
            }
            else
            {
                if (name.StartsWith("video.input") && name.EndsWith("location1251"))
                {
                    value = TelreRexEncoding.ReencodeFrom1251(value);
                }

                // Matching is by suffix, so a UTF-8 integration property name re-encodes a value
                // under any prefix, channel or not.
                if (WithUTF8Properties.Any(x => name.EndsWith(x)))
                {
                    value = TelreRexEncoding.ReencodeFromUtf8(value);
                }

                // Recording the name spares it from the integration reset; that reset list holds
                // full video.input.[i] names, so only an exact match removes one.
                if (AllProperties.Any(x => name.EndsWith(x)))
                {
                    integrationSettings.AddSettingToSet(name);
                }
                
                // NAT names must match exactly in their server.nat. form.
                if (NatProperties.Any(x => name.Equals(x)))
                {
                    natSettingsToReset.AddSettingToSet(name);
                }

                set(name, value);
            }
        }

        // These loops run in request order, so unsets for missing IP camera URLs go out first.
        foreach (var command in ipCamDetector.GetResult())
        {
            unset(command);
        }
        
        foreach (var command in adaptersToDisable.GetResult())
        {
            unset(command);
        }

        // Enabled flags are sent after the URL and adapter unsets and before the titles.
        foreach (var pair in boolProperties)
        {
            set(pair.Item1, pair.Item2);
        }

        foreach (var settingByName in concatedSettings)
        {
            foreach (var subSetting in settingByName.Value)
            {
                set(settingByName.Key + subSetting.Key, subSetting.Value);
            }
        }
        
        // Integration and NAT resets come last and leave out every name that was sent through set.
        foreach (var settingToReset in integrationSettings.GetResult())
        {
            unset(settingToReset);
        }

        foreach (var natPropertyToReset  in natSettingsToReset.GetResult())
        {
            unset(natPropertyToReset);
        }
    }
    
    private void UnsetSetting(string name)
    {
        _server.SendRequest(new UnsetCommand(name));
    }

    /// <summary>
    /// Quotes the value when the name calls for it, then sends a SetCommand.
    /// </summary>
    private void SetSetting(string name, string value)
    {
        _server.SendRequest(new SetCommand(name, AddMissingQuotes(name, value)));
    }

    private static string AddMissingQuotes(string name, string value)
    {
        // && binds tighter than ||, so each prefix test pairs only with its own list; for a name
        // starting with server, name[6..] is the rest after that prefix, so server.ip gives .ip,
        // which must equal a listed value exactly.
        if (
            name.EndsWith(".text") ||
            name.EndsWith("caption") ||
            name.EndsWith("title1251") ||
            (
                name.StartsWith("security.user") && name.EndsWith("login") ||
                name.StartsWith("server") &&
                (
                    name[6..] == ".id"
                    || name[6..] == ".ip"
                    ||  name[6..] == ".ip1"
                    ||  name[6..] == ".ip2"
                    ||  name[6..] == ".ip3"
                    || name[6..] == ".bcast"
                    || name[6..] == ".mask"
                    || name[6..] == ".mask1"
                    || name[6..] == ".mask2"
                    || name[6..] == ".mask3"
                    || name[6..] == ".gateway"
                    || name[6..] == ".gateway1"
                    || name[6..] == ".gateway2"
                    || name[6..] == ".gateway3"
                    || name[6..] == ".checkver"
                    || name[6..] == ".video.version"
                    || name[6..] == ".proxy_ip"
                    || name[6..] == ".proxy_username"
                    || name[6..] == ".snmp.trapip"
                    || name[6..] == ".ntp.ntpserverip"
                    || name[6..] == ".uplink.ip"
                    || name[6..] == ".nat.address"
                    || name[6..] == ".iviusername"
                )
                || name.StartsWith("video") && (
                    name.EndsWith(".ptz.control.camhost")
                    || name.EndsWith(".ptz.control.points")
                    || name.EndsWith(".url")
                    || name.EndsWith(".url2")
                    || name.EndsWith(".url3")
                    || name.EndsWith(".onvif_events_url")
                    || name.EndsWith(".token")
                    || name.EndsWith(".onvifProfileToken")
                    || name.EndsWith(".onvifVideoSourceToken")
                    || name.EndsWith(".onvifPtzxAddr")
                    || name.EndsWith(".onvifImagingxAddr")
                    || name.EndsWith(".onvifContPanTiltVelSpace")
                    || name.EndsWith(".onvifContZoomVelSpace")
                    || name.EndsWith(".ip")
                    || name.EndsWith(".username")
                    || name.EndsWith(".cam_password")
                    || name.EndsWith(".ivibrmoid")
                    || name.EndsWith(".geolat")
                    || name.EndsWith(".geolon")
                    || name.EndsWith(".titleshort") 
                    || name.EndsWith(".homeaddress")
                    || name.EndsWith(".districtName")
                   
                )
            )
        )
        {
            if (!value.StartsWith("\""))
            {
                return "\"" + value + "\"";
            }
        }

        return value;
    }

    /// <summary>
    /// Out-of-range indexes, negatives included, are ignored.
    /// </summary>
    private void DisableChannel(int channelIndex)
    {
        if (0 <= channelIndex && channelIndex < _server.Channels.Count)
        {
            _server.Channels[channelIndex].Disable();
        }
    }

    /// <summary>
    /// Each list is built once, when the class is first used, by reflection over the whole
    /// assembly, and is shared by every import.
    /// </summary>
    public static string[] AllProperties { get; } = IntegrationReflectionHelper.GetAll();
    public static string[] WithUTF8Properties { get; } = IntegrationReflectionHelper.GetWithUTF8();
    public static string[] NatProperties { get; } = NatReflectionHelper.GetAll();
    
    /// <summary>
    /// Gathers integration property names to unset for channels with imported settings, minus the
    /// names the file set.
    /// </summary>
    private class IntegrationSettingsToReset
    {
        private readonly HashSet<string> _settingsToReset = new();

        private readonly HashSet<string> _settingsToSet = new();

        /// <summary>
        /// Adds video.input.[i].name for every integration property; the set drops repeats when one
        /// channel has many settings.
        /// </summary>
        public void AddSettingsToReset(int channelIndex)
        {
            foreach (var propertyName in AllProperties)
            {
                _settingsToReset.Add($"video.input.[{channelIndex}].{propertyName}");
            }
        }

        public void AddSettingToSet(string name)
        {
            _settingsToSet.Add(name);
        }

        /// <summary>
        /// Except is deferred, so it reflects every name added before the caller enumerates.
        /// </summary>
        public IEnumerable<string> GetResult()
        {
            return _settingsToReset.Except(_settingsToSet);
        }
    }
    
    /// <summary>
    /// Starts with every NAT property and returns those never set during the import, so NAT
    /// settings absent from the file or skipped by the filter are unset. Example: with two NAT
    /// names and only the first in the file, only the second is unset.
    /// </summary>
    [PublicAPI]
    public class NatSettingsToReset
    {
        private readonly HashSet<string> _settingsToReset = new();

        private readonly HashSet<string> _settingsToSet = new();

        public NatSettingsToReset()
        {
            foreach (var propertyName in NatProperties)
            {
                _settingsToReset.Add(propertyName);
            }
        }

        public void AddSettingToSet(string name)
        {
            _settingsToSet.Add(name);
        }

        public IEnumerable<string> GetResult()
        {
            return _settingsToReset.Except(_settingsToSet);
        }
    }
    
    /// <summary>
    /// Treats a channel with a mediatype setting as an IP camera and lists url and url2 unsets for
    /// such channels whose url or url2 setting was absent. Example: channel 3 with mediatype and
    /// url only gives video.input.[3].url2.
    /// </summary>
    private class IPCamsWithoutUrlsDetector
    {
        private readonly HashSet<int> ipCams = new();
        private readonly HashSet<int> camsWithUrl = new();
        private readonly HashSet<int> camsWithUrl2 = new();

        /// <summary>
        /// Non-channel names are ignored; the suffix tests are independent, and .url does not match
        /// .url2.
        /// </summary>
        public void ProcessValue(string настройка)
        {
            if (!ExportImportFilter.IsItChannelSetting(настройка, out var camIndex))
            {
                return;
            }

            if (настройка.EndsWith(".mediatype"))
            {
                ipCams.Add(camIndex);
            }
            if (настройка.EndsWith(".url"))
            {
                camsWithUrl.Add(camIndex);
            }
            if (настройка.EndsWith(".url2"))
            {
                camsWithUrl2.Add(camIndex);
            }
        }

        public IEnumerable<string> GetResult()
        {
            var urls = ipCams.Except(camsWithUrl)
                .Select(camIndex => $"video.input.[{camIndex}].url");
            var urls2 = ipCams.Except(camsWithUrl2)
                .Select(camIndex => $"video.input.[{camIndex}].url2");

            return urls.Concat(urls2);
        }
    }

    /// <summary>
    /// Decides which server network settings to unset from the exact names seen, but only when
    /// server.ip was among them; the fields suffixed 4 track the names suffixed 1.
    /// </summary>
    private class NetworkAdaptersToDisable
    {
        private bool _cointainsIp;
        private bool _cointainsIp2;
        private bool _cointainsIp3;
        private bool _cointainsIp4;
        private bool _cointainsDhcp;
        private bool _cointainsDhcp2;
        private bool _cointainsDhcp3;
        private bool _cointainsDhcp4;
        private bool _cointainsGateway;
        private bool _cointainsGateway2;
        private bool _cointainsGateway3;
        private bool _cointainsGateway4;

        public void ProcessValue(string name)
        {
            switch (name)
            {
                case "server.ip":
                    _cointainsIp = true;
                    break;
                case "server.ip2":
                    _cointainsIp2 = true;
                    break;
                case "server.ip3":
                    _cointainsIp3 = true;
                    break;
                case "server.ip1":
                    _cointainsIp4 = true;
                    break;
                case "server.dhcp":
                    _cointainsDhcp = true;
                    break;
                case "server.dhcp2":
                    _cointainsDhcp2 = true;
                    break;
                case "server.dhcp3":
                    _cointainsDhcp3 = true;
                    break;
                case "server.dhcp1":
                    _cointainsDhcp4 = true;
                    break;
                case "server.gateway":
                    _cointainsGateway = true;
                    break;
                case "server.gateway2":
                    _cointainsGateway2 = true;
                    break;
                case "server.gateway3":
                    _cointainsGateway3 = true;
                    break;
                case "server.gateway1":
                    _cointainsGateway4 = true;
                    break;
            }
        }

        /// <summary>
        /// Otherwise a missing primary dhcp or gateway is unset and adapters 2, 3 and 1 are checked
        /// in that order. Example: server.ip, server.dhcp and server.ip2 give server.gateway,
        /// server.dhcp2, server.gateway2, then dhcp, ip, mask and gateway for adapters 3 and 1.
        /// </summary>
        public IEnumerable<string> GetResult()
        {
            if (_cointainsIp == false)
            {
                return Array.Empty<string>();
            }

            var result = new List<string>();

            if (_cointainsDhcp == false)
            {
                result.Add("server.dhcp");
            }

            if (_cointainsGateway == false)
            {
                result.Add("server.gateway");
            }

            CalculatePropertiesToDisable(_cointainsIp2, _cointainsDhcp2, _cointainsGateway2, 
                "server.ip2", "server.mask2", "server.gateway2", "server.dhcp2", result);
            CalculatePropertiesToDisable(_cointainsIp3, _cointainsDhcp3, _cointainsGateway3,
                "server.ip3", "server.mask3", "server.gateway3", "server.dhcp3", result);
            CalculatePropertiesToDisable(_cointainsIp4, _cointainsDhcp4, _cointainsGateway4,
                "server.ip1", "server.mask1", "server.gateway1", "server.dhcp1", result);
            return result;
        }

        /// <summary>
        /// An adapter with no ip gets all four settings unset; with an ip, only its missing dhcp
        /// and gateway are unset and its mask is kept.
        /// </summary>
        private static void CalculatePropertiesToDisable(
            bool containsIp, bool containsDhcp, bool containsGateway, 
            string ipName, string maskName, string gatewayName, string dhcpName, ICollection<string> result)
        {
            if (!containsIp)
            {
                result.Add(dhcpName);
                result.Add(ipName);
                result.Add(maskName);
                result.Add(gatewayName);
                return;
            }

            if (!containsDhcp)
            {
                result.Add(dhcpName);
            }

            if (!containsGateway)
            {
                result.Add(gatewayName);
            }
        }
    }
}

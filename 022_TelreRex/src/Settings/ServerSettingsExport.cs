/*
 * Writes the server's settings to an XML file. The file has one root element holding a filtered
 * list of name/value setting elements and, when the parameters ask for it, a list of macros and a
 * list of events. StartAsync builds the whole document in memory and saves it only at the end, so
 * nothing reaches disk if a step throws or is cancelled first. Macros and events are fetched
 * asynchronously from the server. Every leaf value is stored as an attribute through AddAttribute.
 */
using System.Xml;
using JetBrains.Annotations;
using TelreRex.Settings.Automation;
using TelreRex.Settings.ExportImport;

namespace TelreRex.Settings;

[PublicAPI]
public class ServerSettingsExport
{
    /// <summary>
    /// Name of the single document root; the settings, macros and events section elements are all
    /// appended beneath it.
    /// </summary>
    internal const string ServerSettingsNodeName = "настройкиСервера";

    internal const string SettingsRootNodeName = "настройки";
    internal const string SettingNodeName = "настройка";
    internal const string SettingName = "имя";
    internal const string SettingValue = "значение";

    internal const string MacrosListRootName = "макросы";
    internal const string MacroId = "id";
    internal const string MacroName = "имя";
    internal const string MacroCommand = "команда";
    internal const string MacroCommandCode = "кодКоманды";
    internal const string MacroCommandArgs = "аргументы";

    internal const string EventsRootName = "события";
    internal const string EventName = "событие";
    internal const string EventType = "тип";
    internal const string EventAddress = "адрес";
    internal const string EventArg = "аргумент";
    internal const string EventMacroId = "макрос";
    internal const string EventBehaviour = "поведение";
    internal const string EventAccess = "доступ";

    private readonly string _filePath;
    private readonly TelreRexServer _server;
    /// <summary>
    /// Used only when loading event settings during export.
    /// </summary>
    private readonly AutomationEventsSettings.IReporter _automationReporter;

    public ServerSettingsExport(string filePath, TelreRexServer server, AutomationEventsSettings.IReporter automationReporter)
    {
        _filePath = filePath;
        _server = server;
        _automationReporter = automationReporter;
    }

    public async Task StartAsync(ExportImportParameters parameters, CancellationToken cancellationToken)
    {
        // The filter built here decides which plain settings are written; it is not applied to
        // macros or events.
        var filter = new ExportImportFilter(parameters);

        var doc = new XmlDocument();
        var rootNode = doc.CreateElement(ServerSettingsNodeName);
        doc.AppendChild(rootNode);

        ExportTextSettings(doc, rootNode, filter);

        // Macros are written before events, and each event element refers to a macro by its id
        // attribute.
        if (parameters.ShouldMacrosAndEventsBeCopied)
        {
            await ExportMacrosAsync(doc, rootNode, cancellationToken);
            await ExportEventsAsync(doc, rootNode, cancellationToken);
        }

        // XmlDocument.Save creates the file or overwrites an existing one at this path.
        doc.Save(_filePath);
    }

    private async Task ExportMacrosAsync(XmlDocument doc, XmlNode rootNode, CancellationToken cancellationToken)
    {
        var macrosNode = doc.CreateElement(MacrosListRootName);
        rootNode.AppendChild(macrosNode);

        // The list holds only descriptors; each macro's full contents are loaded by id in the loop
        // below.
        var macros = await AutomationMacroSettings.GetMacrosListAsync(_server, cancellationToken);

        foreach (var descriptor in macros)
        {
            // Loads are awaited one at a time, so macros appear in the file in the order the list
            // returned them.
            var macro = await AutomationMacroSettings.CreateAsync(_server, descriptor.Id, cancellationToken);

            FillMacroNode(macrosNode, doc, macro);
        }
    }

    private async Task ExportEventsAsync(XmlDocument doc, XmlNode rootNode, CancellationToken cancellationToken)
    {
        var eventsNode = doc.CreateElement(EventsRootName);
        rootNode.AppendChild(eventsNode);

        var eventSettings = await AutomationEventsSettings.CreateAsync(_server, _automationReporter, cancellationToken);

        foreach (var @event in eventSettings.Events)
        {
            FillEventNode(eventsNode, doc, @event);
        }
    }

    private void ExportTextSettings(XmlDocument doc, XmlNode rootNode, ExportImportFilter filter)
    {
        XmlElement settingsNode = doc.CreateElement(SettingsRootNodeName);
        rootNode.AppendChild(settingsNode);

        var s = _server.Configuration.GetAllSettingsSnapShot();

        foreach (var setting in s)
        {
            // Keys the filter rejects are skipped entirely, with no placeholder element left in
            // the file.
            if (!filter.CanExport(setting.Key))
                continue;

            XmlNode node = doc.CreateElement(SettingNodeName);
            settingsNode.AppendChild(node);
            AddAttribute(doc, node, SettingName, setting.Key);
            AddAttribute(doc, node, SettingValue, setting.Value);
        }
    }

    private static void AddAttribute(XmlDocument doc, XmlNode node, string name, string value)
    {
        var attr = doc.CreateAttribute(name);
        attr.Value = value;
        // Attributes is non-null for element nodes, and every caller passes an element made by
        // CreateElement.
        node.Attributes!.Append(attr);
    }

    private static void FillMacroNode(XmlNode parentNode, XmlDocument document, AutomationMacroSettings macro)
    {
        XmlElement macroNode = document.CreateElement(EventMacroId);
        parentNode.AppendChild(macroNode);

        AddAttribute(document, macroNode, MacroId, macro.Id.ToString());
        AddAttribute(document, macroNode, MacroName, macro.Name);

        foreach (var macroCommand in macro.Commands)
        {
            var command = macroCommand.ToAutomationMacroCommand();

            XmlNode macroCommandNode = document.CreateElement(MacroCommand);
            macroNode.AppendChild(macroCommandNode);

            // The command code is written as its numeric byte value, so a command whose value is 5
            // is stored as the text "5", not as a name.
            AddAttribute(document, macroCommandNode, MacroCommandCode, ((byte)command.Command).ToString());
            AddAttribute(document, macroCommandNode, MacroCommandArgs, command.Args);
        }
    }

    private static void FillEventNode(XmlNode parentNode, XmlDocument document, EventSettings @event)
    {
        XmlNode node = document.CreateElement(EventName);
        parentNode.AppendChild(node);

        var e = @event.ToAutomationEvent();
        
        // Casting to the compatibility enum writes a name such as "etTimer" for value 2; a value
        // with no matching member is written as its digits.
        AddAttribute(document, node, ServerSettingsExport.EventType, ((BackwardsCompatibilityEventType)e.EventType).ToString());
        AddAttribute(document, node, EventAddress, e.Address.ToString());
        AddAttribute(document, node, EventArg, e.Argument.ToString());
        AddAttribute(document, node, EventMacroId, e.MacrosID.ToString());
        // Behaviour values 0, 1 and 2 are written as ebReset, ebDrop and ebQueue.
        AddAttribute(document, node, EventBehaviour, ((BackwardsCompatibilityEventBehaviour)e.Behavior).ToString());
        AddAttribute(document, node, EventAccess, e.Access.ToString());
    }


    /// <summary>
    /// Gives the event-type names written to the file; each member's number must keep matching the
    /// numeric event type it stands for.
    /// </summary>
    internal enum BackwardsCompatibilityEventType
    {
        etNone = -1,
        etAlarm = 0,
        etMotion = 1,
        etTimer = 2,
        etUser = 3,
        etVers = 4,
        etContact = 5,
        etAdam = 6,
        etSignalLost = 7,
        etSignalRestore = 8,
        IPCamGPIO = 9,
        etAnalitics = 10,
    }

    /// <summary>
    /// Members take the implicit values 0, 1 and 2 in declaration order, so reordering them changes
    /// the names written.
    /// </summary>
    internal enum BackwardsCompatibilityEventBehaviour
    {
        ebReset,
        ebDrop,
        ebQueue,
    }
}

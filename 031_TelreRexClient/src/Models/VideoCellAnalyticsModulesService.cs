/*
 * Keeps the list of analytics modules attached to each video cell, keyed by cell ID. The list is
 * loaded from a user settings section at construction and written back each time the storage
 * raises BeforeSave. Adding and removing modules changes in-memory per-cell records and raises
 * AddedModule or RemovedModule. Dispose detaches the save handler.
 */
using TelreRex.Client.SDK;
using TelreRex.ClientCore.Models;

namespace TelreRex.Client.Models;

public class VideoCellAnalyticsModulesService : NotifyObject, IVideoCellAnalyticsModulesService
{
    private const string SectionName = "VideoCellAnalyticsModules";

    private ISettingsStorage SettingsStorage { get; }

    /// <summary>
    /// AddModuleOnCell creates a record only when Find returns none, so each cell ID normally has
    /// one record. Find returns the first record that matches.
    /// </summary>
    private List<VideoCellActiveDetector> Sections { get; }
    public event EventHandler<AnalyticsModuleEventArgs>? AddedModule;
    public event EventHandler<AnalyticsModuleEventArgs>? RemovedModule;

    public VideoCellAnalyticsModulesService(IUserSettingsStorage settingsStorage)
    {
        SettingsStorage = settingsStorage ?? throw new ArgumentNullException(nameof(settingsStorage));

        Sections = Deserialize();
        SettingsStorage.BeforeSave += SettingsStorageOnBeforeSave;
    }

    private List<VideoCellActiveDetector> Deserialize()
    {
        return Read().ToList();

        VideoCellActiveDetector[] Read()
        {
            // The fallback lambda supplies an empty array, which gives an empty list.
            return SettingsStorage.Deserialize<VideoCellActiveDetector[]>(SectionName, () => []);
        }
    }

    private void SettingsStorageOnBeforeSave(object? sender, EventArgs e) =>
        SettingsStorage.Serialize(Sections.ToArray(), SectionName);

    private VideoCellActiveDetector? Find(string? cellID)
    {
        return Sections.FirstOrDefault(x => x.CellID == cellID);
    }

    public void Dispose()
    {
        SettingsStorage.BeforeSave -= SettingsStorageOnBeforeSave;
    }

    public IReadOnlyList<AnalyticsModule> GetAnalyticsModule(string cellID)
    {
        VideoCellActiveDetector? record = Find(cellID);
        // An unknown cell ID returns an empty list, not null.
        return record == null ? [] : record.GetModules();
    }

    /// <summary>
    /// Adding a module the cell already has changes nothing and raises no event. For a cell with no
    /// record, a new record holding just this module is created and added, and the event is raised.
    /// </summary>
    public void AddModuleOnCell(AnalyticsModule module, string cellID)
    {
        VideoCellActiveDetector? record = Find(cellID);

        if (record != null)
        {
            if (!record.Contains(module))
            {
                record.AddModule(module);
                AddedModule?.Invoke(this, new AnalyticsModuleEventArgs(module, cellID));
            }
        }
        else
        {
            var newDetector = new VideoCellActiveDetector(cellID);
            newDetector.AddModule(module);
            Sections.Add(newDetector);

            AddedModule?.Invoke(this, new AnalyticsModuleEventArgs(module, cellID));
        }
    }

    /// <summary>
    /// A record left empty is removed, so the list keeps no empty records. RemovedModule is raised
    /// whenever the cell has a record, whether or not it held the module.
    /// </summary>
    public void DeleteModuleOnCell(AnalyticsModule module, string cellID)
    {
        VideoCellActiveDetector? record = Find(cellID);
        if (record != null)
        {
            record.RemoveModule(module);
            if (record.Count == 0)
                Sections.Remove(record);
            RemovedModule?.Invoke(this, new AnalyticsModuleEventArgs(module, cellID));
        }
    }
}

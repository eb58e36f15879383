/*
 * Keeps the serialized list of group IDs in step with the checked state of AvailableGroupsVm.
 * SetGroup stores the IDs and checks each available group whose Id is listed. A property change on
 * any subscribed group rebuilds Groups from the checked items and announces CheckedCount. Groups
 * receive that handler either when the collection reports them added or all at once through
 * Subscribe.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;
using ConfigGUI.ViewModel;

namespace ConfigGUI.Model;

public class ExcludePersonGroupsRecognitionSettings : RecognitionSetting
{
    /// <summary>
    /// Recounted on every read; bindings hear of changes only through the notification that
    /// UpdateGroupSettings raises.
    /// </summary>
    public int CheckedCount => AvailableGroupsVm.Count(x => x.IsChecked);

    [JsonIgnore]
    public override string Description { get; set; } = "Все известные, кроме";

    [JsonIgnore]
    public CheckablePersonGroupsVM AvailableGroupsVm { get; } = new CheckablePersonGroupsVM();

    public ExcludePersonGroupsRecognitionSettings()
    {
        AvailableGroupsVm.Changed += AvailableGroupsOnCollectionChanged;
    }

    /// <summary>
    /// Add hooks the new groups and Remove unhooks the old ones; Replace, Move and Reset leave
    /// subscriptions as they are, and any other action throws.
    /// </summary>
    private void AvailableGroupsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                foreach (var item in e.NewItems)
                {
                    if (item is CheckablePersonGroup cpg) cpg.PropertyChanged += GroupOnPropertyChanged;
                }
                break;
            case NotifyCollectionChangedAction.Remove:
                foreach (var item in e.OldItems)
                {
                    if (item is CheckablePersonGroup cpg) cpg.PropertyChanged -= GroupOnPropertyChanged;
                }
                break;
            case NotifyCollectionChangedAction.Replace:
                break;
            case NotifyCollectionChangedAction.Move:
                break;
            case NotifyCollectionChangedAction.Reset:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
    private void GroupOnPropertyChanged(object sender, PropertyChangedEventArgs e) => UpdateGroupSettings();

    public ExcludePersonGroupsRecognitionSettings(IReadOnlyList<string> groups)
    {
        // Subscribes before SetGroup runs, just as the parameterless constructor does.
        AvailableGroupsVm.Changed += AvailableGroupsOnCollectionChanged;
        SetGroup(groups);
    }
    [JsonProperty]
    public IReadOnlyList<string> Groups { get; private set; }

    public void SetGroup(IReadOnlyList<string> groups)
    {
        this.Groups = groups;
        CheckGroups(groups);
    }

    /// <summary>
    /// A group is checked only if its PersonGroup.Id is in the list, and a null list unchecks every
    /// group; for example, IDs ["a"] against groups a and b check a and uncheck b.
    /// </summary>
    private void CheckGroups(IReadOnlyList<string> groups)
    {
        foreach (var availableGroup in AvailableGroupsVm)
            availableGroup.IsChecked = groups != null && groups.Any(x => availableGroup.PersonGroup.Id == x);
    }

    /// <summary>
    /// Replaces Groups with a new list of the checked IDs, in collection order.
    /// </summary>
    private void UpdateGroupSettings()
    {
        Groups = AvailableGroupsVm.Where(x => x.IsChecked)
            .Select(x => x.PersonGroup.Id)
            .ToList();
        OnPropertyChanged(nameof(CheckedCount));
    }
    
    /// <summary>
    /// Each call attaches another handler to every current group.
    /// </summary>
    public void Subscribe()
    {
        foreach (var i in AvailableGroupsVm)
            i.PropertyChanged += GroupOnPropertyChanged;
    }
}

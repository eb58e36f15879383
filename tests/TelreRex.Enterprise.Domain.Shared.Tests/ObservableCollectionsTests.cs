using System.Collections.Specialized;
using TelreRex.UICommon.Collections;
using Xunit;

namespace TelreRex.Enterprise.Domain.Shared.Tests;

public class ObservableCollectionsTests
{
    [Fact]
    public void ASynchronizedCollectionRaisesItsChangeEventsToItsReadOnlyViews()
    {
        var channels = new AdvancedObservableCollection<string>();
        IReadOnlyObservableCollection<string> view = new StandartReadOnlyObservableCollection<string>(channels);
        var actions = new List<NotifyCollectionChangedAction>();
        view.CollectionChanged += (_, e) => actions.Add(e.Action);
        var added = new List<string>();
        var removed = new List<string>();
        using var handler = new CollectionChangedHandler<string>(view, added.AddRange, removed.AddRange);

        channels.AddItems(["a", "b"]);
        channels.RemoveItems(["a"]);
        channels.SetItems(["b", "c"]);

        Assert.Same(channels.SyncRoot, view.SyncRoot);
        Assert.Equal(["b", "c"], view);
        Assert.Equal([NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Add,
            NotifyCollectionChangedAction.Remove, NotifyCollectionChangedAction.Reset], actions);
        Assert.Equal(["a", "b", "c"], added);
        Assert.Equal(["a"], removed);
    }

    [Fact]
    public void AnAggregatingCollectionFollowsItsSourcesInOrder()
    {
        var ethernet = new AdvancedObservableCollection<string>();
        var disks = new AdvancedObservableCollection<string>(["disk 1 full"]);
        using var warnings = new AggregatingObservableCollection<string>(ethernet, disks);
        var resets = 0;
        warnings.CollectionChanged += (_, _) => resets++;

        ethernet.Add("eth1 down");
        disks.Clear();

        Assert.Equal(["eth1 down"], warnings);
        Assert.Equal(2, resets);
    }

    [Fact]
    public void TheSortedViewFindsAnIntervalByHalves()
    {
        var records = new AdvancedObservableCollection<(int Begin, int End)>([(0, 9), (20, 29), (40, 49), (60, 69)]);
        var sorted = new SortedReadOnlyObservableCollection<(int Begin, int End)>(records, records.SyncRoot);

        int Around(int time, (int Begin, int End) interval) => interval.End < time ? -1 : interval.Begin > time ? 1 : 0;

        Assert.True(sorted.TryBinarySearch(i => Around(45, i), out var found));
        Assert.Equal((40, 49), found);
        Assert.False(sorted.TryBinarySearch(i => Around(35, i), out _));
    }
}

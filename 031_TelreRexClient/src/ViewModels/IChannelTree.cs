using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TelreRex.Client.SDK;
using TelreRex.Client.Models;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// The channel tree that the channels view shows: its nodes, the search over them and the sort
    /// that is kept with the user's settings.
    /// </summary>
    public interface IChannelTree : IDisposable
    {
        ReadOnlyObservableCollection<TreeObjectViewModel> Items { get; }

        ReadOnlyObservableCollection<SearchResultViewModel> SearchItems { get; }

        int ChannelsCount { get; }

        string SearchingText { get; set; }

        SearchResultViewModel SearchSelectedItem { get; set; }

        List<SortPropertyDirection> SortPropertiesDirection { get; set; }

        TreeObjectViewModel FindChannel(Marker marker);
    }
}

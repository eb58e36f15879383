/*
 * A named, numbered channel group that lists its member channel ids and raises property-change
 * notifications.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace TelreRex.Client.SDK;

public interface IChannelsGroup : INotifyPropertyChanged
{
    int ID { get; }
    string Name { get; }
    List<int> IDs { get; }
}

/*
 * Holds the persisted event-search settings (chosen channels and servers, analytics filters, two
 * markers, list width and a source flag), serialized by member name through a data contract.
 * Defaults are set both in the constructor and after deserialization, because
 * DataContractSerializer does not run constructors.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.ViewModels
{
  [DataContract(Namespace = "")]
  public sealed class EventSearchSection {
    public const string SectionName = "EventSearch";

    [DataMember(Name = "Channels")]
    public List<ChannelForSearching> Channels { get; set; }

    [DataMember(Name = "Servers")]
    public List<ServerForSearching> Servers { get; set; }

    [DataMember(Name = "AnalyticsEvents")]
    public List<string> AnalyticsEvents { get; set; }

    [DataMember(Name = "AnalyticsObjects")]
    public List<string> AnalyticsObjects { get; set; }

    [DataMember(Name = "AnalyticsMarker")]
    public Marker AnalyticsMarker { get; set; }

    [DataMember(Name = "LogMarker")]
    public Marker LogMarker { get; set; }

    [DataMember(Name = "DeviceListWidth")]
    public double DeviceListWidth { get; set; }

    [DataMember(Name = "FromAnalyticsServer")]
    public bool FromAnalyticsServer { get; set; }

    public EventSearchSection() {
      if (Channels == null) {
        Channels = new List<ChannelForSearching>();
      }
      if (Servers == null) {
        Servers = new List<ServerForSearching>();
      }
      // This is the default width of the device list, and the same value is restored after
      // deserialization.
      DeviceListWidth = 300f;
      LogMarker = null;
      AnalyticsMarker = null;
      FromAnalyticsServer = false;
    }

    [OnDeserialized]
    void OnDeserialized(StreamingContext streamingContext) {
      if (Channels == null) {
        Channels = new List<ChannelForSearching>();
      }
      if (Servers == null) {
        Servers = new List<ServerForSearching>();
      }
      // Only NaN or zero is replaced, so a stored 0 becomes 300 while 250 is kept. Lists missing
      // from the stored data become empty rather than null.
      if (double.IsNaN(this.DeviceListWidth) || Math.Abs(this.DeviceListWidth) < double.Epsilon) {
        this.DeviceListWidth = 300f;
      }
    }
  }
}

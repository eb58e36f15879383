/*
 * Serialized list of per-source video mode entries. After loading, a null list becomes empty and
 * entries equal to the defaults are dropped.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

[DataContract(Namespace = "")]
[Enterprise]
public class VideoModes : NotifyObject
{
    [OnDeserialized]
    void OnDeserialized(StreamingContext streamingContext)
    {
        if(Sources == null)
        Sources = new List<VideoModesSource>();

        Sources.RemoveAll(x => x.IsDefault);
    }

    [DataMember(Name = "Sources")] public List<VideoModesSource> Sources { get; private set; } = new();

}

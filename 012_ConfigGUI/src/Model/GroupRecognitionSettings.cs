/*
 * Group recognition setting that adds only its constructors and a Description label, which JSON
 * serialization skips.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class GroupRecognitionSettings : GroupRecognitionBaseSettings
{
    public GroupRecognitionSettings(string groupID) : base(groupID)
    {
    }

    public GroupRecognitionSettings()
    {
    }
    
    [JsonIgnore]
    public override string Description { get; set; } = "Группа";
}

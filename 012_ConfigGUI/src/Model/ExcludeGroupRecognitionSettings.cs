/*
 * Group recognition setting that adds only its constructors and a Description label, which JSON
 * serialization skips.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class ExcludeGroupRecognitionSettings : GroupRecognitionBaseSettings
{
    public ExcludeGroupRecognitionSettings(string groupID) : base(groupID)
    {
    }

    public ExcludeGroupRecognitionSettings()
    {
    }
    
    [JsonIgnore]
    public override string Description { get; set; } = "Группа";
}

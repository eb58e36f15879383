/*
 * Motion-trigger setting that stores the chosen object class, serialized as ClassType, and builds
 * the list of classes offered for selection.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Config.GUI.Helpers.Wpf;
using JetBrains.Annotations;
using TelreRex.Analytics.SDK;
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class MotionTriggerSettings : RecognitionSetting
{
    [JsonProperty] public ObjectClassType ClassType { get; set; } 
    
    [JsonIgnore] 
    public ObservableCollection<EnumerationMember> AvailableClasses { get; set; } 

    
    [JsonIgnore] 
    public override string Description { get; set; } = "Класс";

    
    public MotionTriggerSettings(ObjectClassType classType)
    {
        ClassType = classType;
        EnumerationExtension enumerationExtension = new EnumerationExtension(typeof(ObjectClassType))
                                                        {OnlyWithDescription = true};
        // Only enum members that have a description are listed, as the OnlyWithDescription flag
        // requests.
        var allDescriptions = enumerationExtension.ProvideValues();

        AvailableClasses = new ObservableCollection<EnumerationMember>();
        {
            int index = 1;
            var available = KnowObjectClassType.ObjectClassTypesForArm.ToArray();
            // Keeps the described members that appear in ObjectClassTypesForArm, in listing order,
            // and numbers their Index from 1. For example, if only the second and fifth described
            // members are allowed, they get Index 1 and 2.
            foreach (var member in allDescriptions)
            {
                if (available.Contains((ObjectClassType)member.Value))
                {
                    member.Index = index++;
                    AvailableClasses.Add(member);
                }
            }
        }
    }
}

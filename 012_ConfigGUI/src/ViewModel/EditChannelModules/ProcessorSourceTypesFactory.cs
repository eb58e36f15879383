/*
 * Builds an observable list of EnumerationMember items, one for each ProcessorSourceType value,
 * carrying its description, integer index and value. The Onnx entry is left out unless the caller
 * passes isArmArchitecture as true.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Config.GUI.Helpers.Wpf;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.ViewModel.EditChannelModules;

internal static class ProcessorSourceTypesFactory
{
    public static ObservableCollection<EnumerationMember> Create(bool isArmArchitecture)
    {
        // The query is lazy and is enumerated once by whichever branch below runs, in
        // Enum.GetValues order.
        var all = System.Enum.GetValues<ProcessorSourceType>().Select(sourceType => new EnumerationMember
        {
            Description = EnumDescriptionHelper.GetOnlyDescription(typeof(ProcessorSourceType), sourceType),
            Index = (int) sourceType,
            Value = sourceType
        });
        
        // The filter matches on the integer Index, so any enum name sharing Onnx's value is
        // dropped too.
        return isArmArchitecture 
            ? new ObservableCollection<EnumerationMember>(all) 
            : new ObservableCollection<EnumerationMember>(all.Where(member => member.Index != (int) ProcessorSourceType.Onnx));
    }
}

/*
 * Builds an observable list of EnumerationMember items, one for each ProcessorType value, with its
 * description, integer index and value. The TensorRt entry is included only when the caller
 * reports isTensorRtAvailable as true.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.Model.Data;

namespace ConfigGUI.ViewModel.EditChannelModules;

internal static class ProcessorTypesFactory
{
    public static ObservableCollection<EnumerationMember> Create(bool isTensorRtAvailable)
    {
        // The query is lazy and is enumerated once by the chosen branch, in Enum.GetValues order.
        var all = System.Enum.GetValues<ProcessorType>().Select(processorType => new EnumerationMember
        {
            Description = EnumDescriptionHelper.GetOnlyDescription(typeof(ProcessorType), processorType),
            Index = (int) processorType,
            Value = processorType
        });
        
        // The filter matches on the integer Index, so any enum name sharing TensorRt's value is
        // removed too.
        return isTensorRtAvailable 
            ? new ObservableCollection<EnumerationMember>(all) 
            : new ObservableCollection<EnumerationMember>(all.Where(member => member.Index != (int) ProcessorType.TensorRt));
    }
}

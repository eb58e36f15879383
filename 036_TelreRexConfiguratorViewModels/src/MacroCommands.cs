/*
 * Wraps macro command models in view-model classes, one per command type. Each constructor
 * forwards its model and the list it belongs to into a base view-model, and none adds members.
 * Because each constructor takes a specific model subtype, each wrapper can only be built from its
 * matching command. Related commands share intermediate bases.
 */
#region Using directives

using System.Collections;
using TelreRex.Base;
using TelreRex.Base.Collections;
using TelreRex.Base.DataBinding;
using TelreRex.Configurator.Abstract;
using TelreRex.Settings.Automation;
using TelreRex.UI.Collections;

#endregion

namespace TelreRex.Configurator.ViewModels
{
    /// <summary>
    /// Takes the general MacroCommand type rather than a subclass, so any command model can be
    /// wrapped by it.
    /// </summary>
    public class InvalidMacroCommandViewModel : MacroCommandViewModel
    {
        #region Construction

        public InvalidMacroCommandViewModel(MacroCommand model, IList sourceCollection) : base(model, sourceCollection)
        {
        }

        #endregion
    }
    /// <summary>
    /// Derives from the camera base rather than directly from MacroCommandViewModel.
    /// </summary>
    public class RaiseAlarmMacroCommandViewModel : CameraMacroCommandBaseViewModel
    {
        #region Construction

        public RaiseAlarmMacroCommandViewModel(RaiseAlarmMacroCommand model, IList sourceCollection) : base(model, sourceCollection)
        {
        }

        #endregion
    }

    /// <summary>
    /// Save and restore share one base and differ only in the model type their constructors accept.
    /// </summary>
    public class SaveRecordSpeedVariableMacroCommandViewModel : RecordSpeedVariableMacroCommandBaseViewModel
    {
        #region Construction

        public SaveRecordSpeedVariableMacroCommandViewModel(SaveRecordSpeedVariableMacroCommand model, IList sourceCollection) : base(model, sourceCollection)
        {
        }

        #endregion
    }
    public class RestoreRecordSpeedVariableMacroCommandViewModel : RecordSpeedVariableMacroCommandBaseViewModel
    {
        #region Construction

        public RestoreRecordSpeedVariableMacroCommandViewModel(RestoreRecordSpeedVariableMacroCommand model, IList sourceCollection) : base(model, sourceCollection)
        {
        }

        #endregion
    }
    /// <summary>
    /// Set and TempSet share a separate base from save and restore, and differ only in model type.
    /// </summary>
    public class SetRecordSpeedVariableMacroCommandViewModel : SetRecordSpeedVariableMacroCommandBaseViewModel
    {
        #region Construction

        public SetRecordSpeedVariableMacroCommandViewModel(SetRecordSpeedVariableMacroCommand model, IList sourceCollection) : base(model, sourceCollection)
        {
        }

        #endregion
    }
    public class TempSetRecordSpeedVariableMacroCommandViewModel : SetRecordSpeedVariableMacroCommandBaseViewModel
    {
        #region Construction

        public TempSetRecordSpeedVariableMacroCommandViewModel(TempSetRecordSpeedVariableMacroCommand model, IList sourceCollection) : base(model, sourceCollection)
        {
        }

        #endregion
    }
}

/*
 * Lists compound-event conditions: the shared base mirrors the provider, and each condition
 * becomes a CompoundEventsConditionViewModel built through the view model factory.
 */
using Catel.MVVM;
using JetBrains.Annotations;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    public class CompoundEventsConditionsViewModel : ConditionsViewModel
    {
        public CompoundEventsConditionsViewModel([NotNull] ICompoundEventsConditionProvider conditionProvider, [NotNull] IViewModelFactory viewModelFactory)
            : base(conditionProvider, viewModelFactory)
        {
        }

        protected override ConditionBaseViewModel CreateViewModel(ConditionBase @base)
        {
            return ViewModelFactory.CreateViewModel<CompoundEventsConditionViewModel>(@base);
        }
    }
}

/*
 * Lists class-counting conditions: the shared base keeps the list in step with the provider, and
 * each condition is wrapped in a ClassCountingConditionViewModel built through the view model
 * factory.
 */
using Catel.MVVM;
using JetBrains.Annotations;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    public class ClassCountingConditionsViewModel : ConditionsViewModel
    {
        public ClassCountingConditionsViewModel([NotNull] IClassCountingConditionProvider conditionProvider, [NotNull] IViewModelFactory viewModelFactory)
            : base(conditionProvider, viewModelFactory)
        {
        }

        protected override ConditionBaseViewModel CreateViewModel(ConditionBase @base)
        {
            return ViewModelFactory.CreateViewModel<ClassCountingConditionViewModel>(@base);
        }
    }
}

/*
 * Summary page that lists every bundle package with the install state the action plan requests for
 * it. The list is filled once in the constructor, progress is set to 37, and the Next button is
 * labelled for installing.
 */
using TelreRex.Analytics.SetupBootstrap.ActionPlans;
using TelreRex.Analytics.SetupBootstrap.BundlePackages;
using TelreRex.Analytics.SetupBootstrap.Models;
using TelreRex.Analytics.SetupBootstrap.WizardSteps;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WixToolset.Mba.Core;

namespace TelreRex.Analytics.SetupBootstrap.ViewModels
{
    public class InstallOverviewPageViewModel : InstallWizardPageViewModelBase<InstallOverviewStep>
    {
        public InstallOverviewPageViewModel(InstallOverviewStep step) : base(step)
        {
            Header = "Обзор";
            ButtonNextContent = "Установить";

            // The collection must exist before AddPackages runs, because that method only appends
            // to it.
            Packages = [];
            AddPackages(step.BootstrapperApplicationModel.BundlePackages, step.ActionPlan);
            StepProgress = 37;
        }

        public ObservableCollection<Package> Packages { get; }

        protected void AddPackages(IEnumerable<IBundlePackage> bundlePackages, IPlan plan)
        {
            foreach (var package in bundlePackages)
            {
                // The requested state is looked up for each package separately, so each model
                // reflects the plan's choice for that package.
                var requestedState = plan.GetRequestedInstallState(package);
                Packages.Add(package.CreatePackageModel(requestedState));
            }
        }
    }
}

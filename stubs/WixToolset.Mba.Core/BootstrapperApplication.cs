// Stand-in for WixToolset.Mba.Core: the base of the bootstrapper application that the installer
// engine starts (Run) and tells of its progress (the On... methods).
namespace WixToolset.Mba.Core
{
    public abstract class BootstrapperApplication
    {
        protected BootstrapperApplication(IEngine engine)
        {
            Engine = engine;
        }

        protected IEngine Engine { get; }

        public abstract void Run();

        public abstract void OnDetectPackageComplete(string displayName, PackageState state);

        public abstract void OnDetectComplete();

        public abstract void OnPlanComplete(int status);

        public abstract void OnError(string errorMessage);

        public abstract void OnApplyComplete(int status);
    }
}

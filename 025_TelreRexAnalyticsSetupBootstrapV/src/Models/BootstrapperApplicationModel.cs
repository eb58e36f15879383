using System.Collections.Generic;
using TelreRex.Analytics.SetupBootstrap.BundlePackages;
using WixToolset.Mba.Core;

namespace TelreRex.Analytics.SetupBootstrap.Models
{
    /// <summary>
    /// What the wizard knows of the bundle: its packages as the engine detected them, and the
    /// engine's variables.
    /// </summary>
    public class BootstrapperApplicationModel
    {
        private readonly IEngine _engine;

        public BootstrapperApplicationModel(IEngine engine)
        {
            _engine = engine;
        }

        public List<IBundlePackage> BundlePackages { get; } = new List<IBundlePackage>();

        public string GetStringVariableEngine(string name)
        {
            return _engine.GetVariableString(name);
        }
    }
}

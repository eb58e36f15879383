// Stand-in for WixToolset.Mba.Core: the installer engine as the bootstrapper application calls it.
// The engine hands itself in; it answers each call through the application's On... methods.
using System;

namespace WixToolset.Mba.Core
{
    public interface IEngine
    {
        string GetVariableString(string name);

        void Detect();

        void Plan(LaunchAction action);

        void Apply(IntPtr hwndParent);

        void Quit(int exitCode);
    }
}

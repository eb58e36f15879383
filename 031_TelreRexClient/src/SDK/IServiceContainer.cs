/*
 * Lets a module register its services into a Catel IServiceLocator.
 */
using Catel.IoC;

namespace TelreRex.Client.SDK
{
    public interface IServiceContainer
    {
        void RegisterServices(IServiceLocator serviceLocator);
    }
}

/*
 * Registers GamePadService with the Catel service locator as the single shared
 * IGamePadIntegration.
 */
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.GamePad;
using Catel.IoC;

namespace TelreRex.GamePad;

public class GamePadModule : IServiceContainer
{
    public void RegisterServices(Catel.IoC.IServiceLocator serviceLocator)
    {
        serviceLocator.RegisterType<IGamePadIntegration, GamePadService>(RegistrationType.Singleton, true);
    }
}

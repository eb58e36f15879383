/*
 * Receives plate numbers with a wrong country code or Cyrillic letters, together with the owner's
 * name.
 */
namespace TelreRex.Integrations.PercoWeb.Interfaces.Reporters;

public interface IValidateCarsReporter
{
    void CarNumberContainsWrongCountry(string number, string name);

    void CarNumberContainsCyrillicSymbols(string number, string name);
}

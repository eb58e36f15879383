/*
 * Receives car plate problems, each with the plate number and a name: wrong country or Cyrillic
 * symbols.
 */
namespace TelreRex.Integration.PercoWeb.Interfaces.Reporters;

public interface IValidateCarsReporter
{
    void CarNumberContainsWrongCountry(string number, string name);

    void CarNumberContainsCyrillicSymbols(string number, string name);
}

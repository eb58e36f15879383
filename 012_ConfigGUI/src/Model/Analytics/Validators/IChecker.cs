/*
 * Contract for one validation check: Check reports pass or fail, and GetError supplies the
 * message.
 */
namespace ConfigGUI.Model.Analytics.Validators;

public interface IChecker
{
    bool Check();
    string GetError();
}

/*
 * Declares a covariant producer of T values through GetValue.
 */
namespace TelreRex.Analytics.Core;

public interface IStepEnumerator<out T> 
{
    T GetValue();
}

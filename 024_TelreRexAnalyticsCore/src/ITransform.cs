/*
 * Maps one input to one output; contravariant in the input, covariant in the output.
 */
namespace TelreRex.Analytics.Core;

public interface ITransform<in TInput, out TOutput> 
{ 
    TOutput Transform(TInput input);
}

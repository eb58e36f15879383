namespace TelreRex.Analytics.Core.Services;

/// <summary>
/// The CUDA runtime's result code; any value but cudaSuccess is a failure.
/// </summary>
public enum cudaError
{
    cudaSuccess = 0,
}

using System.Runtime.InteropServices;

namespace TelreRex.Analytics.Core.Services;

/// <summary>
/// The CUDA runtime library on Linux. Where it is not installed, a call throws DllNotFoundException.
/// </summary>
public static class CudaRuntimeApiLinux
{
    private const string DllName = "libcudart.so";

    [DllImport(DllName)]
    public static extern cudaError cudaDriverGetVersion(ref int driverVersion);

    [DllImport(DllName)]
    public static extern cudaError cudaRuntimeGetVersion(ref int runtimeVersion);
}

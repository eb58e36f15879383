using System.Runtime.InteropServices;

namespace TelreRex.Analytics.Core.Services;

/// <summary>
/// The CUDA runtime library on Windows. Where it is not installed, a call throws DllNotFoundException.
/// </summary>
public static class CudaRuntimeApiWin
{
    private const string DllName = "cudart64_12.dll";

    [DllImport(DllName)]
    public static extern cudaError cudaDriverGetVersion(ref int driverVersion);

    [DllImport(DllName)]
    public static extern cudaError cudaRuntimeGetVersion(ref int runtimeVersion);
}

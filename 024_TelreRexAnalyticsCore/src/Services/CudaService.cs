/*
 * Reads the installed CUDA driver and runtime versions through the platform's native binding
 * (Windows or Linux) and formats them as "major.minor". Any non-success return code or native-call
 * exception gives an empty string, so callers never see an exception. DriverTypes holds flag
 * values for host allocation, host registration, peer access and stream creation.
 */
using System;
using System.Runtime.InteropServices;

namespace TelreRex.Analytics.Core.Services;

public class DriverTypes
{
    /// <summary>
    /// These are bit flags, so values from the same group can be combined with bitwise OR.
    /// </summary>
    public const uint cudaHostAllocDefault = 0;
    public const uint cudaHostAllocPortable = 1;
    public const uint cudaHostAllocMapped = 2;
    public const uint cudaHostAllocWriteCombined = 4;

    public const uint cudaHostRegisterDefault = 0x00;
    public const uint cudaHostRegisterPortable = 0x01;
    public const uint cudaHostRegisterMapped = 0x02;
    public const uint cudaHostRegisterIoMemory = 0x04;
    public const uint cudaPeerAccessDefault = 0x0;
    public const uint cudaStreamDefault = 0x00;
    public const uint cudaStreamNonBlocking = 0x01;
}

public static class CudaService
{
    public static string GetCudaDriverVersion()
    {
        try
        {
            var driverVersion = 0;

            cudaError flag;
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                flag = CudaRuntimeApiWin.cudaDriverGetVersion(ref driverVersion);
            }
            else
            {
                flag = CudaRuntimeApiLinux.cudaDriverGetVersion(ref driverVersion);
            }

            if (flag != cudaError.cudaSuccess)
            {
                return string.Empty;
            }
            
            // CUDA encodes a version as 1000*major + 10*minor, so 12020 gives 12 and (20 / 10) =
            // 2, which is "12.2", and 11080 gives "11.8".
            var majorVersion = driverVersion / 1000;
            var beforePointVersion = driverVersion % 100 / 10;
            return $"{majorVersion}.{beforePointVersion}";
        }
        catch (Exception)
        {
            // A missing native library on either platform throws here, which reads the same as "no
            // CUDA".
            return string.Empty;
        }
    }

    public static string GetCudaRuntimeVersion()
    {
        try
        {
            var runtimeVersion = 0;

            cudaError flag;
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                flag = CudaRuntimeApiWin.cudaRuntimeGetVersion(ref runtimeVersion);
            }
            else
            {
                flag = CudaRuntimeApiLinux.cudaRuntimeGetVersion(ref runtimeVersion);
            }
            
            if (flag != cudaError.cudaSuccess)
            {
                return string.Empty;
            }
            
            // This uses the same decoding as the driver version: 12040 becomes "12.4".
            var majorVersion = runtimeVersion / 1000;
            var beforePointVersion = runtimeVersion % 100 / 10;
            return $"{majorVersion}.{beforePointVersion}";
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }
}

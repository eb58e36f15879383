/*
 * Runs at host startup to make bundled native libraries findable. It first sets the working
 * directory to the application folder. On Windows it then prepends each subfolder of the
 * "3rdparty" folder to PATH and passes that subfolder to SetDllDirectory, logging a warning when
 * the call fails. On other platforms, or when that folder is missing, it only changes the working
 * directory.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using TelreRex.Analytics.Core.Helpers;

namespace TelreRex.Analytics.Core.Services;

public class ExternalLibraryLoader : IHostedService
{
    private readonly ILogger<ExternalLibraryLoader> _logger;

    public ExternalLibraryLoader(ILogger<ExternalLibraryLoader> logger) => _logger = logger;

    public Task StartAsync(CancellationToken cancellationToken)
    {
        // Relative paths used later by native code then resolve against the application folder,
        // whatever folder the process was started from.
        Environment.CurrentDirectory = AppContext.BaseDirectory;
        
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            var path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "3rdparty");
            if (!System.IO.Directory.Exists(path))
            {
                return Task.CompletedTask;
            }

            var subDirs = System.IO.Directory.GetDirectories(path);
            foreach (var directory in subDirs)
            {
                // Each folder is prepended, so folders enumerated later come first in PATH.
                Environment.SetEnvironmentVariable("PATH", directory + System.IO.Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
                // On Windows SetDllDirectory keeps a single extra search directory, so after the
                // loop only the last folder remains set there; PATH still holds every folder.
                var success = LibraryLoaderHelperWindows.SetDllDirectory(directory);
                if (!success)
                {
                    _logger.LogWarning("Cannot load folder: '{Directory}'", directory);
                }
            }
            
            return Task.CompletedTask;
        }

        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
}
